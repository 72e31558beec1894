using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ElbeRix.Flow.Engine.Context;
using ElbeRix.Flow.Engine.Model;
using ElbeRix.Flow.Engine.Runtime.Data;

namespace ElbeRix.Flow.Engine.Runtime.Step
{
    /// <summary>
    /// A table step as the run passes it: the table goes into the target variable.
    /// </summary>
    public class TableStepInstance : WorkflowStepInstance
    {
        public TableStepInstance(TableStep step)
            : base(step)
        {
        }

        public override Task<IEnumerable<NamedTrinket>> ExecuteAsync(ITrinketSpace trinkets, IExecutionContext runtimeContext, CancellationToken cancellationToken)
        {
            var step = (TableStep)Step;
            IEnumerable<NamedTrinket> result = new[] { new NamedTrinket(step.Target, step.Table) };
            return Task.FromResult(result);
        }
    }
}
