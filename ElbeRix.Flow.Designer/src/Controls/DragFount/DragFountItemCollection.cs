/*
 * Holds a DragFount's items and shows only those matching a text filter. Count, the indexer and
 * enumeration all read a lazily evaluated filtered view, so a new filter takes effect at once.
 * Every change to the items or the filter resizes the owning control to fit the visible items.
 */
using ElbeRix.Framework.Util;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ElbeRix.Flow.Designer.Controls.DragFount
{
    public class DragFountItemCollection : IEnumerable<DragFountItem>
    {
        /// <summary>
        /// Weak, so this collection does not keep its owning control alive; once the owner is
        /// collected, resizing is skipped.
        /// </summary>
        private WeakReference Parent { get; }
        private string _filter;
        private readonly List<DragFountItem> _innerList = new List<DragFountItem>();

        /// <summary>
        /// Enumerates the filtered view on every call, so the cost grows with the total item count.
        /// </summary>
        public int Count
        {
            get
            {
                return FilteredItems.Count();
            }
        }

        public DragFountItemCollection(DragFount parent)
        {
            Parent = new WeakReference(parent);
        }

        /// <summary>
        /// Height is row height times visible rows, for example 20 × 3 = 60.
        /// </summary>
        private void ResizeParent()
        {
            var parent = Parent.Target as DragFount;
            if (parent != null)
                parent.Height = parent.ItemHeight * Count;
        }

        public void SetFilter(string filter)
        {
            _filter = filter;
            ResizeParent();
        }

        /// <summary>
        /// ElementAt walks the filtered view from the start on each call, so the index counts
        /// visible items only.
        /// </summary>
        public DragFountItem this[int index]
        {
            get { return FilteredItems.ElementAt(index); }
        }

        public void Add(DragFountItem item)
        {
            _innerList.Add(item);
            ResizeParent();
        }

        public void Reset(IEnumerable<DragFountItem> items)
        {
            _innerList.Clear();
            _innerList.AddRange(items);
            ResizeParent();
        }
        
        public IEnumerator<DragFountItem> GetEnumerator()
        {
            return FilteredItems.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return FilteredItems.GetEnumerator();
        }

        public void Clear()
        {
            _innerList.Clear();
            ResizeParent();
        }

        /// <summary>
        /// With a non-empty filter, items whose Text starts with "--" always stay, and other items
        /// stay only if their Text contains the filter, ignoring case; a null Text is dropped. For
        /// example, filter "ab" keeps "--Group" and "Abc" but drops "xyz".
        /// </summary>
        private IEnumerable<DragFountItem> FilteredItems => _innerList.Where(i => {
            if (!string.IsNullOrEmpty(_filter))
            {
                if (i.Text?.StartsWith("--") == true)
                    return true;
                if (i.Text?.Contains(_filter, StringComparison.OrdinalIgnoreCase) != true)
                    return false;
            }
            return true;
        });
    }
}
