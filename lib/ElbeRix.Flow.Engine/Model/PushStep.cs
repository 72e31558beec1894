using System;
using System.Linq;
using ElbeRix.Flow.Engine.Context;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Engine.Runtime.Step;

namespace ElbeRix.Flow.Engine.Model
{
    /// <summary>
    /// The start of an included workflow: the run enters the frame of the included version
    /// (left again at its PopStep).
    /// </summary>
    public class PushStep : SingleConnectionStep
    {
        public PushStep(Workflow workflow, Guid versionIdentifier)
            : base(workflow, Enumerable.Empty<DataNode>())
        {
            VersionIdentifier = versionIdentifier;
        }

        public Guid VersionIdentifier { get; }

        public override bool ScopeChange => true;

        protected override WorkflowStepInstance CreateInstance(ITrinketSpace trinkets, IExecutionContext runtimeContext)
        {
            return new ForwardingStepInstance(this);
        }
    }
}
