using System;
using System.Collections.Generic;

namespace ElbeRix.Controls.PropertyGrid
{
    /// <summary>
    /// The common part of the grid adapters: expansion, layout flags and the change event.
    /// </summary>
    public abstract class PropertyGridAdapter : IAmazingPropertyGridAdapter
    {
        public event Action<IPropertyGridItem, object> PropertyChanged;

        public bool IsExpanded { get; set; }

        public bool CanExpand { get; set; } = true;

        public bool FullWidth { get; set; }

        public int Height { get; set; }

        public abstract bool IsAllItemsValid { get; }

        public abstract IEnumerable<IPropertyGridItem> GetItems();

        /// <summary>Tells the grid that an item (null: the adapter as a whole) got a new value.</summary>
        public void OnPropertyChanged(IPropertyGridItem item, object value)
        {
            PropertyChanged?.Invoke(item, value);
        }
    }
}
