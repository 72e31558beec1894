using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ElbeRix.Flow.Engine.Context;
using ElbeRix.Flow.Engine.Model;
using ElbeRix.Flow.Engine.Runtime.Data;

namespace ElbeRix.Flow.Engine.Runtime.Step
{
    /// <summary>
    /// A step whose work is a script (assignments, scripts, assertions, components, events): the
    /// run stops here with a ScriptInterpreterRequiredException, since the engine holds no
    /// interpreter.
    /// </summary>
    public class ScriptedStepInstance : WorkflowStepInstance
    {
        public ScriptedStepInstance(WorkflowStep step)
            : base(step)
        {
        }

        public override Task<IEnumerable<NamedTrinket>> ExecuteAsync(ITrinketSpace trinkets, IExecutionContext runtimeContext, CancellationToken cancellationToken)
        {
            throw new ScriptInterpreterRequiredException(Step);
        }
    }
}
