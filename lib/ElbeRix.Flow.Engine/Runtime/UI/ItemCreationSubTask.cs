using System.Collections.Generic;

namespace ElbeRix.Flow.Engine.Runtime.UI
{
    /// <summary>
    /// A sub-task each run of which creates one more item; NewText names the item to create.
    /// </summary>
    public class ItemCreationSubTask : SubTask
    {
        public string NewText { get; set; }

        public IList<Errand> Items { get; } = new List<Errand>();
    }
}
