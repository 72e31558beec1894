using System.Collections.Generic;

namespace ElbeRix.Flow.Engine.Runtime.UI.Grid
{
    /// <summary>
    /// A cell whose value is one entry of a fixed list, or none.
    /// </summary>
    public class ValueListCell : GridCell
    {
        public IList<ValueListEntry> Entries { get; } = new List<ValueListEntry>();

        public ValueListEntry SelectedEntryOrNull { get; set; }
    }
}
