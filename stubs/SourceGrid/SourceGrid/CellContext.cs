// Stand-in for SourceGrid.CellContext: a cell of a grid at a position, with its value.
using SourceGrid.Cells;

namespace SourceGrid
{
    public class CellContext
    {
        /// <summary>The cell the grid's column uses at that position.</summary>
        public CellContext(DataGrid grid, Position position)
            : this(grid, position, position.Column >= 0 && position.Column < grid.Columns.Count ? grid.Columns[position.Column].GetDataCell(position.Row) : null)
        {
        }

        public CellContext(DataGrid grid, Position position, ICellVirtual cell)
        {
            Grid = grid;
            Position = position;
            Cell = cell;
        }

        public DataGrid Grid { get; }
        public Position Position { get; }
        public ICellVirtual Cell { get; }

        public object Value => Cell?.Model?.ValueModel?.GetValue(this);

        /// <summary>The value as the cell shows it; empty for no value.</summary>
        public string DisplayText => Value?.ToString() ?? string.Empty;

        /// <summary>Ends the edit of this cell; cancel drops the edited value.</summary>
        public bool EndEdit(bool cancel) => Grid.EndEdit(cancel);
    }
}
