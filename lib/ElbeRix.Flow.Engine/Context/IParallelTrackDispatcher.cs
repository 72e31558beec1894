using System;
using System.Collections.Generic;
using ElbeRix.Flow.Engine.Runtime;

namespace ElbeRix.Flow.Engine.Context
{
    /// <summary>
    /// Knows the parallel tracks of a split (by group key) and joins them when the last one
    /// arrives.
    /// </summary>
    public interface IParallelTrackDispatcher
    {
        IEnumerable<ParallelTrackInfo> GetParallelTrackStatuses(Guid groupKey);

        /// <summary>
        /// True, with the joined values, when the calling track may join now.
        /// </summary>
        bool TryJoinTracksByGroupKey(Guid groupKey, Guid executionIdentity, Guid processIdentity, out ITrinketSpace trinkets);
    }
}
