using System;
using System.Collections.Generic;
using System.Linq;
using ElbeRix.Flow.Engine.Context;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Engine.Runtime.Step;

namespace ElbeRix.Flow.Engine.Model
{
    /// <summary>
    /// A log point: the run registers its name and the values of its variables with the
    /// context's event receiver and goes on.
    /// </summary>
    public class LogPointStep : SingleConnectionStep
    {
        public LogPointStep(Workflow workflow, Guid identity, string name, IEnumerable<VariableUsage> variables, IEnumerable<DataNode> dataNodes)
            : base(workflow, identity, dataNodes)
        {
            Name = name;
            Variables = (variables ?? Enumerable.Empty<VariableUsage>()).ToList();
        }

        public string Name { get; }
        public IReadOnlyList<VariableUsage> Variables { get; }

        public override IEnumerable<string> GetNamesOfUsedVariables() => Variables.Select(v => v.RootName).Distinct();

        protected override WorkflowStepInstance CreateInstance(ITrinketSpace trinkets, IExecutionContext runtimeContext)
        {
            return new LogPointStepInstance(this);
        }
    }
}
