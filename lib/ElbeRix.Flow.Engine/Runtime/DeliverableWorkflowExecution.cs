using System;
using System.Collections.Generic;
using System.Linq;
using ElbeRix.Flow.Engine.Runtime.Step;

namespace ElbeRix.Flow.Engine.Runtime
{
    /// <summary>
    /// Work a run handed over at a handover step: it goes on from the step the handover leads to,
    /// with the values the run had, in the same process and parallel group.
    /// </summary>
    public class DeliverableWorkflowExecution
    {
        public DeliverableWorkflowExecution(Guid workflowVersion, Guid? processIdentity, TrinketDictionary trinkets, HandoverStepInstance handoverStepInstance,
            Guid? executionGroupKey, IEnumerable<Guid> parallelExecutions)
        {
            WorkflowVersion = workflowVersion;
            ProcessIdentity = processIdentity;
            Trinkets = trinkets;
            HandoverStepInstance = handoverStepInstance;
            ExecutionGroupKey = executionGroupKey;
            ParallelExecutions = (parallelExecutions ?? Enumerable.Empty<Guid>()).ToList();
        }

        public Guid WorkflowVersion { get; }
        public Guid? ProcessIdentity { get; }
        public TrinketDictionary Trinkets { get; set; }
        public HandoverStepInstance HandoverStepInstance { get; }
        public Guid? ExecutionGroupKey { get; }
        public IReadOnlyList<Guid> ParallelExecutions { get; }
    }
}
