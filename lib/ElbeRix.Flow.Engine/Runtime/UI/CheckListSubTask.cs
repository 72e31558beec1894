using System.Collections.Generic;

namespace ElbeRix.Flow.Engine.Runtime.UI
{
    /// <summary>
    /// A sub-task run once for each of its checklist items.
    /// </summary>
    public class CheckListSubTask : SubTask
    {
        public IList<Errand> Items { get; } = new List<Errand>();
    }
}
