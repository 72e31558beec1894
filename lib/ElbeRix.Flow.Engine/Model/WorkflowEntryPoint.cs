using System.Linq;
using ElbeRix.Flow.Engine.Context;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Engine.Runtime.Step;

namespace ElbeRix.Flow.Engine.Model
{
    /// <summary>
    /// Where a run of the workflow starts; the run goes straight on to the step it leads to.
    /// </summary>
    public abstract class WorkflowEntryPoint : SingleConnectionStep
    {
        protected WorkflowEntryPoint(Workflow workflow)
            : base(workflow, Enumerable.Empty<DataNode>())
        {
        }

        protected WorkflowEntryPoint(Workflow workflow, System.Guid identity)
            : base(workflow, identity, Enumerable.Empty<DataNode>())
        {
        }

        public override bool ClearsVariableHistory => true;

        protected override WorkflowStepInstance CreateInstance(ITrinketSpace trinkets, IExecutionContext runtimeContext)
        {
            return new ForwardingStepInstance(this);
        }
    }
}
