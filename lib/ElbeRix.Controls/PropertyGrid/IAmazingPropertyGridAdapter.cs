using System;
using System.Collections.Generic;

namespace ElbeRix.Controls.PropertyGrid
{
    /// <summary>
    /// The rows an <see cref="AmazingPropertyGrid"/> shows. The grid asks for the items every time
    /// the adapter is (re)displayed.
    /// </summary>
    public interface IAmazingPropertyGridAdapter
    {
        IEnumerable<IPropertyGridItem> GetItems();

        /// <summary>Whether the rows are shown when the adapter sits below another row.</summary>
        bool IsExpanded { get; set; }

        bool CanExpand { get; }

        /// <summary>Rows span the whole grid width, without a label column.</summary>
        bool FullWidth { get; }

        /// <summary>A fixed row height, or 0 for the editor's own height.</summary>
        int Height { get; }

        bool IsAllItemsValid { get; }

        /// <summary>Raised with the changed item (may be null) and its new value.</summary>
        event Action<IPropertyGridItem, object> PropertyChanged;

        void OnPropertyChanged(IPropertyGridItem item, object value);
    }
}
