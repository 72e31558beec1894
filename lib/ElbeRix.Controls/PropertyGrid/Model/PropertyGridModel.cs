/*
 * Holds a fixed list of items given at construction, with null entries dropped, and returns that
 * same list from every GetItems call. Changes reported by any item's sub-adapter are forwarded
 * through this adapter's own PropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElbeRix.Controls.PropertyGrid.Model
{
    /// <summary>
    /// An adapter over a fixed list of hand-made items.
    /// </summary>
    public class PropertyGridModel : PropertyGridAdapter
    {
        private readonly List<IPropertyGridItem> items;

        public PropertyGridModel(params IPropertyGridItem[] items)
            : this((IEnumerable<IPropertyGridItem>)items)
        {
        }

        public PropertyGridModel(IEnumerable<IPropertyGridItem> items)
        {
            this.items = (items ?? Enumerable.Empty<IPropertyGridItem>()).Where(i => i != null).ToList();
            foreach (var sub in this.items.Select(i => i.SubAdapter).Where(a => a != null))
                sub.PropertyChanged += OnPropertyChanged;
        }

        /// <summary>
        /// Valid only when every item and every sub-adapter is valid. An empty list counts as
        /// valid.
        /// </summary>
        public override bool IsAllItemsValid => items.All(i => i.IsValid && (i.SubAdapter == null || i.SubAdapter.IsAllItemsValid));

        public override IEnumerable<IPropertyGridItem> GetItems()
        {
            return items;
        }
    }
}
