// Stand-in for DevAge.ComponentModel (SourceGrid's companion library): a list the DataGrid binds to.
using System;
using System.ComponentModel;

namespace DevAge.ComponentModel
{
    public interface IBoundList
    {
        int Count { get; }
        object this[int index] { get; }
        bool AllowNew { get; set; }
        bool AllowDelete { get; set; }
        bool AllowEdit { get; set; }
        int BeginAddNew();
        void EndEdit(bool cancel);
        void RemoveAt(int index);
        int IndexOf(object item);
        /// <summary>The properties of the items, one column each.</summary>
        PropertyDescriptorCollection GetItemProperties();
        /// <summary>Sorts the items by the given properties, the first one first.</summary>
        void ApplySort(ListSortDescriptionCollection sorts);
        event ListChangedEventHandler ListChanged;
    }
}
