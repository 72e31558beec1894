/*
 * Hosts the administration views in one WinForms control and switches between them by admin task.
 * AdminTask is the entry point: it resets the toolbar, then a task-specific Show method fetches
 * data from the presenter through progressService. Grid tasks store the unfiltered rows in
 * currentSource and a matching predicate in filterFunc, and a Set…Grid method binds the filtered
 * rows through ShowDataGrid; ShowHidePanels then reveals a single panel. Search typing is
 * debounced and marshalled to Filter, which rebuilds the grid for currentTask, and row clicks,
 * adds and edits raise HandleDetails for a details view. ProvideSession must run before any task,
 * because it creates presenter and jsonService.
 */
using DevAge.ComponentModel;
using DevAge.Drawing;
using ElbeRix.Controls;
using ElbeRix.Controls.Designable;
using ElbeRix.Flow.Client.Admin;
using ElbeRix.Flow.Communication.DC;
using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Flow.Communication.DC.Administration.Branding;
using ElbeRix.Flow.Designer.Controls.Branding;
using ElbeRix.Flow.Designer.Controls.Editors;
using ElbeRix.Flow.Designer.JsonHelpers;
using ElbeRix.Flow.Designer.Model;
using ElbeRix.Flow.Designer.Presenter;
using ElbeRix.Flow.Designer.Presenter.Helpers;
using ElbeRix.Flow.Designer.Properties;
using ElbeRix.Flow.Designer.Services;
using ElbeRix.Flow.Designer.Util.PublishSubscribeData;
using ElbeRix.Framework;
using ElbeRix.Framework.Util;
using ElbeRix.Framework.Util.Collections;
using Elberix.Flow.Studio.Common;
using PublishSubscribe.Extension;
using SourceGrid;
using SourceGrid.Cells.Controllers;
using SourceGrid.Cells.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using ContentAlignment = System.Drawing.ContentAlignment;

namespace ElbeRix.Flow.Designer.Controls.Admin
{
    /// <summary>
    /// The panels are docked Fill on top of one another, and ShowHidePanels keeps at most one
    /// visible. The control registers itself as an ISessionDependentObject so that it receives the
    /// session via ProvideSession and is reset via SessionEnded.
    /// </summary>
    public class AdminContent : UserControl, ISessionDependentObject
    {
        /// <summary>
        /// Set by ProvideSession; it supplies the access level for every permission check and the
        /// login that DataGridDeleteRow refuses to delete.
        /// </summary>
        private AdminSession adminSession;
        /// <summary>
        /// Created in ProvideSession, so it is null until a session is provided; every data load,
        /// save and delete goes through it.
        /// </summary>
        private ElbeRix.Flow.Designer.Presenter.BasicAdminPresenter presenter;
        private ElbeRix.Flow.Designer.JsonHelpers.JsonExportImportService jsonService;
        /// <summary>
        /// Wraps each presenter task so that the awaited result is returned while progress is shown
        /// on this control; it is built with this control and the value 6.
        /// </summary>
        private readonly ProgressService progressService;
        /// <summary>
        /// The task whose rows are held in currentSource; Filter, export, import, add and Reload
        /// all dispatch on it.
        /// </summary>
        private AdminMenu.AdminTask currentTask;
        /// <summary>
        /// Row predicate taking a row and the search text; each grid Show method replaces it with
        /// one that casts to its own row type, so it must match currentSource.
        /// </summary>
        private Func<object, string, bool> filterFunc;
        /// <summary>
        /// Keeps the filter, sorting and selection per task, using GetRowObjectKey to recognise
        /// rows again after a rebind.
        /// </summary>
        private readonly GridViewStateController gridViewStateController;

        /// <summary>
        /// The three export/import buttons are built in code by InitExportImportButtons, and only
        /// the Roles, Systems and Properties tasks make them visible.
        /// </summary>
        private DesignableButton buttonImport;
        private DesignableButton buttonExportAll;
        private DesignableButton buttonExportSelection;
        /// <summary>
        /// Unfiltered rows of the current grid task, stored as objects; each Set…Grid method casts
        /// them back to the task's type before filtering.
        /// </summary>
        private List<object> currentSource;
        /// <summary>
        /// Cached by ShowAdSync so that the Add Group button can bind a new mapping without
        /// fetching again.
        /// </summary>
        private IEnumerable<SharedActiveDirectoryGroups> ad_adGroups;
        private IEnumerable<SharedRole> ad_roles;
        private BrandingControl brandingControl;

        private System.ComponentModel.IContainer components;
        private Panel dataGridPanel;
        private Panel reportDataGridPanel;
        private SourceGrid.DataGrid dataGrid;
        private SourceGrid.DataGrid reportGrid;
        private TextBox textBoxSearch;
        private Label labelSearch;
        private Label labelDataGridContent;
        private DesignableButton buttonAddRow;
        private DesignableButton buttonDeleteRow;
        private Label labelJumpTo;
        private FlowLayoutPanel flowLayoutPanelJumpTo;
        private Panel eventPanel;
        private FlowLayoutPanel flowLayoutPanelEventConfigurations;
        private Label label1;
        private Panel adPanel;
        private Panel brandingPanel;
        private Label label2;
        private DesignableButton btnAdSync;
        private DesignableButton btnAddAdGroup;
        private FlowLayoutPanel pnlAdGroupSync;
        private ComboBox AdSourceDropDown;
        private Button refreshButton;
        private CheckBox finishedCheckBox;
        private Panel openIdPanel;
        private PictureBox pictureBox1;
        private RichTextBox richTextBox1;
        private Label openIdEnabledLabel;
        private CheckBox allowUserPasswordLogin;
        private DesignableButton toggleOpenIdButton;
        private LicenseAdminContent licenseAdminContent;

        /// <summary>
        /// Both flags start true and are set to false when the presenter returns null;
        /// ShowHidePanels reads them to decide whether the OpenID or grid panel is shown.
        /// </summary>
        private bool hasOpenIdData = true;
        private bool hasPropertiesData = true;

        /// <summary>
        /// Raised with the object to show or edit in a details view; DataGridDeleteRow raises it
        /// with null after deleting.
        /// </summary>
        public event Action<object> HandleDetails;

        /// <summary>
        /// Re-raised from every EventMappingControl so that a listener outside this control can
        /// open the linked workflow.
        /// </summary>
        public event EventHandler<OpenObjectEventArgs> OpenWorkflow;

        /// <summary>
        /// Lets the debounced search callback pass Filter to Control.Invoke as a typed delegate.
        /// </summary>
        private delegate void FilterDelegate(string s);

        /// <summary>
        /// Wires every button, the debounced search and the A–Z jump bar after the designer has
        /// created the controls; all panels start hidden until AdminTask picks one.
        /// </summary>
        public AdminContent()
        {
            // Registering first lets the session handler reach this instance through
            // ISessionDependentObject.
            SessionHandler.Current.RegisterSessionDependentObject(this);

            InitializeComponent();

            // Must follow InitializeComponent, because the buttons are added to dataGridPanel,
            // which the designer code creates.
            InitExportImportButtons();
            InitDataGrid();
            InitReportGrid();
            reportDataGridPanel.Hide();
            dataGridPanel.Hide();
            eventPanel.Hide();
            adPanel.Hide();
            licenseAdminContent.Hide();
            brandingPanel.Hide();
            openIdPanel.Hide();
            // Needs the grid instance, so it can only be built after InitializeComponent.
            gridViewStateController = new GridViewStateController(dataGrid);
            progressService = new ProgressService(this, 6);

            buttonAddRow.Click += (object s, EventArgs e) => DataGridAddRow();
            // With nothing selected the click is ignored, so no confirmation dialog appears.
            buttonDeleteRow.Click += async (object s, EventArgs e) =>
            {
                if (dataGrid.SelectedDataRows.Any())
                {
                    await DataGridDeleteRow();
                }
            };
            // Syncs the source picked in the drop-down; a null result and a false result are both
            // reported as a failure.
            btnAdSync.Click += async (object a, EventArgs b) =>
            {
                bool? result = await progressService.ExecuteWithProgress(presenter.SyncAd(GetSelectedSyncsource()));
                if (result == null || !result.Value)
                {
                    MessageBox.Show(this, "Active Directory failed to sync, please ensure that the configuration is correct", "Active Directory Sync", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    MessageBox.Show(this, "Active Directory successfully synced!", "Active Directory Sync", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            };

            // Filter touches grid controls, so the call is marshalled through Invoke onto this
            // control's thread rather than running wherever the debounced callback fires.
            Action<string> c = delegate (string text)
            {
                base.Invoke((Delegate)new FilterDelegate(Filter), new object[1]
                {
                    text
                });
            };

            // Debounce with 250 collapses bursts of keystrokes, so the grid is not rebound on
            // every character.
            Action<string> filterWrapper = c.Debounce(250);

            // Setting textBoxSearch.Text from code (AdminTask, ClearSearchBox) also goes through
            // this handler, so restoring a saved filter triggers a filtered rebind.
            textBoxSearch.TextChanged += (s, e) => filterWrapper((s as TextBox).Text);

            // Builds 26 letter buttons, A to Z, all drawn light gray at first; UpdateJumpTo later
            // assigns each button's Tag column and its active look.
            for (char c1 = 'A'; c1 <= 'Z'; ++c1)
            {
                DesignableButton btn = new DesignableButton();
                btn.Width = 17;
                btn.Text = c1.ToString();
                btn.Margin = new Padding(0);
                btn.Design = new ControlDesign()
                {
                    ForeColor = Color.LightGray
                };

                // btn is declared inside the loop body, so each lambda captures its own button and
                // its own letter.
                btn.Click += (object a, EventArgs b) => JumpTo(btn);
                flowLayoutPanelJumpTo.Controls.Add(btn);
            }

            brandingControl.OnThemeEdit += (SharedTheme theme) => this.HandleDetails?.Invoke(theme);

            // Index 0 is the "Active Directory" item, which GetSelectedSyncsource maps to
            // SharedSyncSource.Ad.
            AdSourceDropDown.SelectedIndex = 0;

            // Another component can publish PubSubCleanAdminContentSearch to empty the search box,
            // which in turn refilters through TextChanged.
            this.Subscribe((Action<PubSubCleanAdminContentSearch>)this.ClearSearchBox);

            // Fetches the configuration fresh and flips IsActive. The status label and button are
            // updated before the save completes, and afterwards ShowExternalAuthentication reloads
            // the configuration and raises HandleDetails with it.
            toggleOpenIdButton.Click += async (object s, EventArgs e) =>
            {
                var data = await progressService.ExecuteWithProgress(presenter.GetOpenIdConfigurationAsync());
                data.IsActive = !data.IsActive;
                SetOpenIdStatus(data);
                await progressService.ExecuteWithProgress(presenter.SaveOpenIdConfiguartionAsync(data));
                await ShowExternalAuthentication();
            };

            // Copies the checkbox state into a freshly fetched configuration, saves it, and then
            // reloads the view the same way the toggle does.
            allowUserPasswordLogin.CheckedChanged += async (object s, EventArgs e) =>
            {
                var data = await progressService.ExecuteWithProgress(presenter.GetOpenIdConfigurationAsync());
                data.AllowUserPasswordLogin = allowUserPasswordLogin.Checked;
                await progressService.ExecuteWithProgress(presenter.SaveOpenIdConfiguartionAsync(data));
                await ShowExternalAuthentication();
            };

            // License detail requests are forwarded unchanged to the same HandleDetails listeners.
            licenseAdminContent.RequestDetails += (object sender, object o) => this.HandleDetails?.Invoke(o);
        }

        /// <summary>
        /// The buttons are right-anchored in a row to the left of Add (x=822): Import at 741
        /// (741+75=816), Export All at 660 (660+75=735), and the wider Export Selection at 554
        /// (554+100=654). Each gap is 6 px.
        /// </summary>
        private void InitExportImportButtons()
        {
            this.buttonImport = new DesignableButton()
            {
                Anchor = AnchorStyles.Top | AnchorStyles.Right,
                FlatStyle = FlatStyle.Flat,
                Font = new Font("Segoe UI", 8.75f),
                Location = new Point(741, 51),
                Name = "buttonImport",
                Size = new Size(75, 23),
                Text = "Import",
                UseVisualStyleBackColor = true,
                Visible = false
            };
            this.dataGridPanel.Controls.Add(buttonImport);

            this.buttonImport.Click += ButtonImport_Click;

            this.buttonExportAll = new DesignableButton()
            {
                Anchor = AnchorStyles.Top | AnchorStyles.Right,
                FlatStyle = FlatStyle.Flat,
                Font = new Font("Segoe UI", 8.75f),
                Location = new Point(660, 51),
                Name = "buttonExport",
                Size = new Size(75, 23),
                Text = "Export All",
                UseVisualStyleBackColor = true,
                Visible = false
            };
            this.dataGridPanel.Controls.Add(buttonExportAll);

            this.buttonExportAll.Click += ButtonExportAll_Click;

            this.buttonExportSelection = new DesignableButton()
            {
                Anchor = AnchorStyles.Top | AnchorStyles.Right,
                FlatStyle = FlatStyle.Flat,
                Font = new Font("Segoe UI", 8.75f),
                Location = new Point(554, 51),
                Name = "buttonExport",
                Size = new Size(100, 23),
                Text = "Export Selection",
                UseVisualStyleBackColor = true,
                Visible = false
            };
            this.dataGridPanel.Controls.Add(buttonExportSelection);

            this.buttonExportSelection.Click += ButtonExportSelection_Click;
        }

        /// <summary>
        /// Exporting a selection needs at least one selected row; a null or empty selection only
        /// shows a notice and no file dialog.
        /// </summary>
        private void ButtonExportSelection_Click(object sender, EventArgs e)
        {
            if (dataGrid.SelectedDataRows == null || !dataGrid.SelectedDataRows.Any())
            {
                MessageBox.Show("No rows are selected!", "Export failed", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            OpenSaveCsvFileDialog(false);
        }

        private void ButtonExportAll_Click(object sender, EventArgs e)
        {
            OpenSaveCsvFileDialog(true);
        }

        /// <summary>
        /// exportAll picks between the full currentSource and the grid selection. The suggested
        /// file name is the task's enum name, for example "Roles", and cancelling the dialog writes
        /// nothing.
        /// </summary>
        private void OpenSaveCsvFileDialog(bool exportAll)
        {
            using (SaveFileDialog saveFileDialog = new SaveFileDialog
            {
                Title = "Save as json file.",
                Filter = "Json files (*.json)|*.json",
                FileName = currentTask.ToString()
            })
            {
                if (saveFileDialog.ShowDialog() != DialogResult.OK) return;

                var path = saveFileDialog.FileName;

                ExportToJson(path, exportAll);
            }
        }

        /// <summary>
        /// Chooses the serializer from currentTask; tasks outside the switch return before any file
        /// is written or any message is shown.
        /// </summary>
        private void ExportToJson(string filePath, bool exportAll)
        {
            try
            {
                string data = "";

                switch (currentTask)
                {
                    case AdminMenu.AdminTask.Systems:
                        data = SerializeConnectors(exportAll);
                        break;

                    case AdminMenu.AdminTask.Roles:
                        data = SerializeRoles(exportAll);
                        break;

                    case AdminMenu.AdminTask.Properties:
                        data = SerializeProperties(exportAll);
                        break;

                    case AdminMenu.AdminTask.Users:
                        break;

                    default:
                        return;
                }
                // WriteAllText creates or overwrites the file. Serialization and IO exceptions
                // both land in the catch below and are shown as a message.
                System.IO.File.WriteAllText(filePath, data);
                MessageBox.Show(filePath, "Export done!", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Failed to create file.", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// With exportAll the whole currentSource is written, including rows hidden by the search
        /// filter; otherwise only the selected grid rows are written, each converted through
        /// CustomPropertyJson.FromShared.
        /// </summary>
        private string SerializeProperties(bool exportAll)
        {
            if (exportAll)
            {
                var jsonProperties = this.currentSource.Cast<SharedCustomProperty>().Select(CustomPropertyJson.FromShared);
                return jsonService.SerializeObject(jsonProperties);
            }
            else
            {
                var jsonProperties = dataGrid.SelectedDataRows.Cast<SharedCustomProperty>().Select(CustomPropertyJson.FromShared);
                return jsonService.SerializeObject(jsonProperties);
            }
        }

        /// <summary>
        /// Same split as for properties, using SharedRoleTree rows and RoleTreeJson.FromShared.
        /// </summary>
        private string SerializeRoles(bool exportAll)
        {
            if (exportAll)
            {
                var roles = currentSource.Cast<SharedRoleTree>().Select(RoleTreeJson.FromShared);
                return jsonService.SerializeObject(roles);
            }
            else
            {
                var roles = dataGrid.SelectedDataRows.Cast<SharedRoleTree>().Select(RoleTreeJson.FromShared);
                return jsonService.SerializeObject(roles);
            }
        }

        /// <summary>
        /// Rows with IsConnectorService set are dropped in both paths. For example, a selection of
        /// three rows with one connector service exports two. The remaining rows then pass through
        /// GetConnectorConfigForExport before serialization.
        /// </summary>
        private string SerializeConnectors(bool exportAll)
        {
            if (exportAll)
            {
                var configurations = currentSource.Cast<SharedConnectorConfiguration>().Where(c => !c.IsConnectorService).Select(ConnectorConfigurationJson.FromShared);
                var configs = jsonService.GetConnectorConfigForExport(configurations);
                return jsonService.SerializeObject(configs);
            }
            else
            {
                var configurations = dataGrid.SelectedDataRows.Cast<SharedConnectorConfiguration>().Where(c => !c.IsConnectorService).Select(ConnectorConfigurationJson.FromShared);
                var configs = jsonService.GetConnectorConfigForExport(configurations);
                return jsonService.SerializeObject(configs);
            }
        }

        /// <summary>
        /// Reads the chosen JSON file and deserializes it for currentTask, then saves the objects
        /// and reloads the grid. A null or empty result does nothing, and failures anywhere in the
        /// try, including the awaited save and reload, end in an error box.
        /// </summary>
        private async void ButtonImport_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog ofd = new OpenFileDialog() { Filter = "Json files (*.json)|*.json" })
            {
                if (ofd.ShowDialog() != DialogResult.OK) return;

                var path = ofd.FileName;

                try
                {
                    var jsonText = System.IO.File.ReadAllText(path);
                    IEnumerable<object> objects = jsonService.DeserializeString(jsonText, currentTask);
                    if (objects != null && objects.Any())
                    {
                        await jsonService.Save(objects, currentTask);
                        await Reload();
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Failed to create file.", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private void ClearSearchBox(PubSubCleanAdminContentSearch pubSubCleanAdminContentSearch)
        {
            this.textBoxSearch.Text = "";
        }

        /// <summary>
        /// Records the text in the state controller so that it is restored when the user returns to
        /// this task, then rebuilds only the grid of currentTask. Non-grid tasks such as Events or
        /// AdSync fall to default and keep only the stored text.
        /// </summary>
        private void Filter(string str)
        {
            this.gridViewStateController.SetCurrentFilter(str);
            switch (this.currentTask)
            {
                case AdminMenu.AdminTask.Users:
                    this.SetUsersDataGrid(str);
                    break;

                case AdminMenu.AdminTask.Roles:
                    this.SetRoleTreesGrid(str);
                    break;

                case AdminMenu.AdminTask.Systems:
                    this.SetSystemsGrid(str);
                    break;

                case AdminMenu.AdminTask.Properties:
                    this.SetPropertiesGrid(str);
                    break;

                case AdminMenu.AdminTask.Languages:
                    this.SetLanguagesGrid(str);
                    break;

                case AdminMenu.AdminTask.Devices:
                    this.SetDevicesGrid(str);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Uses the column stored in the button's Tag by UpdateJumpTo. Cell text is upper-cased
        /// before the prefix test, so "alpha" matches the "A" button, and each matching row is
        /// passed to ShowCell in turn.
        /// </summary>
        private void JumpTo(Button btn)
        {
            var column = btn.Tag as DataGridColumn;
            for (int i = 0; i < dataGrid.Rows.Count; i++)
            {
                var p = new Position(i, column.Index);
                var c = new CellContext(dataGrid, p);
                if (c.DisplayText.ToUpper().StartsWith(btn.Text))
                {
                    dataGrid.ShowCell(p, false);
                }
            }
        }

        /// <summary>
        /// Makes a letter button look active only if some visible data row in the column starts
        /// with that letter. Rows start at 1 to skip the single fixed header row. For example,
        /// visible values "beta" and "Alpha" light up A and B only.
        /// </summary>
        private void UpdateJumpTo(DataGridColumn column)
        {
            var active = new ControlDesign()
            {
                ForeColor = Color.Black,
                HoverBackColor = Color.WhiteSmoke
            };
            var disabled = new ControlDesign()
            {
                ForeColor = Color.LightGray,
            };
            foreach (DesignableButton btn in flowLayoutPanelJumpTo.Controls)
            {
                btn.Design = disabled;
                btn.Tag = column;

                for (int i = 1; i < dataGrid.Rows.Count; i++)
                {
                    var c = new CellContext(dataGrid, new Position(i, column.Index));
                    // Rows hidden by the grid are ignored, so letters that exist only in hidden
                    // rows stay gray.
                    if (dataGrid.Rows.IsRowVisible(i))
                    {
                        if (c.DisplayText.ToUpper().StartsWith(btn.Text))
                        {
                            btn.Design = active;
                            // One match is enough to mark the letter active, so the scan stops at
                            // the first one.
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Multi-selection is enabled because delete and export selection act on every selected
        /// row. The GridController routes row actions to ViewAction and so to HandleDetails.
        /// </summary>
        private void InitDataGrid()
        {
            this.dataGrid.Font = new Font("Segoe UI", 8.25f, FontStyle.Regular);
            this.dataGrid.SelectionMode = GridSelectionMode.Row;
            this.dataGrid.Selection.EnableMultiSelection = true;
            this.dataGrid.Controller.AddController((IController)new GridController(this.dataGrid, new Action<object>(ViewAction)));
            this.dataGrid.Selection.BackColor = Color.Transparent;

            // After the user sorts by a column, the jump bar retargets to that key column and
            // recomputes which letters are active.
            dataGrid.SortedRangeRows += (object s, SortRangeRowsEventArgs a) => UpdateJumpTo(this.dataGrid.Columns[a.KeyColumn]);
        }

        /// <summary>
        /// Reports allow a single selected row only; their row actions go through the same
        /// ViewAction path.
        /// </summary>
        private void InitReportGrid()
        {
            this.reportGrid.Font = new Font("Segoe UI", 8.25f, FontStyle.Regular);
            this.reportGrid.SelectionMode = GridSelectionMode.Row;
            this.reportGrid.Selection.EnableMultiSelection = false;
            this.reportGrid.Controller.AddController((IController)new GridController(this.reportGrid, new Action<object>(ViewAction)));
            this.reportGrid.Selection.BackColor = Color.Transparent;
        }

        /// <summary>
        /// Resets the common toolbar state first; each Show method then turns on what its task
        /// needs, such as the export buttons or the hidden Add and Delete for devices. Switching
        /// the state controller first means the search box receives that task's saved filter.
        /// </summary>
        public async Task AdminTask(AdminMenu.AdminTask task)
        {
            this.gridViewStateController.SetCurrentTask(task, GetRowObjectKey);
            this.textBoxSearch.Text = this.gridViewStateController.GetCurrentFilter();
            this.Enabled = true;
            this.buttonAddRow.Visible = true;
            this.buttonDeleteRow.Visible = true;
            this.buttonExportAll.Visible = false;
            this.buttonImport.Visible = false;
            this.buttonExportSelection.Visible = false;
            this.labelJumpTo.Visible = true;
            this.flowLayoutPanelJumpTo.Visible = true;
            this.refreshButton.Visible = false;
            this.finishedCheckBox.Visible = false;
            switch (task)
            {
                case AdminMenu.AdminTask.Users:
                    await this.ShowUsers();
                    break;

                case AdminMenu.AdminTask.Roles:
                    await this.ShowRoleTrees();
                    break;

                case AdminMenu.AdminTask.Systems:
                    await this.ShowSystems();
                    break;

                case AdminMenu.AdminTask.Properties:
                    await this.ShowProperties();
                    break;

                case AdminMenu.AdminTask.Languages:
                    await this.ShowLanguages();
                    break;

                case AdminMenu.AdminTask.Events:
                    await this.ShowEvents();
                    break;

                case AdminMenu.AdminTask.AdSync:
                    await this.ShowAdSync();
                    break;

                case AdminMenu.AdminTask.ExternalProviders:
                    await this.ShowExternalProviders();
                    break;

                case AdminMenu.AdminTask.Licenses:
                    await this.ShowLicenses();
                    break;

                case AdminMenu.AdminTask.Devices:
                    await this.ShowDevices();
                    break;

                case AdminMenu.AdminTask.Branding:
                    await this.ShowBranding();
                    break;

                case AdminMenu.AdminTask.ExternalAuthentication:
                    await this.ShowExternalAuthentication();
                    break;

                case AdminMenu.AdminTask.Reports:
                    await ShowReports();
                    break;

                default:
                    break;
            }
            // currentTask is set only once loading has finished, so a debounced Filter call that
            // fires during loading still pairs the previous task with its own source.
            this.currentTask = task;
            ShowHidePanels(task);
        }

        /// <summary>
        /// Gives the state controller a key for each row so that it can find the same rows again
        /// after a rebind: users by Login and every other listed type by Name. Any other type
        /// throws ArgumentException.
        /// </summary>
        private string GetRowObjectKey(object obj)
        {
            switch (obj)
            {
                case SharedUserProfile x:
                    return x.Login;

                case SharedConnectorConfiguration x:
                    return x.Name;

                case SharedCustomProperty x:
                    return x.Name;

                case SharedLanguage x:
                    return x.Name;

                case SharedRoleTree x:
                    return x.Name;

                case SharedExternalProvider x:
                    return x.Name;

                case SharedDevice x:
                    return x.Name;

                default:
                    throw new ArgumentException("Unknown object type.");
            }
        }

        /// <summary>
        /// Reruns the current task's load and then applies the search text directly, without going
        /// through the debounce.
        /// </summary>
        public async Task Reload()
        {
            await AdminTask(currentTask);
            Filter(textBoxSearch.Text);
        }

        /// <summary>
        /// A null configuration clears hasOpenIdData so that ShowHidePanels hides the OpenID panel.
        /// Otherwise the status controls are set and the configuration is raised through
        /// HandleDetails for editing.
        /// </summary>
        private async Task ShowExternalAuthentication()
        {
            this.toggleOpenIdButton.Design = CommonDesigns.ButtonDesign;

            var data = await progressService.ExecuteWithProgress(presenter.GetOpenIdConfigurationAsync());
            if (data == null)
            {
                this.hasOpenIdData = false;
                return;
            }
            SetOpenIdStatus(data);
            EditAction(data);
        }

        /// <summary>
        /// For example, IsActive true gives a green "Enabled" label and a button offering
        /// "Disable"; false gives a dark red "Disabled" label and "Enable".
        /// </summary>
        private void SetOpenIdStatus(SharedUltimateOpenIdConfiguration configuration)
        {
            this.openIdEnabledLabel.Text = configuration.IsActive ? "Enabled" : "Disabled";
            this.openIdEnabledLabel.ForeColor = configuration.IsActive ? Color.Green : Color.DarkRed;
            this.toggleOpenIdButton.Text = configuration.IsActive ? "Disable" : "Enable";
            this.allowUserPasswordLogin.Checked = configuration.AllowUserPasswordLogin;
        }

        /// <summary>
        /// Only a Superuser gets the six report definitions; any other access level binds an empty,
        /// read-only list. Headers come from FriendlyNameAttribute on DesignerDetailReport.
        /// </summary>
        private async Task ShowReports()
        {
            if (adminSession.FlowSession.AccessLevel != SharedAccessLevel.Superuser)
            {
                var userProfiles = await progressService.ExecuteWithProgress(presenter.GetUserProfilesAsync());
            }

            var list = adminSession.FlowSession.AccessLevel != SharedAccessLevel.Superuser
                ? new List<DesignerDetailReport>()
                : new List<DesignerDetailReport>
                {
                    new DesignerConnectorReport("Connectors"),
                    new DesignerConnectorPerUserReport("Connectors per user"),
                    new DesignerUserReport("Users"),
                    new DesignerRolePerUserReport("Roles per user"),
                    new DesignerWorkflowReport("Workflows"),
                    new DesignerWorkflowVersionReport("Workflows versions"),
                };
            var bind = new BoundList<DesignerDetailReport>(list)
            {
                AllowDelete = false,
                AllowEdit = false,
                AllowNew = false
            };

            ShowReportGrid(bind, (DataGridColumn col) =>
            {
                // The column's PropertyName is looked up on DesignerDetailReport, and the first
                // FriendlyNameAttribute found, inherited ones included, supplies the header;
                // without one the raw property name is used.
                var friendlyNameAttr = typeof(DesignerDetailReport).GetProperty(col.PropertyName).GetCustomAttributes(true).FirstOrDefault(a => a is FriendlyNameAttribute) as FriendlyNameAttribute;
                if (friendlyNameAttr != null)
                    return friendlyNameAttr.Name;

                return col.PropertyName;
            });
        }

        /// <summary>
        /// The access check disables Add and Delete for non-superusers. CheckIfDisplayDeleteButton
        /// then disables Delete for an empty list, or repeats the access check otherwise.
        /// </summary>
        private async Task ShowUsers()
        {
            this.CheckAndExecuteAccessLevel(SharedAccessLevel.Superuser, DisableGridButtons, EnableGridButtons);
            labelDataGridContent.Text = "Users";
            var data = await progressService.ExecuteWithProgress(presenter.GetUserProfilesAsync());

            var userProfilesToDisplay = data.ToList();
            CheckIfDisplayDeleteButton(userProfilesToDisplay);
            CheckIfDisplayExportButtons(userProfilesToDisplay);

            this.currentSource = userProfilesToDisplay.Cast<object>().ToList();
            // Matches the search text case-insensitively as a substring of Login, FullName, Group,
            // Email or the AccessLevel name; null string fields are skipped by the
            // null-conditional. An empty search text matches every row, because
            // AccessLevel.ToString() always contains "" at index 0.
            this.filterFunc = (o, f) => (o as SharedUserProfile)?.Login?.IndexOf(f, StringComparison.OrdinalIgnoreCase) >= 0
                || (o as SharedUserProfile)?.FullName?.IndexOf(f, StringComparison.OrdinalIgnoreCase) >= 0
                || (o as SharedUserProfile)?.Group?.IndexOf(f, StringComparison.OrdinalIgnoreCase) >= 0
                || (o as SharedUserProfile)?.AccessLevel.ToString().IndexOf(f, StringComparison.OrdinalIgnoreCase) >= 0
                || (o as SharedUserProfile)?.Email?.IndexOf(f, StringComparison.OrdinalIgnoreCase) >= 0;

            this.SetUsersDataGrid();
        }

        /// <summary>
        /// Filters currentSource with filterFunc and binds a read-only list, hiding the
        /// PasswordHash, VersionIdentifier and AdSynced columns.
        /// </summary>
        private void SetUsersDataGrid(string filter = "")
        {
            var rows = this.currentSource.Cast<SharedUserProfile>();
            rows = rows.Where(x => this.filterFunc(x, filter));
            var sharedUserProfiles = rows.ToList();
            BoundList<SharedUserProfile> bind = new BoundList<SharedUserProfile>(sharedUserProfiles)
            {
                AllowDelete = false,
                AllowEdit = false,
                AllowNew = false
            };

            var passwordProp = bind.GetItemProperty("PasswordHash", StringComparison.InvariantCultureIgnoreCase);
            var stampProp = bind.GetItemProperty("VersionIdentifier", StringComparison.InvariantCultureIgnoreCase);
            var adSyncProp = bind.GetItemProperty("AdSynced", StringComparison.InvariantCultureIgnoreCase);

            ShowDataGrid(bind, (col) =>
            {
                // Counts come from the filtered list. For example, 10 matching users with 7 active
                // give the headers "User ID (10)" and "Active (7)". Columns mapped to null keep
                // their property name.
                return col.PropertyName switch
                {
                    "Login" => $"User ID ({sharedUserProfiles.Count})",
                    "FullName" => $"Name",
                    "Active" => $"Active ({sharedUserProfiles.Count(p => p.Active)})",
                    "AccessLevel" => "Access Level",
                    "SyncSource" => "Sync Source",
                    "CreationDate" => "Creation Date",
                    "LastLogin" => "Last Login",
                    "NumberOfLogins" => "Number of Logins",
                    "AdAuthenticate" => "Ad Authenticate",
                    _ => null,
                };
            }, passwordProp, stampProp, adSyncProp);
        }

        /// <summary>
        /// Roles is one of the three tasks with Import, Export All and Export Selection visible.
        /// </summary>
        private async Task ShowRoleTrees()
        {
            this.CheckAndExecuteAccessLevel(SharedAccessLevel.Superuser, DisableGridButtons, EnableGridButtons);
            labelDataGridContent.Text = "Roles";
            this.buttonExportAll.Visible = true;
            this.buttonExportSelection.Visible = true;
            this.buttonImport.Visible = true;
            var data = await progressService.ExecuteWithProgress(presenter.GetRoleTreesAsync());

            var roleTreesToDisplay = data.ToList();
            CheckIfDisplayDeleteButton(roleTreesToDisplay);
            CheckIfDisplayExportButtons(roleTreesToDisplay);

            this.currentSource = roleTreesToDisplay.Cast<object>().ToList();
            // Matches on DisplayName only; a null DisplayName gives a null comparison, which is
            // false.
            this.filterFunc = (o, f) =>
            {
                var roleTree = o as SharedRoleTree;
                return roleTree.DisplayName?.IndexOf(f, StringComparison.OrdinalIgnoreCase) >= 0;
            };
            this.SetRoleTreesGrid();
        }

        private void SetRoleTreesGrid(string filter = "")
        {
            // Role trees without a DisplayName are always kept, whatever the search text.
            BoundList<SharedRoleTree> bind = new BoundList<SharedRoleTree>(this.currentSource.Cast<SharedRoleTree>().Where(x => this.filterFunc(x, filter) || x.DisplayName == null).ToList())
            {
                AllowDelete = false,
                AllowEdit = false,
                AllowNew = false
            };

            // Name and Roles are hidden, so the grid shows DisplayName as "Group Name" and
            // InheritChildren.
            var nameProp = bind.GetItemProperty("Name", StringComparison.InvariantCultureIgnoreCase);
            var rolesProp = bind.GetItemProperty("Roles", StringComparison.InvariantCultureIgnoreCase);

            ShowDataGrid(bind, (col) =>
            {
                return col.PropertyName switch
                {
                    "DisplayName" => "Group Name",
                    "InheritChildren" => "Inherit Children",
                    _ => null,
                };
            }, nameProp, rolesProp);
        }

        /// <summary>
        /// Creates an empty object of the current task's type and raises it through HandleDetails
        /// for editing; nothing is saved here. New users start active, and role trees and external
        /// providers get empty collections. Other tasks throw NotSupportedException.
        /// </summary>
        private void DataGridAddRow()
        {
            switch (currentTask)
            {
                case AdminMenu.AdminTask.Systems:
                    AddAction(new SharedConnectorConfiguration());
                    break;

                case AdminMenu.AdminTask.Users:
                    AddAction(new SharedUserProfile("") { Active = true });
                    break;

                case AdminMenu.AdminTask.Properties:
                    AddAction(new SharedCustomProperty());
                    break;

                case AdminMenu.AdminTask.Languages:
                    AddAction(new SharedLanguage());
                    break;

                case AdminMenu.AdminTask.Roles:
                    AddAction(new SharedRoleTree { Roles = new List<SharedRole>() });
                    break;

                case AdminMenu.AdminTask.ExternalProviders:
                    AddAction(new SharedExternalProvider(new List<SharedScope>()));
                    break;

                default:
                    throw new NotSupportedException("No add action found.");
            }
        }

        /// <summary>
        /// Deletes the selected rows one after another with the delete call for each type, then
        /// clears the details view and reloads. If an unsupported row type is reached, it throws
        /// after the earlier rows have already been deleted.
        /// </summary>
        private async Task DataGridDeleteRow()
        {
            if (MessageBox.Show("Are you sure you want to remove selected rows?", "Confirm delete", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                foreach (object obj in dataGrid.SelectedDataRows)
                {
                    if (obj is SharedConnectorConfiguration connectorConfiguration)
                    {
                        bool? success = await progressService.ExecuteWithProgress(presenter.DeleteConnectorConfigurationAsync(connectorConfiguration));
                        // The warning appears only on an explicit false for a connector service; a
                        // null result or a plain connector shows nothing.
                        if (success != null && !success.Value && connectorConfiguration.IsConnectorService)
                        {
                            MessageBox.Show("Connector configuration could not be deleted. No connection to connector service '" + connectorConfiguration.ConnectorServiceName + "' could be established\n\r" +
                                "\n\r" +
                                "If connector service is obsolete or removed manually, use \"Unregister\" in connector service configuration details.",
                                "Failed to delete",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Warning);
                        }
                    }
                    else if (obj is SharedUserProfile && (obj as SharedUserProfile).Login.Equals(adminSession.FlowSession.Login, StringComparison.InvariantCultureIgnoreCase))
                    {
                        MessageBox.Show("This user cannot be deleted", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else if (obj is SharedUserProfile)
                    {
                        await progressService.ExecuteWithProgress(presenter.DeleteUserProfileAsync(obj as SharedUserProfile));
                        // Removing a user can change the license state, so the licenses are
                        // checked again and any violations are shown.
                        await LicenseViolationsCheckerService.Instance.CheckLicenseAndShowViolations();
                    }
                    else if (obj is SharedCustomProperty)
                    {
                        await progressService.ExecuteWithProgress(presenter.DeleteCustomPropertyAsync(obj as SharedCustomProperty));
                        // After a property is deleted, the connector provider reloads its custom
                        // properties on a worker thread.
                        await Task.Run(() => adminSession.WorkflowAdminSession.ConnectorProvider.ReloadCustomProperties(true));
                    }
                    else if (obj is SharedLanguage)
                    {
                        await progressService.ExecuteWithProgress(presenter.RemoveLanguageAsync((obj as SharedLanguage).Code));
                    }
                    else if (obj is SharedRoleTree)
                    {
                        await progressService.ExecuteWithProgress(presenter.DeleteRoleTreeAsync(obj as SharedRoleTree));
                    }
                    else if (obj is SharedExternalProvider)
                    {
                        await progressService.ExecuteWithProgress(presenter.DeleteExternalProviderAsync(obj as SharedExternalProvider));
                    }
                    else
                    {
                        throw new NotSupportedException("No delete action found.");
                    }
                }
                this.HandleDetails?.Invoke(null);
                await Reload();
            }
        }

        /// <summary>
        /// Connectors support export and import; filterFunc matches Name or Species.
        /// </summary>
        private async Task ShowSystems()
        {
            this.CheckAndExecuteAccessLevel(SharedAccessLevel.Superuser, DisableGridButtons, EnableGridButtons);
            this.buttonExportAll.Visible = true;
            this.buttonExportSelection.Visible = true;
            this.buttonImport.Visible = true;
            labelDataGridContent.Text = "Connectors";
            var data = await progressService.ExecuteWithProgress(presenter.GetConnectorConfigurationsAsync());

            var connectorConfigurationsToDisplay = data.ToList();
            CheckIfDisplayDeleteButton(connectorConfigurationsToDisplay);
            CheckIfDisplayExportButtons(connectorConfigurationsToDisplay);

            this.currentSource = connectorConfigurationsToDisplay.Cast<object>().ToList();
            this.filterFunc = (o, f) => (o as SharedConnectorConfiguration).Name.IndexOf(f, StringComparison.OrdinalIgnoreCase) >= 0 ||
                (o as SharedConnectorConfiguration).Species.IndexOf(f, StringComparison.OrdinalIgnoreCase) >= 0;

            this.SetSystemsGrid();
        }

        /// <summary>
        /// Seven internal or sensitive columns are hidden, including Configuration, Id and the
        /// client auth definition fields. Species is shown as "Type" and ConnectorServiceName as
        /// "Connector Service".
        /// </summary>
        private void SetSystemsGrid(string filter = "")
        {
            BoundList<SharedConnectorConfiguration> bind = new BoundList<SharedConnectorConfiguration>(this.currentSource.Cast<SharedConnectorConfiguration>().Where(x => this.filterFunc(x, filter)).ToList())
            {
                AllowDelete = false,
                AllowEdit = false,
                AllowNew = false
            };

            var passwordProp = bind.GetItemProperty("Configuration", StringComparison.InvariantCultureIgnoreCase);
            var requiresAuthenticationProp = bind.GetItemProperty("RequiresAuthentication", StringComparison.InvariantCultureIgnoreCase);
            var isConnectorServiceProp = bind.GetItemProperty("IsConnectorService", StringComparison.InvariantCultureIgnoreCase);
            var connectorServiceProp = bind.GetItemProperty("ConnectorService", StringComparison.InvariantCultureIgnoreCase);
            var idProp = bind.GetItemProperty("Id", StringComparison.InvariantCultureIgnoreCase);
            var clientAuthDefinitionProp = bind.GetItemProperty("ClientAuthDefinition", StringComparison.InvariantCultureIgnoreCase);
            var clientAuthDefinitionTypeProp = bind.GetItemProperty("ClientAuthDefinitionType", StringComparison.InvariantCultureIgnoreCase);

            var hideProperties = new List<PropertyDescriptor>()
            {
                passwordProp,
                requiresAuthenticationProp,
                isConnectorServiceProp,
                connectorServiceProp,
                idProp,
                clientAuthDefinitionProp,
                clientAuthDefinitionTypeProp
            };

            ShowDataGrid(bind, (col) =>
            {
                if (col.PropertyName.Equals("ConnectorServiceName"))
                {
                    return "Connector Service";
                }
                if (col.PropertyName.Equals("Species"))
                {
                    return "Type";
                }
                return null;
            }, hideProperties.ToArray());
        }

        /// <summary>
        /// A null result clears hasPropertiesData and returns before currentSource and filterFunc
        /// are replaced, so ShowHidePanels keeps the grid panel hidden.
        /// </summary>
        private async Task ShowProperties()
        {
            this.CheckAndExecuteAccessLevel(SharedAccessLevel.Superuser, DisableGridButtons, EnableGridButtons);
            labelDataGridContent.Text = "Properties";
            this.buttonImport.Visible = true;
            this.buttonExportAll.Visible = true;
            this.buttonExportSelection.Visible = true;
            var data = await progressService.ExecuteWithProgress(presenter.GetCustomPropertiesAsync());
            if (data == null)
            {
                this.hasPropertiesData = false;
                return;
            }

            var customPropertiesToDisplay = data.ToList();
            CheckIfDisplayDeleteButton(customPropertiesToDisplay);
            CheckIfDisplayExportButtons(customPropertiesToDisplay);

            this.currentSource = customPropertiesToDisplay.Cast<object>().ToList();
            // Matches Name, or the text of Type or Scope.
            this.filterFunc = (o, f) => (o as SharedCustomProperty).Name.IndexOf(f, StringComparison.OrdinalIgnoreCase) >= 0 ||
            (o as SharedCustomProperty).Type.ToString().IndexOf(f, StringComparison.OrdinalIgnoreCase) >= 0 ||
            (o as SharedCustomProperty).Scope.ToString().IndexOf(f, StringComparison.OrdinalIgnoreCase) >= 0;

            this.SetPropertiesGrid();
        }

        /// <summary>
        /// Value and Columns are hidden. No header mapping is passed, so the default headers stay.
        /// </summary>
        private void SetPropertiesGrid(string filter = "")
        {
            BoundList<SharedCustomProperty> bind = new BoundList<SharedCustomProperty>(this.currentSource.Cast<SharedCustomProperty>().Where(x => this.filterFunc(x, filter)).ToList())
            {
                AllowDelete = false,
                AllowEdit = false,
                AllowNew = false
            };

            var valueProp = bind.GetItemProperty("Value", StringComparison.InvariantCultureIgnoreCase);
            var columnsProp = bind.GetItemProperty("Columns", StringComparison.InvariantCultureIgnoreCase);
            ShowDataGrid(bind, null, valueProp, columnsProp);
        }

        /// <summary>
        /// Languages have no export buttons, and Delete uses a minimum of one language (see
        /// CheckIfDisplayDeleteButton).
        /// </summary>
        private async Task ShowLanguages()
        {
            this.CheckAndExecuteAccessLevel(SharedAccessLevel.Superuser, DisableGridButtons, EnableGridButtons);
            labelDataGridContent.Text = "Languages";
            var data = await progressService.ExecuteWithProgress(presenter.GetLanguagesAsync());

            var languagesToDisplay = data.ToList();
            CheckIfDisplayDeleteButton(languagesToDisplay);

            this.currentSource = languagesToDisplay.Cast<object>().ToList();
            this.filterFunc = (o, f) => (o as SharedLanguage).Code.IndexOf(f, StringComparison.OrdinalIgnoreCase) >= 0 ||
            (o as SharedLanguage).Name.IndexOf(f, StringComparison.OrdinalIgnoreCase) >= 0;
            this.SetLanguagesGrid();
        }

        /// <summary>
        /// The Code column is hidden, though Code still takes part in the search.
        /// </summary>
        private void SetLanguagesGrid(string filter = "")
        {
            BoundList<SharedLanguage> bind = new BoundList<SharedLanguage>(this.currentSource.Cast<SharedLanguage>().Where(x => this.filterFunc(x, filter)).ToList())
            {
                AllowDelete = false,
                AllowEdit = false,
                AllowNew = false
            };

            var codeProp = bind.GetItemProperty("Code", StringComparison.InvariantCultureIgnoreCase);
            ShowDataGrid(bind, null, codeProp);
        }

        /// <summary>
        /// Rebuilds the event list: one EventMappingControl per configuration, bound to the users
        /// of type User only. Click and change events raise HandleDetails with that configuration.
        /// </summary>
        private async Task ShowEvents()
        {
            this.CheckAndExecuteAccessLevel(SharedAccessLevel.Superuser, DisableEventsButtons, EnableEventsButtons);
            flowLayoutPanelEventConfigurations.Controls.Clear();
            var configs = await presenter.GetEventConfigurations();
            var users = (await presenter.GetUserProfilesAsync()).Where(u => u.Type == SharedUserType.User).ToArray();
            foreach (var config in configs)
            {
                EventMappingControl eventMapping = new EventMappingControl(presenter);

                eventMapping.Bind(config, users);
                eventMapping.OpenWorkflow += (object sender, OpenObjectEventArgs e) => OpenWorkflow?.Invoke(sender, e);
                eventMapping.Click += (object sender, EventArgs e) => HandleDetails?.Invoke(config);
                eventMapping.ControlChanged += (object sender, EventArgs e) => HandleDetails?.Invoke(config);
                eventMapping.EventClick += (object sender, EventArgs e) => HandleDetails?.Invoke(config);
                // A mouse click deselects every mapping control and then selects this one, so at
                // most one is highlighted.
                eventMapping.MouseClick += (object sender, MouseEventArgs e) =>
                {
                    foreach (var em in this.flowLayoutPanelEventConfigurations.Controls.OfType<EventMappingControl>())
                    {
                        em.DeselectEvent();
                    }
                    eventMapping.SelectEvent();
                };

                // A control is added only while the panel holds fewer controls than there are
                // configurations, so the panel never exceeds configs.Count entries.
                if (configs.Count > flowLayoutPanelEventConfigurations.Controls.Count)
                {
                    this.flowLayoutPanelEventConfigurations.Controls.Add(eventMapping);
                }
            }
        }

        /// <summary>
        /// Applies Enabled to the event panel and every nested control through
        /// RecursiveUpdateControlsTree.
        /// </summary>
        private void EnableEventsButtons() => RecursiveUpdateControlsTree(flowLayoutPanelEventConfigurations, c => c.Enabled = true);

        private void DisableEventsButtons() => RecursiveUpdateControlsTree(flowLayoutPanelEventConfigurations, c => c.Enabled = false);

        /// <summary>
        /// Index 0 maps to Ad; any other index, including -1 when nothing is selected, maps to
        /// Azure.
        /// </summary>
        private SharedSyncSource GetSelectedSyncsource()
        {
            switch (AdSourceDropDown.SelectedIndex)
            {
                case 0:
                    return SharedSyncSource.Ad;
                default:
                    return SharedSyncSource.Azure;
            }
        }

        /// <summary>
        /// Rebuilds the AD mapping list for the selected source. It loads the roles flattened from
        /// all role trees, shows the LDAP or Azure configuration in the details view, and adds one
        /// AdMappingControl per saved mapping, with the groups ordered by DistinguishedName.
        /// </summary>
        private async Task ShowAdSync()
        {
            this.CheckAndExecuteAccessLevel(SharedAccessLevel.Superuser, DisableSyncButtons, EnableSyncButtons);
            try
            {
                SharedSyncSource syncSource = GetSelectedSyncsource();

                var data = await progressService.ExecuteWithProgress(presenter.GetRoleTreesAsync());
                ad_roles = data.ToList().SelectMany(rs => rs.Roles);
                pnlAdGroupSync.Controls.Clear();
                // Detaching before attaching keeps exactly one subscription, even though
                // ShowAdSync runs again on every visit and every drop-down change.
                btnAddAdGroup.Click -= BtnAddAdGroup_Click;
                btnAddAdGroup.Click += BtnAddAdGroup_Click;

                if (AdSourceDropDown.SelectedIndex == 0)
                {
                    EditAction((await progressService.ExecuteWithProgress(presenter.GetAdLdapConfig())));
                }
                else
                {
                    EditAction((await progressService.ExecuteWithProgress(presenter.GetAdAzureConfig())));
                }

                ad_adGroups = await progressService.ExecuteWithProgress(presenter.GetActiveDirectoryGroupsAsync(syncSource));
                // A null mapping list is treated as empty.
                var mappings = (await presenter.GetAdSyncConfigs(syncSource)) ?? new List<SharedAdSyncConfig>();
                foreach (var mapping in mappings)
                {
                    AddAdControl(mapping, ad_adGroups.OrderBy(a => a.DistinguishedName), ad_roles);
                }

                // Same detach and attach pattern, so a source change reloads the view once and not
                // once per earlier visit.
                AdSourceDropDown.SelectedIndexChanged -= AdSourceDropDown_SelectedIndexChanged;
                AdSourceDropDown.SelectedIndexChanged += AdSourceDropDown_SelectedIndexChanged;
            }
            catch (COMException)
            {
                MessageBox.Show("You do not have a required Active Directory privileges. Please contact your system administrator. ", "Access denied", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "AD Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Enables the Add Group and Sync buttons and the source drop-down, restoring their white
        /// background.
        /// </summary>
        private void EnableSyncButtons()
        {
            this.btnAddAdGroup.Enabled = true;
            this.btnAddAdGroup.BackColor = Color.White;
            this.btnAdSync.Enabled = true;
            this.btnAdSync.BackColor = Color.White;
            this.AdSourceDropDown.Enabled = true;
            this.AdSourceDropDown.BackColor = Color.White;
        }

        /// <summary>
        /// Used for non-superusers: the AD controls are disabled and grayed out.
        /// </summary>
        private void DisableSyncButtons()
        {
            this.btnAddAdGroup.Enabled = false;
            this.btnAddAdGroup.BackColor = Color.LightGray;
            this.btnAdSync.Enabled = false;
            this.btnAdSync.BackColor = Color.LightGray;
            this.AdSourceDropDown.Enabled = false;
            this.AdSourceDropDown.BackColor = Color.LightGray;
        }

        /// <summary>
        /// Binds the external providers read-only, with Scopes hidden and headers taken from
        /// FriendlyNameAttribute. This task sets neither currentSource nor filterFunc.
        /// </summary>
        private async Task ShowExternalProviders()
        {
            this.CheckAndExecuteAccessLevel(SharedAccessLevel.Superuser, DisableGridButtons, EnableGridButtons);
            labelDataGridContent.Text = "External Providers";
            try
            {
                var data = await presenter.GetExternalProvidersAsync();

                BoundList<SharedExternalProvider> bind = new BoundList<SharedExternalProvider>(data.ToList())
                {
                    AllowDelete = false,
                    AllowEdit = false,
                    AllowNew = false
                };

                var scopesProp = bind.GetItemProperty("Scopes", StringComparison.InvariantCultureIgnoreCase);

                ShowDataGrid(bind, (col) =>
                {
                    var friendlyNameAttr = typeof(SharedExternalProvider).GetProperty(col.PropertyName).GetCustomAttributes(true).FirstOrDefault(a => a is FriendlyNameAttribute) as FriendlyNameAttribute;
                    if (friendlyNameAttr != null)
                        return friendlyNameAttr.Name;

                    return col.PropertyName;
                }, scopesProp);
            }
            catch (COMException)
            {
                MessageBox.Show("You do not have a required External Provider privileges. Please contact your system administrator. ", "Access denied", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "AD Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Branding keeps its own state; this only asks the branding control to reload.
        /// </summary>
        private async Task ShowBranding()
        {
            await this.brandingControl.Reload();
        }

        /// <summary>
        /// Adds an empty mapping using the groups and roles cached by the last ShowAdSync.
        /// </summary>
        private void BtnAddAdGroup_Click(object sender, EventArgs e)
        {
            AddAdControl(new SharedAdSyncConfig(), ad_adGroups, ad_roles);
        }

        /// <summary>
        /// Reloads the whole AD view so that the configuration, groups and mappings match the new
        /// source.
        /// </summary>
        private async void AdSourceDropDown_SelectedIndexChanged(object sender, EventArgs e)
        {
            await ShowAdSync();
        }

        /// <summary>
        /// Every edit rechecks duplicates and saves. A removal first takes the control out of the
        /// panel, then clears only the duplicates that no longer apply, and saves. Bind runs before
        /// the control is added.
        /// </summary>
        private void AddAdControl(SharedAdSyncConfig config, IEnumerable<SharedActiveDirectoryGroups> groups, IEnumerable<SharedRole> roles)
        {
            AdMappingControl ctrl = new AdMappingControl();

            ctrl.Changed += (object sender, EventArgs args) =>
            {
                AdValidateMultiplicity(true);
                SaveAdSyncConfig();
            };
            ctrl.Remove += (object sender, EventArgs args) =>
            {
                pnlAdGroupSync.Controls.Remove(ctrl);
                AdValidateMultiplicity(false);
                SaveAdSyncConfig();
            };

            ctrl.Bind(config, groups, roles);
            pnlAdGroupSync.Controls.Add(ctrl);
        }

        /// <summary>
        /// Duplicates are controls sharing the same (Group, RolePath) pair. The first pass clears
        /// the flag where that pair now occurs on only one flagged control. On change, a second
        /// pass flags every control in any group larger than one; for example, two controls mapping
        /// g1 to r1 are both flagged while a third mapping g2 to r1 is not.
        /// </summary>
        private void AdValidateMultiplicity(bool onChange)
        {
            var controls = pnlAdGroupSync.Controls.OfType<AdMappingControl>();

            var valid = from ctrl in controls
                        where ctrl.DuplicateError
                        group ctrl by new { ctrl.Config.Group, ctrl.Config.RolePath } into g
                        where g.Count() == 1
                        select g;

            foreach (var ctrl in valid)
            {
                ctrl.Each(x => x.DuplicateError = false);
            }

            if (!onChange)
                return;

            var invalids = from ctrl in controls
                           group ctrl by new { ctrl.Config.Group, ctrl.Config.RolePath } into g
                           where g.Count() > 1
                           select g;

            foreach (var invalid in invalids)
            {
                invalid.Each(x => x.DuplicateError = true);
            }
        }

        /// <summary>
        /// Sends only controls that are not flagged as duplicates and have both Group and RolePath
        /// set, each stamped with the currently selected sync source.
        /// </summary>
        private void SaveAdSyncConfig()
        {
            var controls = pnlAdGroupSync.Controls.OfType<AdMappingControl>();
            var syncSource = GetSelectedSyncsource();
            var configs = from c in controls
                          where !c.DuplicateError && c.Config.Group != null && c.Config.RolePath != null
                          select c.Config;
            configs.ForEach(x => x.SharedSyncSource = syncSource);
            presenter.SaveAdSyncConfigs(syncSource, configs);
        }

        /// <summary>
        /// Licenses are handled entirely by LicenseAdminContent, which is asked to refresh its
        /// information.
        /// </summary>
        private async Task ShowLicenses()
        {
            await this.licenseAdminContent.RefreshLicenseInfo();
        }

        /// <summary>
        /// Devices are read-only here, so Add and Delete are hidden and no access check runs.
        /// </summary>
        private async Task ShowDevices()
        {
            labelDataGridContent.Text = "Devices";
            this.buttonAddRow.Visible = false;
            this.buttonDeleteRow.Visible = false;
            var data = await progressService.ExecuteWithProgress(presenter.GetDevicesAsync());

            var devicesToDisplay = data.ToList();
            this.currentSource = devicesToDisplay.Cast<object>().ToList();
            // Matches Type, Name, DeviceId, LastUser, Status, or LastLogin formatted with the "G"
            // general date/time pattern of the current culture.
            this.filterFunc = (o, f) => (o as SharedDevice).Type.ToString().IndexOf(f, StringComparison.OrdinalIgnoreCase) >= 0
                || (o as SharedDevice).Name.IndexOf(f, StringComparison.OrdinalIgnoreCase) >= 0
                || (o as SharedDevice).DeviceId.IndexOf(f, StringComparison.OrdinalIgnoreCase) >= 0
                || (o as SharedDevice).LastLogin.ToString("G").IndexOf(f, StringComparison.OrdinalIgnoreCase) >= 0
                || (o as SharedDevice).LastUser.IndexOf(f, StringComparison.OrdinalIgnoreCase) >= 0
                || (o as SharedDevice).Status.ToString().IndexOf(f, StringComparison.OrdinalIgnoreCase) >= 0;

            this.SetDevicesGrid();
        }

        /// <summary>
        /// Headers come from FriendlyNameAttribute on SharedDevice, falling back to the property
        /// name.
        /// </summary>
        private void SetDevicesGrid(string filter = "")
        {
            BoundList<SharedDevice> bind = new BoundList<SharedDevice>(this.currentSource.Cast<SharedDevice>().Where(x => this.filterFunc(x, filter)).ToList())
            {
                AllowDelete = false,
                AllowEdit = false,
                AllowNew = false
            };

            ShowDataGrid(bind, (col) =>
            {
                var friendlyNameAttr = typeof(SharedDevice).GetProperty(col.PropertyName).GetCustomAttributes(true).FirstOrDefault(a => a is FriendlyNameAttribute) as FriendlyNameAttribute;
                if (friendlyNameAttr != null)
                    return friendlyNameAttr.Name;

                return col.PropertyName;
            });
        }

        /// <summary>
        /// Hides every panel and then shows the one for the task. Properties and
        /// ExternalAuthentication depend on the data flags. A task outside the listed cases throws
        /// NotSupportedException.
        /// </summary>
        private void ShowHidePanels(AdminMenu.AdminTask task)
        {
            reportDataGridPanel.Hide();
            eventPanel.Hide();
            dataGridPanel.Hide();
            adPanel.Hide();
            licenseAdminContent.Hide();
            brandingPanel.Hide();
            openIdPanel.Hide();
            switch (task)
            {
                case AdminMenu.AdminTask.AdSync:
                    this.adPanel.Show();
                    break;

                case AdminMenu.AdminTask.Events:
                    this.eventPanel.Show();
                    break;

                case AdminMenu.AdminTask.Licenses:
                    this.licenseAdminContent.Show();
                    break;

                case AdminMenu.AdminTask.Users:
                case AdminMenu.AdminTask.Roles:
                case AdminMenu.AdminTask.Systems:
                case AdminMenu.AdminTask.Languages:
                case AdminMenu.AdminTask.Devices:
                    this.dataGridPanel.Show();
                    break;

                case AdminMenu.AdminTask.Properties:
                    if (hasPropertiesData)
                        this.dataGridPanel.Show();
                    else this.dataGridPanel.Hide();
                    break;

                case AdminMenu.AdminTask.ExternalProviders:
                    this.dataGridPanel.Show();
                    break;

                case AdminMenu.AdminTask.Reports:
                    this.reportDataGridPanel.Show();
                    break;

                case AdminMenu.AdminTask.Branding:
                    this.brandingPanel.Show();
                    break;

                case AdminMenu.AdminTask.ExternalAuthentication:
                    if (hasOpenIdData)
                        this.openIdPanel.Show();
                    else this.openIdPanel.Hide();
                    break;

                default:
                    throw new NotSupportedException("Task not supported.");
            }
        }

        /// <summary>
        /// Rebinds the report grid and styles every column with a light gray border, alternating
        /// WhiteSmoke rows and a 15 pt header font. The header row height is 15*2 = 30.
        /// </summary>
        private void ShowReportGrid(IBoundList source, Func<DataGridColumn, string>? colName, params PropertyDescriptor[] hideProperties)
        {
            var fontSize = 15;
            this.reportGrid.Columns.Clear();
            this.reportGrid.DataSource = source;
            // Each hidden descriptor is turned into its column index before the column is hidden.
            hideProperties.Each(p => this.reportGrid.Columns.HideColumn(this.reportGrid.Columns.DataSourceColumnToIndex(p)));
            foreach (DataGridColumn column1 in this.reportGrid.Columns)
            {
                column1.DataCell.View.Border = new RectangleBorder(new BorderLine(Color.LightGray, 1f), BorderLine.NoBorder);
                column1.Conditions.Add(SourceGrid.Conditions.ConditionBuilder.AlternateView(column1.DataCell.View, Color.WhiteSmoke, Color.Black));
                column1.HeaderCell.View.Font = new Font(this.reportGrid.Font.FontFamily, fontSize, FontStyle.Regular);
                if (colName != null)
                {
                    IValueModel valueModel = column1.HeaderCell.Model.ValueModel;
                    CellContext ctx = new CellContext(this.reportGrid, new Position(1, column1.Index));
                    string value = colName(column1);
                    // A null from colName falls back to the property name, so a mapping only needs
                    // to list the columns it renames.
                    if (value == null)
                        value = column1.PropertyName;
                    valueModel.SetValue(ctx, value);
                }
            }
            this.reportGrid.Columns.StretchToFit();
            this.reportGrid.Rows.HeaderHeight = fontSize * 2;
        }

        /// <summary>
        /// Rebinds the main grid and styles its columns, with optional header names and hidden
        /// columns. It then sorts ascending by the first column whose descriptor is not hidden,
        /// retargets the jump bar to that column, and finally lets the state controller reapply the
        /// task's saved sort and selection over that default.
        /// </summary>
        private void ShowDataGrid(IBoundList source, Func<DataGridColumn, string>? colName, params PropertyDescriptor[] hideProperties)
        {
            this.dataGrid.Columns.Clear();
            // The data source is cleared before the new list is assigned.
            this.dataGrid.DataSource = null;
            this.dataGrid.DataSource = source;
            hideProperties.Each(p => this.dataGrid.Columns.HideColumn(this.dataGrid.Columns.DataSourceColumnToIndex(p)));
            foreach (DataGridColumn column1 in this.dataGrid.Columns)
            {
                column1.DataCell.View.Border = new RectangleBorder(new BorderLine(Color.LightGray, 1f), BorderLine.NoBorder);
                column1.Conditions.Add(SourceGrid.Conditions.ConditionBuilder.AlternateView(column1.DataCell.View, Color.WhiteSmoke, Color.Black));
                column1.HeaderCell.View.Font = new Font(this.dataGrid.Font, FontStyle.Bold);
                if (colName != null)
                {
                    IValueModel valueModel = column1.HeaderCell.Model.ValueModel;
                    CellContext ctx = new CellContext(this.dataGrid, new Position(1, column1.Index));
                    string value = colName(column1);
                    if (value == null)
                        value = column1.PropertyName;
                    valueModel.SetValue(ctx, value);
                }
            }
            this.dataGrid.Columns.StretchToFit();
            foreach (DataGridColumn column in this.dataGrid.Columns)
            {
                // Only the first visible column is used for the default sort; the break ends the
                // loop after it.
                if (!hideProperties.Contains(column.PropertyColumn))
                {
                    source.ApplySort(new ListSortDescriptionCollection(new[] {
                        new ListSortDescription(column.PropertyColumn, ListSortDirection.Ascending)
                    }));
                    UpdateJumpTo(column);
                    break;
                }
            }
            this.gridViewStateController.ApplySorting();
            this.gridViewStateController.ApplySelection();
        }

        /// <summary>
        /// Enables Add and Delete and restores their white background.
        /// </summary>
        private void EnableGridButtons()
        {
            this.buttonAddRow.Enabled = true;
            this.buttonAddRow.BackColor = Color.White;
            this.buttonDeleteRow.Enabled = true;
            this.buttonDeleteRow.BackColor = Color.White;
        }

        /// <summary>
        /// Disables Add and Delete and grays them out.
        /// </summary>
        private void DisableGridButtons()
        {
            this.buttonAddRow.Enabled = false;
            this.buttonAddRow.BackColor = Color.LightGray;
            this.buttonDeleteRow.Enabled = false;
            this.buttonDeleteRow.BackColor = Color.LightGray;
        }

        /// <summary>
        /// Disables Delete when there is nothing that may be removed: for most types the limit is 0
        /// rows, and for languages it is 1. For example, one language leaves Delete off, while two
        /// languages hand the decision to the superuser check. A null list counts as empty.
        /// </summary>
        private void CheckIfDisplayDeleteButton<T>(List<T> listOfElements)
        {
            listOfElements = listOfElements ?? new List<T>();
            int targetCount = 0;
            if (typeof(T) == typeof(SharedLanguage))
            {
                targetCount = 1;
            }
            if (listOfElements.Count <= targetCount)
            {
                this.buttonDeleteRow.Enabled = false;
                this.buttonDeleteRow.BackColor = Color.LightGray;
            }
            else
            {
                this.CheckAndExecuteAccessLevel(SharedAccessLevel.Superuser, DisableGridButtons, EnableGridButtons);
            }
        }

        /// <summary>
        /// Both export buttons are enabled only when there is at least one row; Import is not
        /// affected.
        /// </summary>
        private void CheckIfDisplayExportButtons<T>(List<T> listOfElements)
        {
            if (!listOfElements.Any())
            {
                this.buttonExportAll.Enabled = false;
                this.buttonExportAll.BackColor = Color.LightGray;
                this.buttonExportSelection.Enabled = false;
                this.buttonExportSelection.BackColor = Color.LightGray;
            }
            else
            {
                this.buttonExportAll.Enabled = true;
                this.buttonExportAll.BackColor = Color.White;
                this.buttonExportSelection.Enabled = true;
                this.buttonExportSelection.BackColor = Color.White;
            }
        }

        private bool CheckAndExecuteAccessLevel(SharedAccessLevel requiredAccesLevel, Action toDoIfNotPass, Action toDoIfPass)
        {
            var isNotSuperUser = !(this.adminSession.FlowSession.AccessLevel == requiredAccesLevel);
            if (isNotSuperUser)
            {
                toDoIfNotPass();
                return isNotSuperUser;
            }

            toDoIfPass();
            return isNotSuperUser;
        }

        /// <summary>
        /// Applies the action to the parent first and then depth-first to every descendant; a null
        /// parent or action stops the recursion.
        /// </summary>
        private void RecursiveUpdateControlsTree(Control parent, Action<Control> updatePatern)
        {
            if (parent == null || updatePatern == null) return;

            updatePatern(parent);

            parent?.Controls?.Cast<Control>()?.Each(c => this.RecursiveUpdateControlsTree(c, updatePatern));
        }

        /// <summary>
        /// Row actions from either grid pass the row object on through HandleDetails.
        /// </summary>
        private void ViewAction(object obj)
        {
            this.HandleDetails?.Invoke(obj);
        }

        /// <summary>
        /// New, unsaved objects from DataGridAddRow are sent to the same HandleDetails listeners.
        /// </summary>
        private void AddAction(object obj)
        {
            this.HandleDetails?.Invoke(obj);
        }

        /// <summary>
        /// Configuration objects (OpenID, LDAP, Azure) are sent through HandleDetails for editing.
        /// </summary>
        private void EditAction(object obj)
        {
            this.HandleDetails?.Invoke(obj);
        }

        /// <summary>
        /// Must be called before any task is shown. The branding control gets the same presenter,
        /// and jsonService shares this control's progressService.
        /// </summary>
        public void ProvideSession(AdminSession adminSession)
        {
            this.adminSession = adminSession;
            this.presenter = new ElbeRix.Flow.Designer.Presenter.BasicAdminPresenter(adminSession);
            brandingControl.ProvidePresenter(presenter);
            this.jsonService = new JsonExportImportService(presenter, progressService);
        }

        /// <summary>
        /// Unbinds the main grid and hides the grid, report, event and license views.
        /// </summary>
        public void SessionEnded(bool hard)
        {
            this.dataGrid.DataSource = null;
            this.dataGridPanel.Hide();
            this.reportDataGridPanel.Hide();
            this.eventPanel.Hide();
            this.licenseAdminContent.Hide();
        }

        /// <summary>
        /// Returns true, so unloading session dependencies is never refused.
        /// </summary>
        public bool TryUnloadSessionDependencies() => true;

        /// <summary>
        /// Disposes the designer components container when disposing, then the base control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: every panel is docked Fill in the same area, the A–Z bar sits beside
        /// the search box, and the drop-down holds two entries in index order, with Active
        /// Directory first and Azure AD second.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AdminContent));
            this.dataGridPanel = new Panel();
            this.finishedCheckBox = new CheckBox();
            this.refreshButton = new Button();
            this.flowLayoutPanelJumpTo = new FlowLayoutPanel();
            this.labelDataGridContent = new Label();
            this.buttonAddRow = new DesignableButton();
            this.buttonDeleteRow = new DesignableButton();
            this.labelJumpTo = new Label();
            this.labelSearch = new Label();
            this.textBoxSearch = new TextBox();
            this.dataGrid = new SourceGrid.DataGrid();
            this.reportDataGridPanel = new Panel();
            this.reportGrid = new SourceGrid.DataGrid();
            this.eventPanel = new Panel();
            this.label1 = new Label();
            this.flowLayoutPanelEventConfigurations = new FlowLayoutPanel();
            this.adPanel = new Panel();
            this.AdSourceDropDown = new ComboBox();
            this.pnlAdGroupSync = new FlowLayoutPanel();
            this.btnAdSync = new DesignableButton();
            this.btnAddAdGroup = new DesignableButton();
            this.label2 = new Label();
            this.brandingPanel = new Panel();
            this.brandingControl = new BrandingControl();
            this.openIdPanel = new Panel();
            this.openIdEnabledLabel = new Label();
            this.richTextBox1 = new RichTextBox();
            this.pictureBox1 = new PictureBox();
            this.toggleOpenIdButton = new DesignableButton();
            this.allowUserPasswordLogin = new CheckBox();
            this.licenseAdminContent = new LicenseAdminContent();
            this.dataGridPanel.SuspendLayout();
            this.reportDataGridPanel.SuspendLayout();
            this.brandingPanel.SuspendLayout();
            this.eventPanel.SuspendLayout();
            this.adPanel.SuspendLayout();
            this.openIdPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridPanel
            // 
            this.dataGridPanel.BackColor = SystemColors.Window;
            this.dataGridPanel.Controls.Add(this.finishedCheckBox);
            this.dataGridPanel.Controls.Add(this.refreshButton);
            this.dataGridPanel.Controls.Add(this.flowLayoutPanelJumpTo);
            this.dataGridPanel.Controls.Add(this.labelDataGridContent);
            this.dataGridPanel.Controls.Add(this.buttonAddRow);
            this.dataGridPanel.Controls.Add(this.buttonDeleteRow);
            this.dataGridPanel.Controls.Add(this.labelJumpTo);
            this.dataGridPanel.Controls.Add(this.labelSearch);
            this.dataGridPanel.Controls.Add(this.textBoxSearch);
            this.dataGridPanel.Controls.Add(this.dataGrid);
            this.dataGridPanel.Dock = DockStyle.Fill;
            this.dataGridPanel.Location = new Point(0, 0);
            this.dataGridPanel.Name = "dataGridPanel";
            this.dataGridPanel.Padding = new Padding(30);
            this.dataGridPanel.Size = new Size(1020, 420);
            this.dataGridPanel.TabIndex = 1;
            // 
            // finishedCheckBox
            // 
            this.finishedCheckBox.AutoSize = true;
            this.finishedCheckBox.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.finishedCheckBox.Location = new Point(377, 99);
            this.finishedCheckBox.Name = "finishedCheckBox";
            this.finishedCheckBox.Size = new Size(161, 17);
            this.finishedCheckBox.TabIndex = 11;
            this.finishedCheckBox.Text = "include finished/cancelled";
            this.finishedCheckBox.UseVisualStyleBackColor = true;
            this.finishedCheckBox.Visible = false;
            // 
            // refreshButton
            // 
            this.refreshButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.refreshButton.Cursor = Cursors.Default;
            this.refreshButton.FlatAppearance.BorderColor = Color.Black;
            this.refreshButton.FlatAppearance.BorderSize = 0;
            this.refreshButton.FlatStyle = FlatStyle.Flat;
            this.refreshButton.Font = new Font("Segoe UI Semibold", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.refreshButton.Image = ((Image)(resources.GetObject("refreshButton.Image")));
            this.refreshButton.ImageAlign = ContentAlignment.MiddleLeft;
            this.refreshButton.Location = new Point(888, 95);
            this.refreshButton.Name = "refreshButton";
            this.refreshButton.Size = new Size(90, 26);
            this.refreshButton.TabIndex = 10;
            this.refreshButton.Text = "Refresh";
            this.refreshButton.TextAlign = ContentAlignment.MiddleRight;
            this.refreshButton.UseVisualStyleBackColor = true;
            this.refreshButton.Visible = false;
            // 
            // flowLayoutPanelJumpTo
            // 
            this.flowLayoutPanelJumpTo.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.flowLayoutPanelJumpTo.Location = new Point(377, 95);
            this.flowLayoutPanelJumpTo.Name = "flowLayoutPanelJumpTo";
            this.flowLayoutPanelJumpTo.Size = new Size(601, 26);
            this.flowLayoutPanelJumpTo.TabIndex = 9;
            // 
            // labelDataGridContent
            // 
            this.labelDataGridContent.AutoSize = true;
            this.labelDataGridContent.Font = new Font("Segoe UI", 15.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.labelDataGridContent.Location = new Point(43, 43);
            this.labelDataGridContent.Name = "labelDataGridContent";
            this.labelDataGridContent.Size = new Size(57, 30);
            this.labelDataGridContent.TabIndex = 7;
            this.labelDataGridContent.Text = "label";
            // 
            // buttonAddRow
            // 
            this.buttonAddRow.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.buttonAddRow.FlatStyle = FlatStyle.Flat;
            this.buttonAddRow.Font = new Font("Segoe UI", 8.75F);
            this.buttonAddRow.Location = new Point(822, 51);
            this.buttonAddRow.Name = "buttonAddRow";
            this.buttonAddRow.Size = new Size(75, 23);
            this.buttonAddRow.TabIndex = 6;
            this.buttonAddRow.Text = "Add";
            this.buttonAddRow.UseVisualStyleBackColor = true;
            // 
            // buttonDeleteRow
            // 
            this.buttonDeleteRow.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.buttonDeleteRow.FlatStyle = FlatStyle.Flat;
            this.buttonDeleteRow.Font = new Font("Segoe UI", 8.75F);
            this.buttonDeleteRow.Location = new Point(903, 51);
            this.buttonDeleteRow.Name = "buttonDeleteRow";
            this.buttonDeleteRow.Size = new Size(75, 23);
            this.buttonDeleteRow.TabIndex = 5;
            this.buttonDeleteRow.Text = "Delete";
            this.buttonDeleteRow.UseVisualStyleBackColor = true;
            // 
            // labelJumpTo
            // 
            this.labelJumpTo.AutoSize = true;
            this.labelJumpTo.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.labelJumpTo.ForeColor = SystemColors.WindowFrame;
            this.labelJumpTo.Location = new Point(374, 81);
            this.labelJumpTo.Name = "labelJumpTo";
            this.labelJumpTo.Size = new Size(51, 13);
            this.labelJumpTo.TabIndex = 4;
            this.labelJumpTo.Text = "Jump to:";
            // 
            // labelSearch
            // 
            this.labelSearch.AutoSize = true;
            this.labelSearch.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.labelSearch.ForeColor = SystemColors.WindowFrame;
            this.labelSearch.Location = new Point(45, 81);
            this.labelSearch.Name = "labelSearch";
            this.labelSearch.Size = new Size(41, 13);
            this.labelSearch.TabIndex = 4;
            this.labelSearch.Text = "Search";
            // 
            // textBoxSearch
            // 
            this.textBoxSearch.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.textBoxSearch.Location = new Point(47, 95);
            this.textBoxSearch.Name = "textBoxSearch";
            this.textBoxSearch.Size = new Size(293, 22);
            this.textBoxSearch.TabIndex = 3;
            // 
            // dataGrid
            // 
            this.dataGrid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.dataGrid.AutoStretchColumnsToFitWidth = true;
            this.dataGrid.DeleteQuestionMessage = "Are you sure to delete all the selected rows?";
            this.dataGrid.DeleteRowsWithDeleteKey = false;
            this.dataGrid.EnableSort = false;
            this.dataGrid.FixedRows = 1;
            this.dataGrid.Location = new Point(48, 153);
            this.dataGrid.Margin = new Padding(0);
            this.dataGrid.Name = "dataGrid";
            this.dataGrid.SelectionMode = GridSelectionMode.Row;
            this.dataGrid.Size = new Size(930, 225);
            this.dataGrid.TabIndex = 2;
            this.dataGrid.TabStop = true;
            this.dataGrid.ToolTipText = "";
            // 
            // reportDataGridPanel
            // 
            this.reportDataGridPanel.BackColor = SystemColors.Window;
            this.reportDataGridPanel.Controls.Add(this.reportGrid);
            this.reportDataGridPanel.Dock = DockStyle.Fill;
            this.reportDataGridPanel.Location = new Point(0, 0);
            this.reportDataGridPanel.Name = "reportDataGridPanel";
            this.reportDataGridPanel.Padding = new Padding(30);
            this.reportDataGridPanel.Size = new Size(2040, 834);
            this.reportDataGridPanel.TabIndex = 1;
            // 
            // reportGrid
            // 
            this.reportGrid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.reportGrid.AutoStretchColumnsToFitWidth = true;
            this.reportGrid.DeleteQuestionMessage = "Are you sure to delete all the selected rows?";
            this.reportGrid.EnableSort = false;
            this.reportGrid.FixedRows = 1;
            this.reportGrid.Location = new Point(48, 43);
            this.reportGrid.Margin = new Padding(0);
            this.reportGrid.Name = "reportGrid";
            this.reportGrid.SelectionMode = GridSelectionMode.Row;
            this.reportGrid.Size = new Size(930, 225);
            this.reportGrid.TabIndex = 2;
            this.reportGrid.TabStop = true;
            this.reportGrid.ToolTipText = "";
            this.reportGrid.Dock = DockStyle.Fill;
            // 
            // eventPanel
            // 
            this.eventPanel.BackColor = Color.White;
            this.eventPanel.Controls.Add(this.label1);
            this.eventPanel.Controls.Add(this.flowLayoutPanelEventConfigurations);
            this.eventPanel.Dock = DockStyle.Fill;
            this.eventPanel.Location = new Point(0, 0);
            this.eventPanel.Name = "eventPanel";
            this.eventPanel.Size = new Size(1020, 417);
            this.eventPanel.TabIndex = 10;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new Font("Segoe UI", 15.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new Point(43, 43);
            this.label1.Name = "label1";
            this.label1.Size = new Size(144, 30);
            this.label1.TabIndex = 2;
            this.label1.Text = "System Events";
            // 
            // flowLayoutPanelEventConfigurations
            // 
            this.flowLayoutPanelEventConfigurations.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.flowLayoutPanelEventConfigurations.Location = new Point(47, 95);
            this.flowLayoutPanelEventConfigurations.Name = "flowLayoutPanelEventConfigurations";
            this.flowLayoutPanelEventConfigurations.Size = new Size(970, 322);
            this.flowLayoutPanelEventConfigurations.TabIndex = 1;
            // 
            // adPanel
            // 
            this.adPanel.BackColor = Color.White;
            this.adPanel.Controls.Add(this.AdSourceDropDown);
            this.adPanel.Controls.Add(this.pnlAdGroupSync);
            this.adPanel.Controls.Add(this.btnAdSync);
            this.adPanel.Controls.Add(this.btnAddAdGroup);
            this.adPanel.Controls.Add(this.label2);
            this.adPanel.Dock = DockStyle.Fill;
            this.adPanel.Location = new Point(0, 0);
            this.adPanel.Name = "adPanel";
            this.adPanel.Size = new Size(1020, 417);
            this.adPanel.TabIndex = 3;
            // 
            // AdSourceDropDown
            // 
            this.AdSourceDropDown.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.AdSourceDropDown.FormattingEnabled = true;
            this.AdSourceDropDown.Items.AddRange(new object[] {
                "Active Directory",
                "Azure AD"});
            this.AdSourceDropDown.Location = new Point(697, 52);
            this.AdSourceDropDown.Name = "AdSourceDropDown";
            this.AdSourceDropDown.Size = new Size(121, 21);
            this.AdSourceDropDown.Font = new Font("Segoe UI", 8.75F);
            this.AdSourceDropDown.DropDownStyle = ComboBoxStyle.DropDownList;
            this.AdSourceDropDown.TabIndex = 10;
            // 
            // pnlAdGroupSync
            // 
            this.pnlAdGroupSync.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.pnlAdGroupSync.AutoScroll = true;
            this.pnlAdGroupSync.Location = new Point(47, 95);
            this.pnlAdGroupSync.Name = "pnlAdGroupSync";
            this.pnlAdGroupSync.Size = new Size(927, 319);
            this.pnlAdGroupSync.TabIndex = 9;
            // 
            // btnAdSync
            // 
            this.btnAdSync.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnAdSync.FlatAppearance.BorderColor = Color.Black;
            this.btnAdSync.FlatStyle = FlatStyle.Flat;
            this.btnAdSync.Font = new Font("Segoe UI", 8.75F);
            this.btnAdSync.Location = new Point(905, 50);
            this.btnAdSync.Name = "btnAdSync";
            this.btnAdSync.Size = new Size(73, 23);
            this.btnAdSync.TabIndex = 8;
            this.btnAdSync.Text = "Sync";
            this.btnAdSync.UseVisualStyleBackColor = true;
            // 
            // btnAddAdGroup
            // 
            this.btnAddAdGroup.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnAddAdGroup.FlatAppearance.BorderColor = Color.Black;
            this.btnAddAdGroup.FlatStyle = FlatStyle.Flat;
            this.btnAddAdGroup.Font = new Font("Segoe UI", 8.75F);
            this.btnAddAdGroup.Location = new Point(824, 50);
            this.btnAddAdGroup.Name = "btnAddAdGroup";
            this.btnAddAdGroup.Size = new Size(73, 23);
            this.btnAddAdGroup.TabIndex = 7;
            this.btnAddAdGroup.Text = "Add Group";
            this.btnAddAdGroup.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new Font("Segoe UI", 15.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new Point(43, 43);
            this.label2.Name = "label2";
            this.label2.Size = new Size(208, 30);
            this.label2.TabIndex = 3;
            this.label2.Text = "Active Directory Sync";
            // 
            // brandingPanel
            // 
            this.brandingPanel.BackColor = Color.White;
            this.brandingPanel.Dock = DockStyle.Fill;
            this.brandingPanel.Location = new Point(0, 0);
            this.brandingPanel.Name = "brandingPanel";
            this.brandingPanel.Size = new Size(1020, 417);
            this.brandingPanel.TabIndex = 3;
            this.brandingPanel.Controls.Add(this.brandingControl);
            // 
            // brandingControl
            // 
            this.brandingControl.BackColor = Color.White;
            this.brandingControl.Dock = DockStyle.Fill;
            this.brandingControl.Location = new Point(0, 0);
            this.brandingControl.Name = "brandingControl";
            this.brandingControl.Size = new Size(1020, 417);
            this.brandingControl.TabIndex = 0;
            // 
            // licenseAdminContent
            // 
            this.licenseAdminContent.AutoScroll = true;
            this.licenseAdminContent.Dock = DockStyle.Fill;
            this.licenseAdminContent.Location = new Point(0, 0);
            this.licenseAdminContent.Name = "licenseAdminContent";
            this.licenseAdminContent.Size = new Size(1020, 417);
            this.licenseAdminContent.TabIndex = 11;
            // 
            // openIdPanel
            // 
            this.openIdPanel.Controls.Add(this.allowUserPasswordLogin);
            this.openIdPanel.Controls.Add(this.toggleOpenIdButton);
            this.openIdPanel.Controls.Add(this.openIdEnabledLabel);
            this.openIdPanel.Controls.Add(this.richTextBox1);
            this.openIdPanel.Controls.Add(this.pictureBox1);
            this.openIdPanel.Dock = DockStyle.Fill;
            this.openIdPanel.Location = new Point(0, 0);
            this.openIdPanel.Name = "openIdPanel";
            this.openIdPanel.Size = new Size(1020, 417);
            this.openIdPanel.TabIndex = 12;
            // 
            // openIdEnabledLabel
            // 
            this.openIdEnabledLabel.AutoSize = true;
            this.openIdEnabledLabel.Font = new Font("Segoe UI", 15.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.openIdEnabledLabel.ForeColor = Color.Green;
            this.openIdEnabledLabel.Location = new Point(450, 88);
            this.openIdEnabledLabel.Name = "openIdEnabledLabel";
            this.openIdEnabledLabel.Size = new Size(106, 30);
            this.openIdEnabledLabel.TabIndex = 6;
            this.openIdEnabledLabel.Text = "ENABLED";
            // 
            // richTextBox1
            // 
            this.richTextBox1.BorderStyle = BorderStyle.None;
            this.richTextBox1.Enabled = false;
            this.richTextBox1.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.richTextBox1.Location = new Point(34, 160);
            this.richTextBox1.MaximumSize = new Size(600, 3000);
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.Size = new Size(600, 200);
            this.richTextBox1.TabIndex = 2;
            this.richTextBox1.Text = "For help configuring OpenID Connect please refer to the Elberix Flow manual.";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = Resources.openidl;
            this.pictureBox1.Location = new Point(34, 39);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new Size(334, 106);
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // toggleOpenIdButton
            // 
            this.toggleOpenIdButton.FlatAppearance.BorderColor = Color.Black;
            this.toggleOpenIdButton.FlatStyle = FlatStyle.Flat;
            this.toggleOpenIdButton.Font = new Font("Segoe UI", 8.75F);
            this.toggleOpenIdButton.Location = new Point(559, 86);
            this.toggleOpenIdButton.Name = "toggleOpenIdButton";
            this.toggleOpenIdButton.Size = new Size(75, 34);
            this.toggleOpenIdButton.TabIndex = 8;
            this.toggleOpenIdButton.Text = "Enable";
            this.toggleOpenIdButton.UseVisualStyleBackColor = true;
            // 
            // allowUserPasswordLogin
            // 
            this.allowUserPasswordLogin.AutoSize = true;
            this.allowUserPasswordLogin.Location = new Point(68, 221);
            this.allowUserPasswordLogin.Name = "allowUserPasswordLogin";
            this.allowUserPasswordLogin.Size = new Size(592, 60);
            this.allowUserPasswordLogin.TabIndex = 10;
            this.allowUserPasswordLogin.Text = "Allow user password login";
            this.allowUserPasswordLogin.UseVisualStyleBackColor = true;
            // 
            // AdminContent
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackgroundImage = Resources.flow_logo_gray;
            this.BackgroundImageLayout = ImageLayout.Center;
            this.Controls.Add(this.openIdPanel);
            this.Controls.Add(this.dataGridPanel);
            this.Controls.Add(this.adPanel);
            this.Controls.Add(this.reportDataGridPanel);
            this.Controls.Add(this.brandingPanel);
            this.Controls.Add(this.licenseAdminContent);
            this.Controls.Add(this.eventPanel);
            this.DoubleBuffered = true;
            this.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.Name = "AdminContent";
            this.Size = new Size(1020, 417);
            this.dataGridPanel.ResumeLayout(false);
            this.dataGridPanel.PerformLayout();
            this.reportDataGridPanel.ResumeLayout(false);
            this.eventPanel.ResumeLayout(false);
            this.eventPanel.PerformLayout();
            this.adPanel.ResumeLayout(false);
            this.adPanel.PerformLayout();
            this.brandingPanel.ResumeLayout(false);
            this.openIdPanel.ResumeLayout(false);
            this.openIdPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
