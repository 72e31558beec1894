using System.Linq;
using ElbeRix.Flow.Engine.Context;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Engine.Runtime.Step;

namespace ElbeRix.Flow.Engine.Model
{
    /// <summary>
    /// Where a handed-over run is picked up in the new lane; it goes straight on.
    /// </summary>
    public class PickupStep : SingleConnectionStep
    {
        public PickupStep(Workflow workflow)
            : base(workflow, Enumerable.Empty<DataNode>())
        {
        }

        protected override WorkflowStepInstance CreateInstance(ITrinketSpace trinkets, IExecutionContext runtimeContext)
        {
            return new ForwardingStepInstance(this);
        }
    }
}
