using System.Collections.Generic;
using System.Linq;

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

        public IReadOnlyList<object> Items { get; }
    }
}
