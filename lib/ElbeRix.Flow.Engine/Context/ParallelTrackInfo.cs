using System;

namespace ElbeRix.Flow.Engine.Context
{
    /// <summary>
    /// The state of one track of a parallel split.
    /// </summary>
    public class ParallelTrackInfo
    {
        public ParallelTrackInfo(Guid executionIdentity, bool isFinished)
        {
            ExecutionIdentity = executionIdentity;
            IsFinished = isFinished;
        }

        public Guid ExecutionIdentity { get; }

        public bool IsFinished { get; }
    }
}
