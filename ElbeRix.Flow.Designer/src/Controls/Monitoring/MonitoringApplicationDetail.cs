/*
 * Shows the instances of monitored applications in a paged, sortable, filterable grid, with a
 * banner for the chosen application and a split-button menu for switching between applications.
 * RefreshMonitoredApps (also run when the size throttler releases) calls GetApplicationInfo, which
 * loads the application list, fills the menu, picks CurrentApplication, draws the banner and calls
 * ReloadDetails. ReloadDetails runs GetApplicationDetail, which queries one page from the
 * presenter and rebuilds the grid through SetDataGrid, AddRows and RowColor. SharedApplications
 * must be filled by GetApplicationInfo before any reload; until then a reload fails into
 * ReloadDetails' catch and shows the NoMonitored overlay. Each application's column display order
 * is kept in UserSettings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using ElbeRix.Controls;
using ElbeRix.Flow.Communication.DC;
using ElbeRix.Flow.Communication.DC.Monitoring;
using ElbeRix.Flow.Designer.CodeEditor;
using ElbeRix.Flow.Designer.Forms;
using ElbeRix.Flow.Designer.Helpers;
using ElbeRix.Flow.Designer.IconPicker;
using ElbeRix.Flow.Designer.Presenter;
using ElbeRix.Flow.Designer.Presenter.Helpers;
using ElbeRix.Flow.Designer.Util;
using Elberix.Flow.Studio.Common;
using ElbeRix.Flow.Engine.Extensions;
using ElbeRix.Framework.Util;
using SD = System.Drawing;

namespace ElbeRix.Flow.Designer.Controls.Monitoring
{
    public partial class MonitoringApplicationDetail : UserControl
    {
        private MonitoringApplicationOverview AppTab { get; set; }
        /// <summary>
        /// False until the first SetDataGrid finishes. It keeps column reordering from being saved
        /// before then, and it makes GetApplicationInfo start from the first application.
        /// </summary>
        private bool isInitialized;
        private static readonly Image EmptyImage = new Bitmap(1, 1);
        private TextChangeThrottler filteringThrottler;
        private SizeChangeThrottler sizeChangeThrottler;
        /// <summary>
        /// Position of CurrentApplication in SharedApplications. It can go stale when the list
        /// changes, so GetApplicationDetail falls back to index 0 when it is out of range.
        /// </summary>
        private int currentIndexInList;
        private ProgressService ProgressService;
        private MonitorApplicationPresenter AppPresenter { get; set; }
        private MonitoringApplicationNoMonitored NoMonitored { get; set; }
        /// <summary>
        /// Raised with the text of the Process ID cell when a user clicks a data cell in column 0.
        /// </summary>
        public event Action<string> ShowTasksByProcessIdClicked;

        private List<SharedMonitoringApplication> SharedApplications { get; set; }
        private SharedMonitoringApplication CurrentApplication { get; set; }
        /// <summary>
        /// Filter text of the last successful load. When the current text differs, the next query
        /// starts again at page 1.
        /// </summary>
        private string lastFilter = "";
        /// <summary>
        /// Bold font from the previous grid build. It is disposed only once the next build has
        /// given column 0 a replacement.
        /// </summary>
        private Font previousBoldFont;

        public MonitoringApplicationDetail(SharedMonitoringApplication SharedApplication, MonitorApplicationPresenter appPresenter)
        {
            // The designer controls must exist before anything below touches them.
            this.InitializeComponent();

            this.AppPresenter = appPresenter;

            this.bottomLine.LineColor = Color.LightGray;
            this.flowHelpProvider1.SetHelpKeyword(this, "flow-studio/monitoring");

            // The overlay is added before Initialize, because every later load path shows or hides
            // it.
            InfoPanelNoMonitored();

            // Starts as an empty menu; GetApplicationInfo clears it and fills it with one item per
            // application.
            splitButton.SplitMenuStrip = new ContextMenuStrip();
            // Stays hidden until GetApplicationInfo has run.
            splitButton.Hide();

            Initialize();
        }

        private void InfoPanelNoMonitored()
        {
            // Docked to fill the control and brought to the front, so when it is shown it covers
            // the grid and banner. It starts hidden.
            this.NoMonitored = new MonitoringApplicationNoMonitored();
            this.NoMonitored.Dock = DockStyle.Fill;
            Controls.Add(NoMonitored);
            NoMonitored.BringToFront();
            NoMonitored.Hide();
        }

        private void Initialize()
        {
            this.filterTextBox.Cue = "Search...";
            this.ProgressService = new ProgressService(this, 6);

            refreshButton.Click += async (s, e) => await ReloadDetails();
            applicationDetailDataGrid.ColumnHeaderMouseClick += async (s, e) => await DataGrid_ColumheaderClicked(e);
            // The pager starts at page 1 of 1 until the first query reports the real page count.
            pagingControl.Set(1, 1);
            pagingControl.PageNumberChanged += PagingControl_PageNumberChanged;

            // Typing in the filter box hides the grid at once (StartThrottle) and reloads only
            // when the throttler releases.
            filteringThrottler = new TextChangeThrottler(filterTextBox, 1000);
            filteringThrottler.StartThrottle += FilteringThrottler_StartThrottle;
            filteringThrottler.ReleaseThrottle += FilteringThrottler_ReleaseThrottle;

            // A resize reloads the whole application list when the throttler releases, so
            // VisibleRowCount and the page size are worked out again for the new height.
            sizeChangeThrottler = new SizeChangeThrottler(this, 1000);
            sizeChangeThrottler.StartThrottle += SizeChangeThrottler_StartThrottle;
            sizeChangeThrottler.ReleaseThrottle += SizeChangeThrottler_ReleaseThrottle;

            this.loadingGif.Hide();

            // Sets the grid's non-public DoubleBuffered property to reduce flicker while rows are
            // rebuilt.
            MakeDoubleBuffered(this.applicationDetailDataGrid, true);
        }

        private void SizeChangeThrottler_StartThrottle()
        {
            this.applicationDetailDataGrid.Hide();
            this.loadingGif.Show();
        }

        private async void PagingControl_PageNumberChanged(object sender, EventArgs e)
        {
            await ReloadDetails();
        }

        private void SizeChangeThrottler_ReleaseThrottle()
        {
            this.RefreshMonitoredApps();
        }

        private async void ChangeWorkflow(object s)
        {
            // The menu item's Tag holds its position in SharedApplications, set in
            // GetApplicationInfo. The page number is not reset here.
            int index = int.Parse((s as ToolStripMenuItem).Tag.ToString());
            this.CurrentApplication = SharedApplications[index];
            this.currentIndexInList = index;

            SetBanner();
            await ReloadDetails();
        }

        private async void FilteringThrottler_ReleaseThrottle()
        {
            await ReloadDetails();
        }

        private void FilteringThrottler_StartThrottle()
        {
            this.applicationDetailDataGrid.Hide();
            this.loadingGif.Show();
        }

        public async void RefreshMonitoredApps()
        {
            await GetApplicationInfo();
        }

        /// <summary>
        /// Rows that fit below the header, used as the page size. For example, a height of 392, a
        /// header of 25 and rows of 22 give floor(367 / 22) = 16. The result is never below 1, even
        /// when the grid is shorter than one row.
        /// </summary>
        private int VisibleRowCount => Math.Max(1, (int)Math.Floor((applicationDetailDataGrid.Height - applicationDetailDataGrid.ColumnHeadersHeight) / (double)applicationDetailDataGrid.RowTemplate.Height));
        private SortOrder SelectedSortOrder => applicationDetailDataGrid.SortOrder;
        /// <summary>
        /// The Tag of the sorted column, which is one of the query's sort keys. It is null when no
        /// column is sorted.
        /// </summary>
        private string SelectedSortColumn => (applicationDetailDataGrid.SortedColumn?.Tag) as string;
        private string CurrentFilter => this.filterTextBox.Text;

        private async Task DataGrid_ColumheaderClicked(DataGridViewCellMouseEventArgs e)
        {
            try
            {
                await ReloadDetails();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Monitoring task list column header click exception", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Any exception from loading is swallowed here and turns into the NoMonitored overlay.
        /// Callers such as the async void handlers therefore never see it.
        /// </summary>
        private async Task ReloadDetails()
        {
            try
            {
                this.NoMonitored.Hide();

                await GetApplicationDetail();
            }
            catch
            {
                NoMonitored.Show();
            }
        }

        private async Task GetApplicationDetail()
        {
            // The list may have shrunk since the index was stored, so the first application is
            // used instead.
            if (currentIndexInList >= SharedApplications.Count)
            {
                CurrentApplication = SharedApplications[0];
            }
            else
            {
                CurrentApplication = SharedApplications[currentIndexInList];
            }

            applicationDetailDataGrid.Hide();
            this.loadingGif.Show();

            int pageNum = pagingControl.PageNumber;
            int pageSize = VisibleRowCount;

            // A changed filter would make the old page number meaningless, so the query goes back
            // to page 1.
            if (lastFilter != CurrentFilter)
            {
                pageNum = 1;
            }

            // The sort key must be one of the current application's variable names or one of the
            // built-in tags. A column tag left over from another application falls back to start
            // time.
            string sortBy = this.SelectedSortColumn ?? "__startTime";
            var allPropNames = CurrentApplication.PublicPropertyDescriptions.Select(p => p.VariableName).ToList().And("__id").And("__endTime").And("__startTime");
            if (!allPropNames.Contains(sortBy))
            {
                sortBy = "__startTime";
            }

            // Ascending is requested when the grid is ascending or unsorted, so the first load
            // sorts by start time ascending.
            var publicPropertyPage = await AppPresenter.GetApplicationInstances(CurrentApplication.ApplicationIdentifier, "", CurrentFilter, sortBy, this.SelectedSortOrder == SortOrder.Ascending || this.SelectedSortOrder == SortOrder.None, pageNum, pageSize);
            // With no page returned, the grid stays hidden and the overlay is shown.
            if (publicPropertyPage == null)
            {
                this.loadingGif.Hide();
                NoMonitored.Show();
                return;
            }

            // The server's numbers are clamped so the pager always shows at least 1 of 1. For
            // example, an empty result with PageCount 0 gives 1 of 1.
            int totalPages = Math.Max(1, publicPropertyPage.PageCount);
            int currentPage = Math.Max(1, publicPropertyPage.PageNumber);
            pagingControl.Set(currentPage, totalPages);

            SetDataGrid(publicPropertyPage.QueryResult, pageNum, pageSize);
            RowColor();

            // Updated only after a load succeeds, so a failed load still resets to page 1 on the
            // next try.
            lastFilter = this.filterTextBox.Text;

            this.loadingGif.Hide();
            this.applicationDetailDataGrid.Show();
        }

        private void SetDataGrid(IEnumerable<SharedMonitoringApplicationInstance> taskList, int pageNum, int pageSize)
        {
            // Remember last selection
            string previousSortedColumn = SelectedSortColumn ?? "__startTime";
            // An unsorted grid is restored as ascending, matching the direction
            // GetApplicationDetail requested.
            var previousSortDirection = SelectedSortOrder;
            if (previousSortDirection == SortOrder.None)
            {
                previousSortDirection = SortOrder.Ascending;
            }

            // Columns and rows are rebuilt from scratch on every load, because the set of
            // variables changes with the application.
            applicationDetailDataGrid.Rows.Clear();
            applicationDetailDataGrid.Refresh();

            // The font is created per build and disposed when the next build replaces it.
            var boldFont = new Font("Segoe UI", 8, FontStyle.Bold | FontStyle.Underline);

            // Set columns
            int varCount = this.CurrentApplication.PublicPropertyDescriptions.Length;
            // One Process ID column, one column per public variable, then Start Time and End Time.
            // For example, 2 variables give 5 columns.
            applicationDetailDataGrid.ColumnCount = 3 + varCount;

            // Clears the sort arrows left over from the previous build; Sort below sets the one
            // that is current.
            this.applicationDetailDataGrid.Columns.Cast<DataGridViewColumn>().ForEach(c => c.HeaderCell.SortGlyphDirection = SortOrder.None);

            // Offset from lastVarColumnIndex to the Start Time column. With no variables,
            // lastVarColumnIndex is 0 and increment is 1, so Start is column 1 and End is column
            // 2. With 2 variables, lastVarColumnIndex is 1 and increment is 2, so Start is column
            // 3 and End is column 4.
            int increment = 1;

            applicationDetailDataGrid.Columns[0].Name = "Process ID";
            applicationDetailDataGrid.Columns[0].Tag = "__id";
            applicationDetailDataGrid.Columns[0].DefaultCellStyle.Font = boldFont;

            var publicVariableNames = CurrentApplication.PublicPropertyDescriptions
                .Where(p => p.ValueType == SharedValueType.String)
                .Select(p => p.GetDisplayName(UserSettings.Instance.PrimaryLanguageCode));
            // The search hint lists Process ID and the display names of string-typed variables
            // only.
            this.filterTextBox.Cue = $"Search by {string.Join(", ", new string[] { "Process ID" }.Concat(publicVariableNames))}";

            int lastVarColumnIndex = 0;
            // Add public variables columns
            if (CurrentApplication.PublicPropertyDescriptions.Length > 0)
            {
                increment = 2;
                // For each monitored variable
                for (int i = 0; i < CurrentApplication.PublicPropertyDescriptions.Length; i++)
                {
                    // Column i + 1 holds variable i. AddRows fills cells by the same position.
                    applicationDetailDataGrid.Columns[i + 1].Name = CurrentApplication.PublicPropertyDescriptions[i].GetDisplayName(UserSettings.Instance.PrimaryLanguageCode);
                    applicationDetailDataGrid.Columns[i + 1].Tag = CurrentApplication.PublicPropertyDescriptions[i].VariableName;
                    lastVarColumnIndex = i;
                }
            }

            applicationDetailDataGrid.Columns[lastVarColumnIndex + increment].Name = "Start Time";
            applicationDetailDataGrid.Columns[lastVarColumnIndex + increment].Tag = "__startTime";
            applicationDetailDataGrid.Columns[lastVarColumnIndex + increment + 1].Name = "End Time";
            applicationDetailDataGrid.Columns[lastVarColumnIndex + increment + 1].Tag = "__endTime";


            // Runs after names and tags are set and before sorting, so the saved order applies to
            // the new columns.
            LoadDisplayIndex();

            for (int iCol = 0; iCol < applicationDetailDataGrid.Columns.Count; iCol++)
            {
                applicationDetailDataGrid.Columns[iCol].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                // Selected cells keep white and black colors; RowColor later sets its own
                // row-level selection color on even rows.
                applicationDetailDataGrid.Columns[iCol].DefaultCellStyle.SelectionBackColor = Color.White;
                applicationDetailDataGrid.Columns[iCol].DefaultCellStyle.SelectionForeColor = Color.Black;
            }

            // Apply last sort
            var columns = applicationDetailDataGrid.Columns.Cast<DataGridViewColumn>();
            // Looks the previous sort column up by its tag. The Start Time column always exists,
            // so the fallback always finds a column.
            var previousColumn = columns.FirstOrDefault(c => (string)c.Tag == previousSortedColumn) ?? columns.First(c => (string)c.Tag == "__startTime");
            // Rows are cleared at this point, so this mainly restores SortedColumn and SortOrder
            // for the next query. The rows added afterwards keep the order the presenter returned.
            applicationDetailDataGrid.Sort(previousColumn, previousSortDirection == SortOrder.Descending ? System.ComponentModel.ListSortDirection.Descending : System.ComponentModel.ListSortDirection.Ascending);


            if (taskList.Any())
            {
                AddRows(applicationDetailDataGrid.ColumnCount, taskList, pageNum, pageSize);
                // Column 1 is the first variable, or Start Time when there are no variables.
                applicationDetailDataGrid.Rows[0].Cells[1].Selected = true; // Fix selected
            }

            if (!isInitialized)
            {
                this.isInitialized = true;
            }

            // The old font is disposed only after column 0 has been given the new one.
            previousBoldFont?.Dispose();
            previousBoldFont = boldFont;
        }

        private async Task GetApplicationInfo()
        {
            var application = await AppPresenter.GetApplications(UserSettings.Instance.PrimaryLanguageCode);

            // With no list, the overlay is shown and the split button stays hidden.
            if (application == null)
            {
                this.NoMonitored.Visible = true;
                return;
            }

            var apps = application.ToList();
            if (apps.ToList().Count > 0)
            {
                this.NoMonitored.Hide();

                SharedApplications = apps.ToList();
                splitButton.SplitMenuStrip.Items.Clear();

                for (int i = 0; i < SharedApplications.Count; i++)
                {
                    // Tag = i below links each menu item to its index in SharedApplications, which
                    // ChangeWorkflow reads back.
                    var icon = IconComposition.IconPreviewRenderer.Render(SharedApplications[i].IconName, 32);
                    var item = new ToolStripMenuItem()
                    {
                        Image = icon,
                        Text = SharedApplications[i].ApplicationTitle,
                        Tag = i
                    };
                    item.Click += (s, e) => ChangeWorkflow(s);
                    splitButton.SplitMenuStrip.Items.Add(item);
                }

                // After the first build, the current application is kept if it is still in the
                // list; otherwise the first application is chosen.
                bool containsCurrent = false;
                if (this.isInitialized)
                {
                    containsCurrent = SharedApplications.Any(cur => cur.ApplicationIdentifier == CurrentApplication.ApplicationIdentifier);
                }

                if (!isInitialized || !containsCurrent)
                {
                    CurrentApplication = SharedApplications[0];
                }
                // Found again by identifier because the refreshed list may be in a new order.
                currentIndexInList = SharedApplications.FindIndex(cur => cur.ApplicationIdentifier == CurrentApplication.ApplicationIdentifier);

                SetBanner();

                await ReloadDetails();
            }
            else
            {
                // An empty list shows the overlay, but the split button is still shown below.
                NoMonitored.Visible = true;
            }

            splitButton.Show();
        }


        private void LoadDisplayIndex()
        {
            // The setting stores comma-separated display indexes in column order for each
            // application identifier.
            var index = UserSettings.Instance.MonitoringAppColumnIndexes[CurrentApplication.ApplicationIdentifier.ToString()];

            if (index != null)
            {
                // For example, "0,2,1" gives column 1 display index 2. A non-numeric entry makes
                // Parse throw, and ReloadDetails turns that into the overlay.
                var indexes = index.Split(',').Select(s => Int32.Parse(s));

                for (int col = 0; col < applicationDetailDataGrid.ColumnCount; col++)
                {
                    // Entries past the column count, or naming a display index beyond the last
                    // column, are skipped. This happens when the application has fewer variables
                    // than when its order was saved.
                    if ((applicationDetailDataGrid.ColumnCount > col) && (indexes.ToArray().Length > col) && (indexes.ToArray()[col] < applicationDetailDataGrid.ColumnCount))
                    {
                        applicationDetailDataGrid.Columns[col].DisplayIndex = indexes.ToArray()[col];
                    }
                }
            }
        }

        private void SaveDisplayIndex()
        {
            List<int> indexList = new List<int>();

            for (int col = 0; col < applicationDetailDataGrid.Columns.Count; col++)
            {
                var colDisplayIndex = applicationDetailDataGrid.Columns[col].DisplayIndex;

                indexList.Add(colDisplayIndex);
            }

            //add to settings
            var dictionary = UserSettings.Instance.MonitoringAppColumnIndexes;

            // An existing entry is removed first so that Add replaces it instead of adding a
            // duplicate key.
            if ((UserSettings.Instance.MonitoringAppColumnIndexes)[CurrentApplication.ApplicationIdentifier.ToString()] != null)
            {
                dictionary.Remove(CurrentApplication.ApplicationIdentifier.ToString());
            }
            // Written in the format that LoadDisplayIndex parses: one display index per column, in
            // column order.
            dictionary.Add(CurrentApplication.ApplicationIdentifier.ToString(), String.Join(",", indexList));

            // Assigned back to the settings property after being changed in place.
            UserSettings.Instance.MonitoringAppColumnIndexes = dictionary;
        }

        private void AddRows(int columnsCount, IEnumerable<SharedMonitoringApplicationInstance> taskList, int pageNum, int pageSize)
        {
            var taskListData = taskList.ToList();
            for (int index = 0; index < taskListData.Count; index++)
            {
                string[] temp = new string[columnsCount];
                var pubKeys = taskListData[index].PublicProperties.Keys.ToArray();

                temp[0] = taskListData[index].InstanceIdenfier;

                for (int key = 0; key < pubKeys.Length; key++)
                {
                    for (int publicPropDesc = 0; publicPropDesc < CurrentApplication.PublicPropertyDescriptions.Length; publicPropDesc++)
                    {
                        // Each property is placed by matching its name to a description, at that
                        // description's position + 1. Properties with no description are dropped,
                        // and a variable with no value leaves its cell null.
                        if (pubKeys[key] == CurrentApplication.PublicPropertyDescriptions[publicPropDesc].VariableName)
                        {
                            temp[publicPropDesc + 1] = taskListData[index].PublicProperties[pubKeys[key]];
                            break;
                        }
                    }
                }

                // The last two columns are always Start Time and End Time, as SetDataGrid lays
                // them out.
                temp[columnsCount - 2] = taskListData[index].StartTime.ToString();
                temp[columnsCount - 1] = taskListData[index].EndTimeOrNull.ToString();

                applicationDetailDataGrid.Rows.Add(temp);
            }
        }

        private void SetBanner()
        {
            // BackgroundColor is read as an HTML color string and used to tint the icon, which is
            // drawn at the picture box's width.
            var color = System.Drawing.ColorTranslator.FromHtml(CurrentApplication.BackgroundColor);
            
            var icon = IconComposition.IconPreviewRenderer.Render(CurrentApplication.IconName, color.ToSome(), workflowIcon.Width);
            this.workflowIcon.Image = icon;

            this.title.Text = this.CurrentApplication.ApplicationTitle;
            // The split button follows the end of the title, so a long title pushes it right.
            splitButton.Left = title.Right;        
            splitButton.BackColor = Color.White;

            // The distance from the refresh button to the right edge plus 10 is kept free after
            // the split button. For example, a width of 1001 and refreshButton.Left 662 give an
            // offset of 349; with splitButton.Right 494, the minimum width becomes 843.
            int offset = this.Width - refreshButton.Left + 10;
            this.MinimumSize = new System.Drawing.Size(splitButton.Right + offset, this.MinimumSize.Height);
        }

        public void MakeDoubleBuffered(DataGridView dgv, bool setting)
        {
            Type dgvType = dgv.GetType();
            // DoubleBuffered is a protected member of Control, so reflection with NonPublic is
            // needed to reach it from outside the grid.
            PropertyInfo pi = dgvType.GetProperty("DoubleBuffered",
                  BindingFlags.Instance | BindingFlags.NonPublic);
            pi.SetValue(dgv, setting, null);
        }

        private void dataGridView1_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // ColumnIndex is the column's position in the collection, not its display position, so
            // 0 is always Process ID. RowIndex -1 is the header.
            if (e.ColumnIndex == 0 && e.RowIndex >= 0)
            {
                var rowValueObject = (sender as DataGridView).Rows[e.RowIndex].Cells[0].Value as object;
                ShowTasksByProcessIdClicked?.Invoke(rowValueObject.ToString());
            }
        }

        private void dataGridView1_CellMouseEnter(object sender, DataGridViewCellEventArgs e)
        {
            int columnIndex = e.ColumnIndex;
            int rowIndex = e.RowIndex;

            // Process ID cells look like links while hovered; CellMouseLeave restores black text
            // and the default cursor.
            if (columnIndex == 0 && rowIndex >= 0)
            {
                applicationDetailDataGrid.Rows[rowIndex].Cells[0].Style.ForeColor = Color.Blue;
                applicationDetailDataGrid.Cursor = OverrideCursor.GetWindowsHandCursor();
            }
        }

        private void dataGridView1_CellMouseLeave(object sender, DataGridViewCellEventArgs e)
        {
            int columnIndex = e.ColumnIndex;
            int rowIndex = e.RowIndex;

            if (columnIndex == 0 && rowIndex >= 0)
            {
                applicationDetailDataGrid.Rows[rowIndex].Cells[0].Style.ForeColor = Color.Black;
                applicationDetailDataGrid.Cursor = Cursors.Default;
            }
        }

        private async void openWorkflowButton_Click(object sender, EventArgs e)
        {
            // Opens the latest version of the current application in the main window. It does
            // nothing if preparation returns null or no main form exists.
            var version = AppPresenter.GetLatestVersion(this.CurrentApplication.ApplicationIdentifier);
            var openArgs = await ProgressService.ExecuteWithProgress(AppPresenter.subtask().PrepareOpenVersionAsync(version));
            if (openArgs != null)
            {
                MainForm.InstanceOrNull?.ShowWorkflow(openArgs);
            }
        }

        private void applicationDetailDataGrid_ColumnDisplayIndexChanged(object sender, DataGridViewColumnEventArgs e)
        {
            // Skipped before the first build, so display indexes set while building the grid are
            // not written back.
            if (isInitialized)
            {
                this.SaveDisplayIndex();
            }
        }

        public void RowColor()
        {
            // Even rows (0, 2, 4, …) get light gray for both the normal and the selected
            // background; odd rows keep the default. The grid is rebuilt on every load, so this
            // runs after each SetDataGrid.
            for (int i = 0; i < applicationDetailDataGrid.RowCount; i++)
            {
                if (i % 2 == 0)
                {
                    applicationDetailDataGrid.Rows[i].DefaultCellStyle.BackColor = Color.FromArgb(245, 245, 245);
                    applicationDetailDataGrid.Rows[i].DefaultCellStyle.SelectionBackColor = Color.FromArgb(245, 245, 245);
                }
            }
        }
    }
}
