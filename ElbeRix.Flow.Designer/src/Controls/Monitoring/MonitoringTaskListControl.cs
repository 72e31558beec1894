/*
 * Shows one page of monitoring tasks in a grid and fetches that page again whenever a checkbox,
 * the pager, the refresh button, a throttled resize or search edit, or a column header click
 * changes what should be shown. Every fetch goes through ReloadTasks: it snapshots the column
 * display order, builds a request from the controls, the shared MonitoringGridColumns sort and
 * grouping settings and the one-shot strict flag, asks Presenter for the page, then updates the
 * pager and the grid and puts the column order back. Selecting a row raises ShowDetailsClicked
 * with the matching task from the last fetched page.
 */
using ElbeRix.Controls.TextBoxControls;
using ElbeRix.Flow.Communication.DC.ExtendedQuery;
using ElbeRix.Flow.Communication.DC.Monitoring;
using ElbeRix.Flow.Designer.Helpers;
using ElbeRix.Flow.Designer.Presenter;
using ElbeRix.Flow.Designer.Util;
using System.Linq;
using ElbeRix.Flow.Designer.Controls.Monitoring.TreeGrid;
using System.Collections.Generic;
using System;

namespace ElbeRix.Flow.Designer.Controls.Monitoring
{
    public partial class MonitoringTaskListControl : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Raised with the task on the current page whose HandoverIdentity matches the selected
        /// row, or with null when no task matches or no page has been fetched.
        /// </summary>
        public event Action<SharedMonitoringTask> ShowDetailsClicked;

        /// <summary>
        /// Raised by Reload only after ReloadTasks succeeds; the first load in OnLoad does not
        /// raise it.
        /// </summary>
        public event Action RefreshClicked;

        /// <summary>
        /// The last response from the presenter, replaced on every fetch, even by null; selection
        /// lookups search its QueryResult.
        /// </summary>
        private SharedExtendedQueryResponse<SharedMonitoringTask> PagedTasks { get; set; }

        /// <summary>
        /// Internal so the owning control can set a new presenter for each session or clear it.
        /// </summary>
        internal MonitoringPresenter Presenter { get; set; }

        private SizeChangeThrottler SizeChangeThrottler { get; }

        private TextChangeThrottler TextChangeThrottler { get; }

        /// <summary>
        /// Maps column name to DisplayIndex, captured before each grid reload and applied again
        /// afterwards so a column order the user dragged into place survives the reload.
        /// </summary>
        private Dictionary<string, int> ColumnDisplayIndexMapping { get; set; }

        /// <summary>
        /// Where the grouping column was before it was moved to position 0, used to put it back
        /// when grouping is turned off.
        /// </summary>
        private int GroupingColumnPreviousDisplayIndex { get; set; }

        /// <summary>
        /// Set by ShowTasksByProcessId and sent with the next request only, because ReloadTasks
        /// clears it right after the fetch.
        /// </summary>
        private bool UseStrictFilter { get; set; }

        public MonitoringTaskListControl(MonitoringPresenter presenter)
        {
            InitializeComponent();

            Presenter = presenter;

            searchBox.Cue = "Search by Task Name, Assignee, Application, Process ID...";

            withArchiveCheckBox.CheckedChanged += async (s, e) => await Reload();
            finishedCheckBox.CheckedChanged += async (s, e) => await Reload();
            refreshButton.Click += async (s, a) => await Reload();

            // The pager starts at page 1 of 1 until the first response gives the real counts.
            pager.Set(1, 1);
            pager.PageNumberChanged += async (s, a) => await Reload();

            monitoringGridView.UserSelectionChanged += DataGridView_UserSelectionChanged;
            monitoringGridView.ColumnHeaderMouseClick += async (s, e) => await DataGridView_ColumnHeaderMouseClick(e);
            monitoringGridView.MouseUp += DataGridView_MouseUp;

            // Resizing changes how many rows fit and so the page size, which is why a settled
            // resize fetches again.
            SizeChangeThrottler = new SizeChangeThrottler(this, 500);
            SizeChangeThrottler.ReleaseThrottle += async () => await Reload();

            TextChangeThrottler = new TextChangeThrottler(searchBox, 300);
            TextChangeThrottler.ReleaseThrottle += async () => await Reload();

            bottomLine.LineColor = System.Drawing.Color.LightGray;

            ColumnDisplayIndexMapping = new Dictionary<string, int>();
        }

        public async System.Threading.Tasks.Task Reload()
        {
            try
            {
                await ReloadTasks();
                RefreshClicked?.Invoke();
            }
            catch (Exception ex)
            { 
                System.Windows.Forms.MessageBox.Show(ex.Message, "Reload monitoring task list exception", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error); 
            }
        }

        /// <summary>
        /// The flag is set before the text so that the next fetch, which the text change leads to,
        /// sends the strict filter and then clears it.
        /// </summary>
        public void ShowTasksByProcessId(string processId)
        {
            this.UseStrictFilter = true;
            searchBox.Text = processId;
        }

        /// <summary>
        /// An async void override, so a failure is caught and shown here instead of escaping to the
        /// message loop.
        /// </summary>
        protected override async void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            try
            {
                await ReloadTasks();
            }
            catch (Exception ex)
            { System.Windows.Forms.MessageBox.Show(ex.Message, "Load monitoring task list exception", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error); }
        }

        private void DataGridView_UserSelectionChanged()
        {
            try
            { 
                if (monitoringGridView.SelectedRowDataOrNull == null) { return; }

                // Gives null when no page is loaded or the row's HandoverIdentity is missing from
                // it; listeners are still invoked with that null.
                var selectedRecord =
                    this.PagedTasks?.QueryResult?.FirstOrDefault(t => t.HandoverIdentity == monitoringGridView.SelectedRowDataOrNull.HandoverIdentity);

                ShowDetailsClicked?.Invoke(selectedRecord);
            }
            catch (Exception ex)
            { System.Windows.Forms.MessageBox.Show(ex.Message, "Monitoring task list selection changed exception", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error); }
        }

        private async System.Threading.Tasks.Task DataGridView_ColumnHeaderMouseClick(System.Windows.Forms.DataGridViewCellMouseEventArgs e)
        {
            try
            {
                var column = monitoringGridView.Columns[e.ColumnIndex];

                // Ctrl+click turns grouping on or off for the column; a plain click changes its
                // sort direction.
                if (System.Windows.Forms.Control.ModifierKeys.HasFlag(System.Windows.Forms.Keys.Control))
                {
                    this.CtrlHeaderMouseClick(column);
                }
                else
                {
                    NoneCtrlHeaderMouseClick(column);
                }

                // The request reads MonitoringGridColumns.OrderByFields, so a fetch is needed
                // before the new sort or grouping shows.
                await this.Reload();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "Monitoring task list column header click exception", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// After a mouse up, such as the end of a column drag, the grouping column is pinned back
        /// to the first position.
        /// </summary>
        private void DataGridView_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            var groupingColumn = MonitoringGridColumns.GroupingColumnOrNull;

            if (groupingColumn != null)
            {
                var column = this.monitoringGridView.Columns[groupingColumn.Name];

                if (column != null) 
                { 
                    column.DisplayIndex = 0; 
                }
            }
        }

        private async System.Threading.Tasks.Task ReloadTasks()
        {
            this.SaveToIndexDictionary();
            
            var pageNumber = this.pager.PageNumber;
            // Fills the visible grid with rows of the template height 18; for example a height of
            // 202 with a 23-pixel header gives floor(179 / 18) = 9 rows.
            var pageSize = (int)System.Math.Floor((this.monitoringGridView.Height - this.monitoringGridView.ColumnHeadersHeight) / 18d);

            var request =
                new SharedMonitoringTasksRequest()
                {
                    LanguageCode = UserSettings.Instance.PrimaryLanguageCode,
                    PageNumber = pageNumber,
                    PageSize = pageSize,
                    WithArchive = this.withArchiveCheckBox.Checked,
                    StringFieldsFilter = this.searchBox.Text,
                    OrderByFields = MonitoringGridColumns.OrderByFields,
                    WithFinished = this.finishedCheckBox.Checked,
                    StrictFilter = UseStrictFilter
                };

            this.PagedTasks = await this.Presenter.GetPagedTasks(request);

            this.UseStrictFilter = false;

            if (this.PagedTasks == null) { return; }

            // Math.Max keeps the pager at least at page 1 of 1 when the response reports zero
            // pages or page zero.
            this.pager.Set(Math.Max(this.PagedTasks.PageNumber, 1), Math.Max(this.PagedTasks.PageCount, 1));

            this.monitoringGridView.Reload(this.PagedTasks.QueryResult);

            this.LoadFromIndexDictionary();
        }

        /// <summary>
        /// Only one column groups at a time: clicking the grouping column ungroups it and puts it
        /// back where it was, while clicking another one takes grouping over, sorts it descending
        /// and moves it to position 0. First throws if the column name is missing from ColumnInfos.
        /// </summary>
        private void CtrlHeaderMouseClick(System.Windows.Forms.DataGridViewColumn column)
        {
            var clickedColumn = MonitoringGridColumns.ColumnInfos.First(c => c.Name == column.Name);

            if (clickedColumn.IsGrouping)
            {
                clickedColumn.IsGrouping = false;
                clickedColumn.SortGlyphDirection = System.Windows.Forms.SortOrder.None;
                column.DisplayIndex = this.GroupingColumnPreviousDisplayIndex;
                return;
            }

            if (MonitoringGridColumns.GroupingColumnOrNull != null)
            { 
                MonitoringGridColumns.GroupingColumnOrNull.IsGrouping = false; 
            }

            clickedColumn.IsGrouping = true;
            clickedColumn.SortGlyphDirection = System.Windows.Forms.SortOrder.Descending;

            this.GroupingColumnPreviousDisplayIndex = column.DisplayIndex;
            column.DisplayIndex = 0;
        }

        private static void NoneCtrlHeaderMouseClick(System.Windows.Forms.DataGridViewColumn column)
        {
            // The direction cycles by the glyph in the grid header: None or Ascending becomes
            // Descending, and Descending becomes Ascending.
            var sortDirection =
                column.HeaderCell.SortGlyphDirection == System.Windows.Forms.SortOrder.None || column.HeaderCell.SortGlyphDirection == System.Windows.Forms.SortOrder.Ascending ?
                    System.Windows.Forms.SortOrder.Descending :
                    System.Windows.Forms.SortOrder.Ascending;

            var clickedColumn = MonitoringGridColumns.ColumnInfos.First(c => c.Name == column.Name);

            // A plain click on a non-grouping column clears the sort on every other non-grouping
            // column, so it becomes the only sort next to the grouping column; clicking the
            // grouping column leaves the other sorts as they are.
            if (!clickedColumn.IsGrouping)
            {
                MonitoringGridColumns.NoneGroupingColumns.ForEach(c => c.SortGlyphDirection = System.Windows.Forms.SortOrder.None);
            }

            clickedColumn.SortGlyphDirection = sortDirection;
        }

        private void SaveToIndexDictionary()
        {
            this.ColumnDisplayIndexMapping.Clear();

            foreach (System.Windows.Forms.DataGridViewColumn column in this.monitoringGridView.Columns)
            {
                this.ColumnDisplayIndexMapping[column.Name] = column.DisplayIndex;
            }
        }

        private void LoadFromIndexDictionary()
        {
            if (this.ColumnDisplayIndexMapping.Count == 0) { return; }

            // Applying the indexes from lowest to highest rebuilds the saved order despite the
            // shifting each assignment causes; for example {A:1, B:0} sets B to 0 and then A to 1.
            foreach (var pair in this.ColumnDisplayIndexMapping.OrderBy(pair => pair.Value))
            {
                var column = this.monitoringGridView.Columns[pair.Key];

                // Columns from the snapshot that the reloaded grid no longer has are skipped.
                if (column == null) { continue; }

                column.DisplayIndex = pair.Value;
            }
        }
    }
};
