using System.Collections.Generic;
using ElbeRix.Flow.Engine.Context;
using ElbeRix.Flow.Engine.Runtime.Data;

namespace ElbeRix.Flow.Engine.Runtime.UI
{
    /// <summary>
    /// A sub-task run once for each of its checklist items.
    /// </summary>
    public class CheckListSubTask : SubTask
    {
        public IList<Errand> Items { get; } = new List<Errand>();

        /// <summary>
        /// A run of the sub-task's workflow for one checklist item: it sees the item's fields
        /// (its blurbs, as text) over the values the user step sees.
        /// </summary>
        public UserWorkflowExecution StartCheckItem(IWorkflowSupplier workflowSupplier, ICanCreateExecutionContexts contextCreator, ITrinketSpace trinkets, CheckListSubTaskErrand errand)
        {
            var item = new TrinketDictionary();
            foreach (var blurb in errand.Blurbs)
                item[blurb.Key] = new StringTrinket(blurb.Value);
            return StartNew(workflowSupplier, contextCreator, new JoinedTrinketSpace(new[] { item, trinkets }));
        }
    }
}
