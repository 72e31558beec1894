using System;
using System.Collections.Generic;
using System.Linq;

namespace ElbeRix.Flow.Engine.Runtime.UI.Grid
{
    /// <summary>
    /// The rows of a grid item and their selection; without MultiSelect at most one row is selected.
    /// </summary>
    public class GridRowCollection
    {
        private readonly List<GridRow> rows = new List<GridRow>();

        public GridRowCollection(bool multiSelect)
        {
            MultiSelect = multiSelect;
        }

        public bool MultiSelect { get; }

        public IEnumerable<GridRow> AllRows => rows;

        public IEnumerable<GridRow> VisibleRows => rows.Where(r => r.IsVisible);

        public IEnumerable<GridRow> SelectedRows => rows.Where(r => r.IsSelected);

        public void Add(GridRow row) => rows.Add(row);

        public void Remove(Guid identifier) => rows.RemoveAll(r => r.Identifier == identifier);

        /// <summary>
        /// Selects or clears one row. Selecting a row in single-select mode clears the others.
        /// </summary>
        public void SetSelection(Guid identifier, bool selected)
        {
            var row = rows.FirstOrDefault(r => r.Identifier == identifier)
                ?? throw new ArgumentException("No row " + identifier + " in the grid.");
            if (selected && !MultiSelect)
                rows.ForEach(r => r.IsSelected = false);
            row.IsSelected = selected;
        }
    }
}
