using System;
using ElbeRix.Flow.Engine.Runtime.Step;

namespace ElbeRix.Flow.Engine.Runtime.State
{
    /// <summary>
    /// Where a run stands: the values of its variables and the step instance it reached last.
    /// </summary>
    public class ExecutionState
    {
        public ExecutionState(Guid workflowVersion, TrinketDictionary trinkets)
        {
            WorkflowVersion = workflowVersion;
            Trinkets = trinkets;
        }

        public Guid WorkflowVersion { get; }

        public TrinketDictionary Trinkets { get; }

        public WorkflowStepInstance LastStepInstance { get; set; }
    }
}
