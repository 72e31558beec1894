/*
 * Checkpoint tracker for debug runs that accepts each reported checkpoint and discards it without
 * recording anything.
 */
using ElbeRix.Flow.Engine.Context;
using System;

namespace ElbeRix.Flow.Designer.DebugClient
{
    internal class DebugCheckpointTracker : ICheckpointTracker
    {
        public void ReportCheckpoint(Guid workflowIdentity, string title, string detailText)
        {
        }

    }
}
