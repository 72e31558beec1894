using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ElbeRix.Flow.Engine.Context;
using ElbeRix.Flow.Engine.Model;
using ElbeRix.Flow.Engine.Runtime.Data;

namespace ElbeRix.Flow.Engine.Runtime.Step
{
    /// <summary>
    /// A log point as the run passes it.
    /// </summary>
    public class LogPointStepInstance : WorkflowStepInstance
    {
        public LogPointStepInstance(LogPointStep step)
            : base(step)
        {
        }

        /// <summary>
        /// Registers the log point's variables that have a value (by their root variable).
        /// </summary>
        public override Task<IEnumerable<NamedTrinket>> ExecuteAsync(ITrinketSpace trinkets, IExecutionContext runtimeContext, CancellationToken cancellationToken)
        {
            var step = (LogPointStep)Step;
            var logged = new TrinketDictionary();
            foreach (var name in step.Variables.Select(v => v.RootName).Distinct().Where(trinkets.Contains))
                logged[name] = trinkets.Read(name);
            runtimeContext.RegisterLogPoint(Step.Workflow.Identity, step.Name, logged);
            return Task.FromResult(Enumerable.Empty<NamedTrinket>());
        }
    }
}
