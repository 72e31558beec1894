using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ElbeRix.Controls.PropertyGrid
{
    /// <summary>
    /// Several adapters shown one after the other in one grid; a change in any of them is a change
    /// of the collection.
    /// </summary>
    public class AdapterCollection : PropertyGridAdapter, IEnumerable<IAmazingPropertyGridAdapter>
    {
        private readonly List<IAmazingPropertyGridAdapter> adapters = new List<IAmazingPropertyGridAdapter>();

        public AdapterCollection()
        {
            IsExpanded = true;
        }

        public override bool IsAllItemsValid => adapters.All(a => a.IsAllItemsValid);

        public void Add(IAmazingPropertyGridAdapter adapter)
        {
            if (adapter == null)
                return;
            adapters.Add(adapter);
            adapter.PropertyChanged += OnPropertyChanged;
        }

        public void Add(IEnumerable<IAmazingPropertyGridAdapter> range)
        {
            foreach (var adapter in range)
                Add(adapter);
        }

        public override IEnumerable<IPropertyGridItem> GetItems()
        {
            return adapters.SelectMany(a => a.GetItems()).ToList();
        }

        public IEnumerator<IAmazingPropertyGridAdapter> GetEnumerator()
        {
            return adapters.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
