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
    /// A step waiting for the user: its items (text inputs, time pickers, image selections, grids,
    /// sub-task lists, ...) take the user's input, which the run reads when it moves on.
    /// </summary>
    public class UserStepInstance : WorkflowStepInstance
    {
        public UserStepInstance(IEnumerable<object> items)
        {
            Items = items.ToList();
        }

        /// <summary>
        /// Items[i] is made from the step's ItemTemplates[i].
        /// </summary>
        public UserStepInstance(UserStep step, IEnumerable<object> items)
            : base(step)
        {
            Items = items.ToList();
        }

        public IReadOnlyList<object> Items { get; }

        public override bool WaitsForUser => true;

        /// <summary>
        /// The values of the user's input, read through the item templates.
        /// </summary>
        public override Task<IEnumerable<NamedTrinket>> ExecuteAsync(ITrinketSpace trinkets, IExecutionContext runtimeContext, CancellationToken cancellationToken)
        {
            var templates = ((UserStep)Step).ItemTemplates;
            IEnumerable<NamedTrinket> output = templates.Zip(Items, (template, item) => template.ReadOutput(item)).SelectMany(o => o).ToList();
            return Task.FromResult(output);
        }

        /// <summary>
        /// The tester has one Done button: the run leaves by the default exit, or by the first
        /// one when none is the default.
        /// </summary>
        public override WorkflowStep GetNextStepOrNull(ITrinketSpace trinkets)
        {
            var exits = ((UserStep)Step).Exits;
            return (exits.FirstOrDefault(e => e.IsDefault) ?? exits.FirstOrDefault())?.Target;
        }
    }
}
