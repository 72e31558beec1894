using System;
using System.Linq;
using ElbeRix.Flow.Engine.Context;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Engine.Runtime.Step;

namespace ElbeRix.Flow.Engine.Model
{
    /// <summary>
    /// Where parallel tracks meet: the run holds here until it may continue (it is the last
    /// track of its group) and then goes on with the joined values.
    /// </summary>
    public class JoinStep : SingleConnectionStep
    {
        public JoinStep(Workflow workflow, Guid identity)
            : base(workflow, identity, Enumerable.Empty<DataNode>())
        {
        }

        protected override WorkflowStepInstance CreateInstance(ITrinketSpace trinkets, IExecutionContext runtimeContext)
        {
            return new JoinStepInstance(this);
        }
    }
}
