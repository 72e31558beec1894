using System;
using System.Collections.Generic;
using System.Linq;

namespace ElbeRix.Flow.Engine.Runtime.UI.Grid
{
    /// <summary>
    /// A row of a grid item: one cell per column, in column order.
    /// </summary>
    public class GridRow
    {
        private readonly List<GridCell> cells;

        public GridRow(Guid identifier, IEnumerable<GridCell> cells)
        {
            Identifier = identifier;
            this.cells = cells.ToList();
        }

        public Guid Identifier { get; }

        public bool IsVisible { get; set; } = true;

        public bool IsSelected { get; internal set; }

        public GridCell this[int columnIndex] => cells[columnIndex];
    }
}
