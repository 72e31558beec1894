/*
 * Keeps per-admin-task view state for one shared SourceGrid DataGrid: selected row keys, sort
 * column and direction, and filter text. The grid's sort and selection events write into the entry
 * for the current task, and SetCurrentTask must run first so that rowToKeyMapper exists before any
 * selection is mapped. ApplySelection and ApplySorting later push the stored entry back into the
 * grid. Sorting also re-applies the stored selection, because reordering moves the selected rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using SourceGrid;
using SourceGrid.Cells.Controllers;

namespace ElbeRix.Flow.Designer.Controls.Admin
{
    internal class GridViewState
    {
        public IEnumerable<string> SelectedKeys { get; set; } = new List<string>();
        public bool SortAscending { get; set; }
        public int SortColumnIndex { get; set; }
        public string Filter { get; set; }

        /// <summary>
        /// Returns a new instance on every read, so each task gets its own mutable state object and
        /// no two tasks share one.
        /// </summary>
        public static GridViewState Empty => new GridViewState();
    }

    public class GridViewStateController : ControllerBase
    {
        private readonly DataGrid grid;
        /// <summary>
        /// One entry per task, created lazily on the first sort, selection or filter for that task.
        /// </summary>
        private readonly IDictionary<AdminMenu.AdminTask, GridViewState> gridViewStates = new Dictionary<AdminMenu.AdminTask, GridViewState>();
        private AdminMenu.AdminTask currentTask;
        private Func<object, string> rowToKeyMapper;

        public GridViewStateController(DataGrid grid)
        {
            this.grid = grid;
            this.grid.SortedRangeRows += (s, a) => SetCurrentSorting(a.KeyColumn, a.Ascending);
            this.grid.Selection.SelectionChanged += (s, e) => SetCurrentSelection(this.grid.SelectedDataRows);
        }

        private void SetCurrentSelection(IEnumerable<object> gridSelectedDataRows)
        {
            // Rows become string keys so that ApplySelection can match them against whatever row
            // objects the data source holds later.
            var selectedKeys = gridSelectedDataRows.Select(rowToKeyMapper).ToList();
            if (!gridViewStates.ContainsKey(currentTask))
            {
                gridViewStates[currentTask] = GridViewState.Empty;
            }
            // An empty selection leaves the stored keys untouched, so a cleared selection still
            // restores the earlier one.
            if(selectedKeys.Any())
                gridViewStates[currentTask].SelectedKeys = selectedKeys;
        }

        private void SetCurrentSorting(int columnIndex, bool ascending)
        {
            if (!gridViewStates.ContainsKey(currentTask))
            {
                gridViewStates[currentTask] = GridViewState.Empty;
            }
            gridViewStates[currentTask].SortColumnIndex = columnIndex;
            gridViewStates[currentTask].SortAscending = ascending;

            // Sorting moves rows to new positions, so the stored keys are re-applied to select the
            // same rows again.
            ApplySelection();
        }

        public void SetCurrentFilter(string text)
        {
            if (!gridViewStates.ContainsKey(currentTask))
            {
                gridViewStates[currentTask] = GridViewState.Empty;
            }

            gridViewStates[currentTask].Filter = text;            
        }

        public void SetCurrentTask(AdminMenu.AdminTask task, Func<object, string> rowToKeyMapper)
        {
            currentTask = task;
            this.rowToKeyMapper = rowToKeyMapper;
        }

        public void ApplySelection()
        {
            if (!gridViewStates.ContainsKey(currentTask)) return;
            var selection = new List<object>();
            for (var i = 0; i < grid.DataSource.Count; i++)
            {
                // Example: stored keys {"a","c"} and rows keyed a, b, c select the rows for a and
                // c; keys with no matching row are ignored.
                if (gridViewStates[currentTask].SelectedKeys.Contains(rowToKeyMapper(grid.DataSource[i])))
                {
                    selection.Add(grid.DataSource[i]);
                }
            }

            grid.SelectedDataRows = selection.ToArray();
        }

        public void ApplySorting()
        {
            if (!gridViewStates.ContainsKey(currentTask)) return;
            // SortColumnIndex is 0 when only a selection or filter was stored, so the first column
            // is used.
            var column = grid.Columns[gridViewStates[currentTask].SortColumnIndex];
            grid.DataSource.ApplySort(new ListSortDescriptionCollection(new[]
            {
                new ListSortDescription(column.PropertyColumn, gridViewStates[currentTask].SortAscending ? ListSortDirection.Ascending : ListSortDirection.Descending)
            }));
        }

        public string GetCurrentFilter()
        {
            if (!gridViewStates.ContainsKey(currentTask))
            {
                // A task with no entry yields an empty string, but an entry created by sorting or
                // selection without a filter yields null.
                return string.Empty;
            }

            return gridViewStates[currentTask].Filter;
        }
    }
}
