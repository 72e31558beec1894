// Stand-in for SourceGrid's column collection of a DataGrid.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace SourceGrid
{
    public class DataGridColumns : IEnumerable<DataGridColumn>
    {
        private readonly List<DataGridColumn> columns = new List<DataGridColumn>();
        private readonly DataGrid grid;

        internal DataGridColumns(DataGrid grid)
        {
            this.grid = grid;
        }

        public int Count => columns.Count;

        public DataGridColumn this[int index] => columns[index];

        public int IndexOf(DataGridColumn column) => columns.IndexOf(column);

        /// <summary>
        /// This stub only appends a column that is already built. SourceGrid's DataGridColumns also
        /// has Add overloads that build the column from a property name and caption.
        /// </summary>
        public void Add(DataGridColumn column)
        {
            columns.Add(column);
            grid.Invalidate();
        }

        public void Clear()
        {
            columns.Clear();
            grid.Invalidate();
        }

        /// <summary>Index of the column bound to the property, or -1.</summary>
        public int DataSourceColumnToIndex(PropertyDescriptor property)
        {
            return property == null ? -1 : columns.FindIndex(c => c.PropertyColumn != null && c.PropertyColumn.Name == property.Name);
        }

        /// <summary>Hides the column at the index; an index outside the columns is ignored.</summary>
        public void HideColumn(int index)
        {
            if (index < 0 || index >= columns.Count)
                return;
            columns[index].Visible = false;
            grid.Invalidate();
        }

        /// <summary>Shares the grid's client width among the visible columns.</summary>
        public void StretchToFit()
        {
            var visible = columns.Where(c => c.Visible).ToList();
            var width = grid.ClientSize.Width - (grid.VerticalScroll.Visible ? System.Windows.Forms.SystemInformation.VerticalScrollBarWidth : 0);
            if (visible.Count == 0 || width <= 0)
                return;
            visible.ForEach(c => c.Width = Math.Max(width / visible.Count, 1));
            grid.Invalidate();
        }

        public IEnumerator<DataGridColumn> GetEnumerator() => columns.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
