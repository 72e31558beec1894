// Stand-in for SourceGrid.DataGridColumn: a column of a DataGrid bound to a property of the rows.
using System.ComponentModel;
using SourceGrid.Cells;
using SourceGrid.Conditions;
using System.Collections.Generic;

namespace SourceGrid
{
    public class DataGridColumn
    {
        public DataGridColumn(DataGrid grid, ICellVirtual headerCell, ICellVirtual dataCell, string propertyName)
        {
            Grid = grid;
            HeaderCell = headerCell;
            DataCell = dataCell;
            PropertyName = propertyName;
        }

        /// <summary>A column showing one property of the data source's items.</summary>
        public DataGridColumn(DataGrid grid, PropertyDescriptor propertyColumn, ICellVirtual headerCell, ICellVirtual dataCell)
            : this(grid, headerCell, dataCell, propertyColumn?.Name)
        {
            PropertyColumn = propertyColumn;
        }

        public DataGrid Grid { get; }
        public ICellVirtual HeaderCell { get; }
        public ICellVirtual DataCell { get; }
        public string PropertyName { get; }
        /// <summary>The item property the column shows; null for a column not bound to one.</summary>
        public PropertyDescriptor PropertyColumn { get; }
        public bool Visible { get; set; } = true;
        public int Width { get; set; } = 80;

        /// <summary>Rules that draw some rows of the column with another view; the first that applies wins.</summary>
        public List<ICondition> Conditions { get; } = new List<ICondition>();

        /// <summary>Position of the column in the grid.</summary>
        public int Index => Grid.Columns.IndexOf(this);

        /// <summary>The header cell for the fixed rows, the data cell for the others.</summary>
        public virtual ICellVirtual GetDataCell(int gridRow)
        {
            return gridRow < Grid.FixedRows ? HeaderCell : DataCell;
        }
    }
}
