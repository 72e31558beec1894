using System;
using System.Collections.Generic;

namespace ElbeRix.Flow.Engine.Model
{
    /// <summary>
    /// A swimlane of a compiled workflow: its mode and the data sets it keeps offline. A workflow
    /// drawn without swimlanes has one lane with an identity of its own.
    /// </summary>
    public class Lane
    {
        private readonly List<OfflineDataset> offlineDatasets = new List<OfflineDataset>();

        public Lane(LaneMode mode)
            : this(mode, Guid.NewGuid())
        {
        }

        public Lane(LaneMode mode, Guid identity)
        {
            Mode = mode;
            Identity = identity;
        }

        public LaneMode Mode { get; }

        /// <summary>
        /// The identifier of the swimlane the lane was compiled from.
        /// </summary>
        public Guid Identity { get; }

        public IEnumerable<OfflineDataset> OfflineDatasets => offlineDatasets;

        public void AddOfflineDataset(OfflineDataset dataset)
        {
            offlineDatasets.Add(dataset);
        }
    }
}
