// Replacement for BradSmith.Controls.ComboTreeNodeCollection (not served by any registry): the nodes of a
// ComboTreeBox; any change tells the box, which drops a selection that left the list.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace BradSmith.Controls
{
    /// <summary>
    /// Holds a ComboTreeBox's nodes, rejects null, and calls the box back after each insert,
    /// replace, remove, clear or whole AddRange.
    /// </summary>
    public class ComboTreeNodeCollection : Collection<ComboTreeNode>
    {
        private readonly Action changed;

        internal ComboTreeNodeCollection(Action changed)
        {
            this.changed = changed;
        }

        public void AddRange(IEnumerable<ComboTreeNode> nodes)
        {
            foreach (var node in nodes)
                Items.Add(node ?? throw new ArgumentNullException(nameof(nodes)));
            changed();
        }

        protected override void InsertItem(int index, ComboTreeNode item)
        {
            base.InsertItem(index, item ?? throw new ArgumentNullException(nameof(item)));
            changed();
        }

        protected override void SetItem(int index, ComboTreeNode item)
        {
            base.SetItem(index, item ?? throw new ArgumentNullException(nameof(item)));
            changed();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            changed();
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            changed();
        }
    }
}
