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
    /// A step of a running workflow as the run reaches it. The run executes it (at once, or,
    /// when it waits for the user, once the user is done), keeps the values it gives back and
    /// goes on to the next step it names.
    /// </summary>
    public abstract class WorkflowStepInstance
    {
        protected WorkflowStepInstance()
        {
        }

        protected WorkflowStepInstance(WorkflowStep step)
        {
            Step = step;
        }

        public WorkflowStep Step { get; }

        /// <summary>
        /// True when the run stops at this step until it is moved forward again.
        /// </summary>
        public virtual bool WaitsForUser => false;

        public virtual Task<IEnumerable<NamedTrinket>> ExecuteAsync(ITrinketSpace trinkets, IExecutionContext runtimeContext, CancellationToken cancellationToken)
        {
            return Task.FromResult(Enumerable.Empty<NamedTrinket>());
        }

        /// <summary>
        /// The step the run goes to next; null when the run ends here.
        /// </summary>
        public virtual WorkflowStep GetNextStepOrNull(ITrinketSpace trinkets)
        {
            return (Step as SingleConnectionStep)?.Connection?.Target;
        }
    }
}
