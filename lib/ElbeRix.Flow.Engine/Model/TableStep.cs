/*
 * Holds a designer-drawn table and the name of the variable it goes to; each run goes through a
 * TableStepInstance made here.
 */
using System;
using System.Collections.Generic;
using ElbeRix.Flow.Engine.Context;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Engine.Runtime.Data;
using ElbeRix.Flow.Engine.Runtime.Step;

namespace ElbeRix.Flow.Engine.Model
{
    /// <summary>
    /// Puts a table drawn in the designer into the Target variable.
    /// </summary>
    public class TableStep : SingleConnectionStep
    {
        public TableStep(Workflow workflow, Guid identity, TableTrinket table, string target, IEnumerable<DataNode> dataNodes)
            : base(workflow, identity, dataNodes)
        {
            Table = table;
            Target = target;
        }

        public TableTrinket Table { get; }
        public string Target { get; }

        public override IEnumerable<string> GetNamesOfUsedVariables()
        {
            // Yielded without a check, so a null or empty Target still appears as a used variable.
            yield return Target;
        }

        protected override WorkflowStepInstance CreateInstance(ITrinketSpace trinkets, IExecutionContext runtimeContext)
        {
            return new TableStepInstance(this);
        }
    }
}
