using System;

namespace ElbeRix.Flow.Engine.Context
{
    /// <summary>
    /// Receives the checkpoints a workflow passes, with their title and detail text.
    /// </summary>
    public interface ICheckpointTracker
    {
        void ReportCheckpoint(Guid workflowIdentity, string title, string detailText);
    }
}
