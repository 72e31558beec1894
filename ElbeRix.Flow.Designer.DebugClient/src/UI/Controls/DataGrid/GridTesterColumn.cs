/*
 * Fills each data cell's value model with the value the matching GridRow holds at this column's
 * Index.
 */
using SourceGrid;
using SourceGrid.Cells;
using GridRow = ElbeRix.Flow.Engine.Runtime.UI.Grid.GridRow;

namespace ElbeRix.Flow.Designer.DebugClient.UI.Controls.DataGrid
{
    class GridTesterColumn : DataGridColumn
    {
        public GridTesterColumn(SourceGrid.DataGrid grid, ICellVirtual headercell, ICellVirtual dataCell, string propertyName) : base(grid, headercell, dataCell, propertyName)
        {
        }

        public override ICellVirtual GetDataCell(int gridRow)
        {
            var cell = base.GetDataCell(gridRow);
            // Grid row 0 is the header, so grid row N reads DataSource[N - 1]; for example, grid
            // row 3 reads item 2. Rows outside the data get an empty value model.
            if (gridRow > 0 && gridRow <= base.Grid.DataSource.Count)
            {
                if (!(Grid.DataSource[gridRow - 1] is GridRow row))
                {
                    // An item that is not a GridRow keeps whatever value model the cell already
                    // had.
                    return cell;
                }
                var value = row[Index];
                cell.Model.ValueModel = new SourceGrid.Cells.Models.ValueModel(value);
            }
            else
            {
                cell.Model.ValueModel = new SourceGrid.Cells.Models.ValueModel();
            }
            return cell;
        }
    }
}
