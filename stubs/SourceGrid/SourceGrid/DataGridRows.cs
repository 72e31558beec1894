// Stand-in for SourceGrid's rows of a DataGrid: the fixed header rows, then one row per data source item.
using System.Collections.Generic;

namespace SourceGrid
{
    public class DataGridRows
    {
        private readonly DataGrid grid;
        private readonly HashSet<int> hiddenRows = new HashSet<int>();
        private int layoutSuspended;

        internal DataGridRows(DataGrid grid)
        {
            this.grid = grid;
        }

        /// <summary>Number of grid rows: the fixed header rows and the data rows.</summary>
        public int Count => grid.FixedRows + (grid.DataSource?.Count ?? 0);

        public int RowHeight { get; set; } = 20;

        /// <summary>Height of each fixed header row.</summary>
        public int HeaderHeight { get; set; } = 20;

        /// <summary>Data source index of a grid row, or -1 for header rows and rows outside the data.</summary>
        public int IndexToDataSourceIndex(int gridRow)
        {
            var index = gridRow - grid.FixedRows;
            return index >= 0 && index < (grid.DataSource?.Count ?? 0) ? index : -1;
        }

        public int DataSourceIndexToGridRowIndex(int index) => index + grid.FixedRows;

        /// <summary>The data source item of a grid row, or null for header rows.</summary>
        public object IndexToDataSourceRow(int gridRow)
        {
            var index = IndexToDataSourceIndex(gridRow);
            return index < 0 ? null : grid.DataSource[index];
        }

        public bool IsRowVisible(int gridRow) => !hiddenRows.Contains(gridRow);

        public void ShowRow(int gridRow)
        {
            if (hiddenRows.Remove(gridRow))
                Changed();
        }

        public void HideRow(int gridRow)
        {
            if (hiddenRows.Add(gridRow))
                Changed();
        }

        /// <summary>Height of a grid row; 0 for a hidden one.</summary>
        public int GetHeight(int gridRow)
        {
            if (!IsRowVisible(gridRow))
                return 0;
            return gridRow < grid.FixedRows ? HeaderHeight : RowHeight;
        }

        /// <summary>Top of a grid row in the grid's content (before scrolling).</summary>
        public int GetTop(int gridRow)
        {
            var top = 0;
            for (var row = 0; row < gridRow; row++)
                top += GetHeight(row);
            return top;
        }

        /// <summary>Holds back relayout and repaint until the matching ResumeLayout.</summary>
        public void SuspendLayout() => layoutSuspended++;

        public void ResumeLayout()
        {
            if (layoutSuspended > 0)
                layoutSuspended--;
            Changed();
        }

        internal void Reset() => hiddenRows.Clear();

        private void Changed()
        {
            if (layoutSuspended == 0)
                grid.UpdateLayout();
        }
    }
}
