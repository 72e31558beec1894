using System.Collections.Generic;
using System.Linq;
using ElbeRix.Flow.Engine.Context;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Engine.Runtime.Step;

namespace ElbeRix.Flow.Engine.Model
{
    /// <summary>
    /// The end of an included workflow: the run leaves its frame, keeping the return variables,
    /// and goes on after the including step.
    /// </summary>
    public class PopStep : SingleConnectionStep
    {
        public PopStep(Workflow workflow, IEnumerable<string> returnVariableNames)
            : base(workflow, Enumerable.Empty<DataNode>())
        {
            ReturnVariableNames = (returnVariableNames ?? Enumerable.Empty<string>()).ToList();
        }

        public IReadOnlyList<string> ReturnVariableNames { get; }

        public override IEnumerable<string> GetNamesOfUsedVariables() => ReturnVariableNames;

        protected override WorkflowStepInstance CreateInstance(ITrinketSpace trinkets, IExecutionContext runtimeContext)
        {
            return new PopStepInstance(this);
        }
    }
}
