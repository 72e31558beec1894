// Stand-in for DevAge.ComponentModel.BoundList<T>: a list of items the DataGrid shows, with add and delete events.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace DevAge.ComponentModel
{
    public delegate void ItemDeletedEventHandler(object sender, ItemDeletedEventArgs e);

    public class ItemDeletedEventArgs : EventArgs
    {
        public ItemDeletedEventArgs(object item)
        {
            Item = item;
        }

        public object Item { get; }
    }

    public class BoundList<T> : IBoundList
    {
        private readonly IList<T> list;
        private int editIndex = -1;
        private bool editIsNew;

        public BoundList(IList<T> list)
        {
            this.list = list;
        }

        public bool AllowNew { get; set; } = true;
        public bool AllowDelete { get; set; } = true;
        public bool AllowEdit { get; set; } = true;

        public event AddingNewEventHandler AddNew;
        public event ItemDeletedEventHandler ItemDeleted;
        public event ListChangedEventHandler ListChanged;

        public int Count => list.Count;

        public object this[int index] => list[index];

        public int IndexOf(object item) => item is T t ? list.IndexOf(t) : -1;

        public PropertyDescriptorCollection GetItemProperties() => TypeDescriptor.GetProperties(typeof(T));

        /// <summary>The item property of that name, or null when T has none.</summary>
        public PropertyDescriptor GetItemProperty(string name, StringComparison comparison)
        {
            return GetItemProperties().Cast<PropertyDescriptor>().FirstOrDefault(p => string.Equals(p.Name, name, comparison));
        }

        /// <summary>Stable sort of the items in place; null values come first when ascending.</summary>
        public void ApplySort(ListSortDescriptionCollection sorts)
        {
            if (sorts == null || sorts.Count == 0)
                return;
            IOrderedEnumerable<T> ordered = null;
            foreach (ListSortDescription sort in sorts)
            {
                var property = sort.PropertyDescriptor;
                if (property == null)
                    continue;
                Func<T, object> key = item => property.GetValue(item);
                var comparer = Comparer<object>.Create(CompareValues);
                ordered = ordered == null
                    ? (sort.SortDirection == ListSortDirection.Ascending ? list.OrderBy(key, comparer) : list.OrderByDescending(key, comparer))
                    : (sort.SortDirection == ListSortDirection.Ascending ? ordered.ThenBy(key, comparer) : ordered.ThenByDescending(key, comparer));
            }
            if (ordered == null)
                return;
            var sorted = ordered.ToList();
            for (var i = 0; i < sorted.Count; i++)
                list[i] = sorted[i];
            ListChanged?.Invoke(this, new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        private static int CompareValues(object a, object b)
        {
            if (a == null || b == null)
                return a == null ? (b == null ? 0 : -1) : 1;
            if (a is IComparable comparable && a.GetType() == b.GetType())
                return comparable.CompareTo(b);
            return string.Compare(a.ToString(), b.ToString(), StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Adds a new item, taken from the AddNew handler (or a default instance), and returns its index.
        /// The item stays in edit until EndEdit; EndEdit(true) removes it again.
        /// </summary>
        public int BeginAddNew()
        {
            EndEdit(false);
            var e = new AddingNewEventArgs();
            AddNew?.Invoke(this, e);
            var item = e.NewObject != null ? (T)e.NewObject : Activator.CreateInstance<T>();
            list.Add(item);
            editIndex = list.Count - 1;
            editIsNew = true;
            ListChanged?.Invoke(this, new ListChangedEventArgs(ListChangedType.ItemAdded, editIndex));
            return editIndex;
        }

        public void EndEdit(bool cancel)
        {
            if (editIndex < 0)
                return;
            var index = editIndex;
            editIndex = -1;
            if (cancel && editIsNew)
            {
                list.RemoveAt(index);
                ListChanged?.Invoke(this, new ListChangedEventArgs(ListChangedType.ItemDeleted, index));
            }
            editIsNew = false;
        }

        public void RemoveAt(int index)
        {
            if (!AllowDelete)
                throw new InvalidOperationException("Delete not allowed");
            var item = list[index];
            list.RemoveAt(index);
            ListChanged?.Invoke(this, new ListChangedEventArgs(ListChangedType.ItemDeleted, index));
            ItemDeleted?.Invoke(this, new ItemDeletedEventArgs(item));
        }
    }
}
