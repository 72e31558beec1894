/*
 * Calls a view action with the data object behind the grid's active row whenever the selection
 * changes. Row 0 is skipped, and so is a repeat of the same row from the same data source.
 */
using System;
using System.Windows.Forms;
using ElbeRix.Flow.Designer.Presenter;
using ElbeRix.Framework.WinForms;
using SourceGrid;
using BorderStyle = System.Windows.Forms.BorderStyle;
using DataGrid = SourceGrid.DataGrid;

namespace ElbeRix.Flow.Designer.Controls.Admin
{
    internal class GridController : SourceGrid.Cells.Controllers.ControllerBase
    {
        private readonly DataGrid _grid;
        private readonly Action<object> _viewAction;
        private int _lastShownRow;
        private object _lastSource;

        public GridController(DataGrid grid, Action<object> viewAction)
        {
            _grid = grid;
            _viewAction = viewAction;

            grid.Selection.SelectionChanged += (a, b) => ShowDetails(grid.Selection.ActivePosition.Row);
        }

        private void ShowDetails(int row)
        {
            if (row <= 0) return;
            // DataSource is compared by reference, so a newly assigned source shows the same row
            // number again.
            if (row == _lastShownRow && _lastSource == _grid.DataSource) return;
            _lastShownRow = row;
            _lastSource = _grid.DataSource;

            // Grid rows start one after the data rows, for example grid row 3 maps to
            // DataSource[2].
            var obj = _grid.DataSource[row - 1];
            _viewAction.Invoke(obj);
        }
    }
}
