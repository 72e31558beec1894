using System;

namespace ElbeRix.Flow.Engine.Runtime.UI.Grid
{
    /// <summary>
    /// A column of a grid item: its title, whether it is shown, and how a new row's cell is made.
    /// </summary>
    public class GridColumn
    {
        private readonly Func<GridCell> cellFactory;

        public GridColumn(string title, Func<GridCell> cellFactory, bool isVisible = true)
        {
            Title = title;
            this.cellFactory = cellFactory;
            IsVisible = isVisible;
        }

        public string Title { get; }

        public bool IsVisible { get; }

        public GridCell CreateCell() => cellFactory();
    }
}
