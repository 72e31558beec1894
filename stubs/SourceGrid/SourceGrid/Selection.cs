// Stand-in for SourceGrid's row selection of a DataGrid.
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace SourceGrid
{
    public class Selection
    {
        private readonly SortedSet<int> rows = new SortedSet<int>();

        public bool EnableMultiSelection { get; set; } = true;

        /// <summary>The colour laid over selected rows; a transparent one leaves only a frame around them.</summary>
        public Color BackColor { get; set; } = SystemColors.Highlight;

        /// <summary>The cell last selected, or Position.Empty.</summary>
        public Position ActivePosition { get; private set; } = Position.Empty;

        public event RangeRegionChangedEventHandler SelectionChanged;

        public IEnumerable<int> SelectedRows => rows.ToArray();

        public bool IsSelectedRow(int row) => rows.Contains(row);

        /// <summary>Selects a row; without multi-selection (or without add) the others are cleared first.</summary>
        public void SelectRow(int row, bool add)
        {
            SelectRow(row, add, 0);
        }

        internal void SelectRow(int row, bool add, int column)
        {
            if (!EnableMultiSelection || !add)
                rows.Clear();
            if (add && rows.Contains(row))
                rows.Remove(row);
            else
                rows.Add(row);
            ActivePosition = new Position(row, column);
            SelectionChanged?.Invoke(this, new RangeRegionChangedEventArgs());
        }

        /// <summary>Selects exactly the given rows.</summary>
        internal void SelectRows(IEnumerable<int> selected)
        {
            rows.Clear();
            foreach (var row in selected)
                rows.Add(row);
            ActivePosition = rows.Count == 0 ? Position.Empty : new Position(rows.Min, 0);
            SelectionChanged?.Invoke(this, new RangeRegionChangedEventArgs());
        }

        public void ResetSelection()
        {
            ActivePosition = Position.Empty;
            if (rows.Count == 0)
                return;
            rows.Clear();
            SelectionChanged?.Invoke(this, new RangeRegionChangedEventArgs());
        }

        internal void ShiftAfterDelete(int row)
        {
            var kept = rows.Where(r => r != row).Select(r => r > row ? r - 1 : r).ToList();
            rows.Clear();
            kept.ForEach(r => rows.Add(r));
        }
    }
}
