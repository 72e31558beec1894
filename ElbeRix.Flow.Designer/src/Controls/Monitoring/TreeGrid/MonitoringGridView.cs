/*
 * Holds a grid of monitoring tasks whose columns, sort glyphs and grouping come from the shared
 * column list. Reload rebuilds every row from the given tasks and reselects the task that was
 * selected before, matched by its task ID. While the rows are rebuilt, the reloading flag stops
 * the selection changes this causes from being reported as user selections. In the grouping
 * column, a value equal to the row above is shown blank.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ElbeRix.Flow.Communication.DC.Monitoring;

namespace ElbeRix.Flow.Designer.Controls.Monitoring.TreeGrid
{
    /// <summary>
    /// Lists monitoring tasks in the columns of MonitoringGridColumns, showing their sort glyphs.
    /// Rows of the grouping column's same value follow each other, as the server sorts by it
    /// first; a group's repeated value is left blank.
    /// </summary>
    public class MonitoringGridView : DataGridView
    {
        /// <summary>
        /// Set only inside Reload, and reset in its finally block, so an exception cannot leave
        /// selection events blocked.
        /// </summary>
        private bool reloading;

        /// <summary>
        /// Raised when the selection changes, except while the rows are reloaded.
        /// </summary>
        public event Action UserSelectionChanged;

        public SharedMonitoringTask SelectedRowDataOrNull =>
            SelectedRows.Count > 0 ? SelectedRows[0].Tag as SharedMonitoringTask : null;

        public void Reload(IEnumerable<SharedMonitoringTask> tasks)
        {
            reloading = true;
            try
            {
                // Rows are recreated, so the selection is restored by task ID rather than by row.
                var selected = SelectedRowDataOrNull?.HandoverIdentity;
                EnsureColumns();
                Rows.Clear();
                var grouping = MonitoringGridColumns.GroupingColumnOrNull;
                object previousGroup = null;
                // A null task list gives an empty grid.
                foreach (var task in tasks ?? new SharedMonitoringTask[0])
                {
                    // Values follow ColumnInfos order, the order EnsureColumns adds the columns
                    // in.
                    var values = new object[MonitoringGridColumns.ColumnInfos.Count];
                    for (int i = 0; i < values.Length; i++)
                    {
                        var info = MonitoringGridColumns.ColumnInfos[i];
                        values[i] = info.Value(task);
                        if (info == grouping)
                        {
                            var group = values[i];
                            // The real group value is remembered even when shown blank, so "Open",
                            // "Open", "Done" shows as "Open", blank, "Done"; the first row always
                            // shows its value.
                            if (Equals(group, previousGroup) && Rows.Count > 0)
                                values[i] = null;
                            previousGroup = group;
                        }
                    }

                    var row = Rows[Rows.Add(values)];
                    // The task rides on the row's Tag, where SelectedRowDataOrNull reads it back.
                    row.Tag = task;
                    // With no earlier selection no row is selected.
                    row.Selected = selected.HasValue && task.HandoverIdentity == selected.Value;
                }
            }
            finally
            {
                reloading = false;
            }
        }

        /// <summary>
        /// Columns are created once, by name, but their sort glyphs are refreshed on every reload
        /// from the shared state.
        /// </summary>
        private void EnsureColumns()
        {
            foreach (var info in MonitoringGridColumns.ColumnInfos)
            {
                var column = Columns[info.Name];
                if (column == null)
                {
                    column = new DataGridViewTextBoxColumn
                    {
                        Name = info.Name,
                        HeaderText = info.HeaderText,
                        SortMode = DataGridViewColumnSortMode.Programmatic,
                        AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill,
                    };
                    Columns.Add(column);
                }

                column.HeaderCell.SortGlyphDirection = info.SortGlyphDirection;
            }
        }

        protected override void OnSelectionChanged(EventArgs e)
        {
            base.OnSelectionChanged(e);
            // Selection changes from Rows.Clear and row.Selected during Reload are not passed on.
            if (!reloading)
                UserSelectionChanged?.Invoke();
        }
    }
}
