using System.Collections.Generic;
using System.Linq;
using ElbeRix.Flow.Engine.Context;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Engine.Runtime.Data;
using ElbeRix.Flow.Engine.Text;

namespace ElbeRix.Flow.Engine.Model.UI
{
    /// <summary>
    /// One item of a user step as compiled: it makes the runtime item the user sees (a text
    /// input, a time picker, a sub-task list, ...) and reads back the values the user's input
    /// sets.
    /// </summary>
    public abstract class InteractionItemTemplate
    {
        public int LayoutRow { get; set; }

        public TemplateString ConditionToHideTemplate { get; set; } = TemplateString.Empty;

        /// <summary>
        /// The variable the item's input goes to; null for items that take no input.
        /// </summary>
        public virtual string TargetVariableName => null;

        public abstract object CreateItem(ITrinketSpace trinkets, IExecutionContext runtimeContext);

        public virtual IEnumerable<NamedTrinket> ReadOutput(object item) => Enumerable.Empty<NamedTrinket>();
    }
}
