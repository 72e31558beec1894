/*
 * Hosts the designer's main window, which is a menu strip above a docking panel in which a
 * WorkflowArea manages the workflow editor tabs. The constructor builds the controls, creates the
 * WorkflowArea and hooks up menu hover colours and the session's login request. Callers then drive
 * the window through Open, ShowWorkflow, the refresh methods and CheckDesignerVersion; the first
 * three hand their work to the WorkflowArea. Most menu handlers act on FrontmostWorkflowEditor,
 * the editor of the active canvas tab. The File, Edit, View and Workflow drop-downs disable items
 * that do not apply when they open and re-enable them when they close. A timer polls the
 * WorkflowArea for updates and lengthens its own interval according to how long each update took.
 */
using Aga.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using ElbeRix.Coding;
using ElbeRix.Flow.Client.Admin;
using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Flow.Connector.Designer;
using ElbeRix.Flow.Designer.Cloud;
using ElbeRix.Flow.Designer.Canvas;
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.Controls;
using ElbeRix.Flow.Designer.Controls.WorkflowModel;
using ElbeRix.Flow.Designer.Dockables;
using ElbeRix.Flow.Designer.Extensions;
using ElbeRix.Flow.Designer.Helpers;
using ElbeRix.Flow.Designer.Hub;
using ElbeRix.Flow.Designer.Presenter.Helpers;
using ElbeRix.Flow.Designer.Properties;
using ElbeRix.Flow.Designer.Services;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Designer.Util.PublishSubscribeData;
using Elberix.Flow.Studio.Common;
using Elberix.Flow.Studio.Common.Forms;
using Elberix.Framework.Common.Extensions;
using Elberix.Framework.Common.Util;
using ElbeRix.Framework.Json;
using ElbeRix.Flow.Designer.Translations;
using NuGet.Common;
using NuGet.Configuration;
using NuGet.Protocol.Core.Types;
using NuGet.Versioning;
using PublishSubscribe.Extension;
using SaveFileDialog = System.Windows.Forms.SaveFileDialog;

namespace ElbeRix.Flow.Designer.Forms
{
    public sealed class MainForm : ExceptionHandleForm
    {
        /// <summary>
        /// Searches Application.OpenForms on each access and returns the first MainForm found, or
        /// null when none is open, for example before construction or after the form has closed.
        /// </summary>
        public static MainForm InstanceOrNull => Application.OpenForms.OfType<MainForm>().FirstOrDefault();

        /// <summary>
        /// Created in InitializeDockableForms during construction, and used by almost every handler
        /// below, so it must not be touched before the constructor has run that method.
        /// </summary>
        private WorkflowArea workflowArea;

        private readonly string _webClientUrl;

        private readonly IInstallationChoice _installationChoice;

        private readonly Autosaver _autosaver;

        private readonly TokenProvider _tokenProvider;
        
        /// <summary>
        /// Set to true only by the Sign out handler, just before the token and session are ended.
        /// </summary>
        internal bool logout = false;

        /// <summary>
        /// The docking layout file that Reset Panel Layout deletes before it asks the WorkflowArea
        /// to reset, when the file exists.
        /// </summary>
        private string layoutSettingsFilePath;

        /// <summary>
        /// Starts as false and flips on each Show/Hide panels click; it holds the value that is
        /// passed to ShowHideSidePanels on the next click.
        /// </summary>
        private bool sidePanelsVisible;

        /// <summary>
        /// Progress service created with the argument 3, used when an application is opened;
        /// InitializeDockableForms creates a separate one with 6 for the WorkflowArea.
        /// </summary>
        private readonly ProgressService progressService;

        private readonly IStudioApiClient _apiClient;

        private readonly IConnectorApiClient _connectorApiClient;

        private readonly IUserInfoService _userInfoService;

        private readonly ComponentStateManager _componentStateManager;

        private readonly VariableStateManager _variableStateManager;

        /// <summary>
        /// NuGet package id that CheckDesignerVersion queries for the latest version and then
        /// downloads.
        /// </summary>
        private const string DesignerPackageId = "ElbeRix.Connect.Designer";

        /// <summary>
        /// Same value as the Win32 SC_CLOSE system command (0xF060).
        /// </summary>
        public const int SC_CLOSE = 61536;

        /// <summary>
        /// Same value as the Win32 WM_SYSCOMMAND message (0x0112).
        /// </summary>
        public const int WM_SYSCOMMAND = 274;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Timer updateTimer;
        private WeifenLuo.WinFormsUI.Docking.DockPanel mainDockPanel;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem newToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem closeToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem saveToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exportToFileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem importToServerToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem exportAsPDFToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exportAsPDFprintToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exportAsPictureToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem4;
        private System.Windows.Forms.ToolStripMenuItem logOutToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem editToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem undoToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem redoToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem5;
        private System.Windows.Forms.ToolStripMenuItem copyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem pasteToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem selectAllMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem searchInCodeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem viewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ZoomInToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ZoomOutToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem serverToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem publicVariablesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem outputVariablesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem connectorsToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem9;
        private System.Windows.Forms.ToolStripMenuItem checkForErrorsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem runToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem viewUserManualToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem viewJiraSupportToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem viewYoutubeVideosToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem6;
        private System.Windows.Forms.ToolStripMenuItem aboutElbeRixFlowToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem debugToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem regenerateChecksumToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem resetPanelLayoutToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem flowCommunityToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem toolsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem customConnectorManagerToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem hidePanelsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem generatePortalLinkToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem runtimeOptionsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem workflowProblemEvaluationToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem commitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem importIntoApplicationToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem flowScriptPlaygroundToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem changeInstallationToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem phrasebookToolStripMenuItem;

        /// <summary>
        /// The order of the steps matters. The URL, installation choice, autosaver and user info
        /// service are stored before InitializeDockableForms, because that method passes them to
        /// the WorkflowArea. InitializeComponent must come first, since mainDockPanel and the menu
        /// items it creates are used right after. The API clients and state managers are stored
        /// last, and only Open and ImportToServer use them later.
        /// </summary>
        public MainForm(
            IStudioApiClient apiClient,
            IConnectorApiClient connectorApiClient,
            IUserInfoService userInfoService,
            ComponentStateManager componentStateManager,
            VariableStateManager variableStateManager,
            string webClientUrl,
            IInstallationChoice installationChoice,
            Autosaver autosaver,
            TokenProvider tokenProvider)
        {
            _webClientUrl = webClientUrl;

            _installationChoice = installationChoice;

            _autosaver = autosaver;

            _tokenProvider = tokenProvider;

            // Created after `this` is set up but before InitializeComponent, so it only needs the
            // form reference and not its controls.
            progressService = new ProgressService(this, 3);
            _userInfoService = userInfoService;

            InitializeComponent();
            InitializeDockableForms();
            SetWindowTitle();
            // Hooks the handler that shows Change Installation only while Shift is held as the
            // Tools menu opens.
            toolsToolStripMenuItem.DropDownOpening += ToolsToolStripMenuItem_DropDownOpening;

            // Gives every top-level menu item a highlight colour while the mouse is over it and
            // restores the default colour when the mouse leaves; the lambdas capture each item
            // separately.
            foreach (ToolStripItem item in menuStrip1.Items)
            {
                item.MouseEnter += ((object sender, EventArgs e) =>
                {
                    item.ForeColor = Color.FromArgb(0, 170, 229);
                });
                item.MouseLeave += ((object sender, EventArgs e) =>
                {
                    item.ForeColor = Control.DefaultForeColor;
                });
            }

            // Forwards the session's login request through this form's own ShowLogin event, so
            // subscribers listen to the form rather than the session handler.
            SessionHandler.Current.ShowLogin += CurrentShowLogin;

            toolsToolStripMenuItem.Visible = true;
           
            _apiClient = apiClient;
            _connectorApiClient = connectorApiClient;
            _componentStateManager = componentStateManager;
            _variableStateManager = variableStateManager;
        }

        /// <summary>
        /// Reads the installation choice again on each access instead of caching it, so it reflects
        /// whatever ChangeInstallation last wrote.
        /// </summary>
        public Installation Installation => _installationChoice.Read();

        private void ToolsToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            // Change Installation shows only when Shift alone is held while the Tools menu opens;
            // otherwise it stays hidden, as it is by default.
            changeInstallationToolStripMenuItem.Visible = ModifierKeys == Keys.Shift;
        }

        /// <summary>
        /// Asks the NuGet feed for this installation for the newest stable, listed version of the
        /// designer package and compares it with the running assembly's version. If it is newer and
        /// the user agrees, it downloads and extracts the package to a new temp folder behind a
        /// loading dialog, starts the first .exe found there and closes this form. It returns
        /// early, without prompting, when the feed reports no version or a version that is not
        /// greater.
        /// </summary>
        public async Task CheckDesignerVersion()
        {
            // Live uses the "NugetAddress_Live" app setting; any other installation uses
            // "NugetAddress_NonLive".
            string key = "NugetAddress_Live";

            if (_installationChoice.Read() != Installation.Live)
            {
                key = "NugetAddress_NonLive";
            }

            var packageSource = new PackageSource(ConfigurationManager.AppSettings[key]);
            var sourceRepository = new SourceRepository(packageSource, Repository.Provider.GetCoreV3());
            var metadataResource = await sourceRepository.GetResourceAsync<MetadataResource>();
            // NoCache asks the feed for fresh metadata, so a release that has just been published
            // is seen on this check.
            using (var cacheContext = new SourceCacheContext() { NoCache = true })
            {
                var latest = await metadataResource.GetLatestVersion(DesignerPackageId, includePrerelease: false, includeUnlisted: false, cacheContext, NuGet.Common.NullLogger.Instance, CancellationToken.None);
                // A null result means the feed has no matching stable, listed version; equal
                // versions also return, so only a strictly newer package leads to a prompt.
                if (latest == null || latest.Version <= AssemblyUtil.GetAssemblyVersion(typeof(Program)).ToVersion())
                {
                    return;
                }

                if (MessageBox.Show("There is a newer version of Elberix Flow Connect Designer available. Do you want to update now?", "New Version", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                {
                    return;
                }

                string installerFile = null;
                var form = new LoadingForm("Downloading");
                // The download runs on a pool thread. Message boxes are marshalled to the UI
                // thread with Invoke, and the task tells the loading dialog its outcome by setting
                // form.DialogResult to OK or Abort.
                form.SetLoadingTask(Task.Run(async () =>
                {
                    try
                    {
                        // A fresh short-GUID folder under the temp path keeps each download apart;
                        // the delete only matters if that folder already exists.
                        var downloadPath = Path.Combine(Path.GetTempPath(), ElbeRix.Framework.Util.GuidExtensions.ToShortGuid(Guid.NewGuid()));
                        if (Directory.Exists(downloadPath))
                        {
                            Directory.Delete(downloadPath, recursive: true);
                        }

                        using (var sourceCacheContext = new SourceCacheContext() { NoCache = true })
                        {
                            FindPackageByIdResource resource = await sourceRepository.GetResourceAsync<FindPackageByIdResource>(CancellationToken.None);

                            using (var packageStream = new MemoryStream())
                            {
                                var downloaded = await resource.CopyNupkgToStreamAsync(
                                    DesignerPackageId,
                                    latest,
                                    packageStream,
                                    sourceCacheContext,
                                    NuGet.Common.NullLogger.Instance,
                                    CancellationToken.None);

                                // A false result or an empty stream is treated as "not available":
                                // the user is told, and the dialog is aborted before anything is
                                // extracted.
                                if (!downloaded || packageStream.Length == 0)
                                {
                                    Invoke(new Action(() =>
                                    {
                                        MessageBox.Show(this,
                                            "The newer version is currently unavailable, please try again later.",
                                            "Upgrade failed",
                                            MessageBoxButtons.OK,
                                            MessageBoxIcon.Error);
                                    }));
                                    form.DialogResult = DialogResult.Abort;
                                    return;
                                }

                                // Rewinds the stream that the download just wrote, so the
                                // extractor reads the package from its start.
                                packageStream.Position = 0;
                                NugetExtractor.ExtractContents(downloadPath, packageStream, DesignerPackageId);
                                // Takes the first file in the extracted folder whose name ends in
                                // ".exe"; installerFile stays null if there is none, and the
                                // dialog check below then skips the launch.
                                installerFile = Directory.EnumerateFiles(downloadPath).FirstOrDefault(f => f.EndsWith(".exe"));
                                form.DialogResult = DialogResult.OK;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Invoke(new Action(() =>
                        {
                            MessageBox.Show(this, ex.Message, "Upgrade failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }));
                        form.DialogResult = DialogResult.Abort;
                    }
                }));
                // ShowDialog blocks until the task sets a DialogResult. The installer starts only
                // on OK with a non-empty path, and the form closes only after the installer has
                // been started.
                Invoke(new Action(() =>
                {
                    if (form.ShowDialog(this) != DialogResult.OK || string.IsNullOrEmpty(installerFile)) return;
                    Process.Start(installerFile);
                    Close();
                }));
            }
        }

        /// <summary>
        /// async void, so exceptions are not returned to the caller. It brings the window to the
        /// front, then runs WorkflowArea.OpenApplication inside the three-step progress service
        /// with the API clients and state managers given at construction.
        /// </summary>
        public async void Open(FlowAppReference app)
        {
            Activate();
            await progressService.ExecuteWithProgress(workflowArea.OpenApplication(app, _apiClient, _connectorApiClient, _componentStateManager, _variableStateManager));
        }

        /// <summary>
        /// Deletes every subfolder of the roaming ApplicationData Treasures folder except the one
        /// named after sittingKey, and does nothing when the Treasures folder does not exist.
        /// Folders are compared by their DirectoryInfo.FullName and deleted recursively.
        /// </summary>
        public void RemoveOldTreasures(Guid sittingKey)
        {
            var path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\ElbeRix\\Studio\\Treasures\\";
            var treasuresDirectory = path + "\\" + sittingKey;
            var directory = new DirectoryInfo(path);

            if (!Directory.Exists(path))
            {
                return;
            }

            foreach (var dir in directory.GetDirectories())
            {
                if (dir.FullName == new DirectoryInfo(treasuresDirectory).FullName)
                {
                    continue;
                }

                dir.Delete(true);
            }
        }        

        public void BeforeFormClose()
        {

        }

        /// <summary>
        /// ConfigureAwait(true) resumes on the UI thread after the area is shown and refreshed, so
        /// OpenWorkflow subscribers can touch controls directly.
        /// </summary>
        public async Task ShowWorkflow(OpenObjectEventArgs e)
        {
            await ShowWorkflowArea().ConfigureAwait(true);
            OpenWorkflow?.Invoke(e);
        }

        public async Task RefreshWorkflowUI()
        {
            await workflowArea.ReloadContent();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
        }

        /// <summary>
        /// Raised whenever the session handler asks for a login; see CurrentShowLogin.
        /// </summary>
        public event EventHandler ShowLogin;

        /// <summary>
        /// Raised by ShowWorkflow after the dock panel is visible and its content has been
        /// reloaded.
        /// </summary>
        public event Action<OpenObjectEventArgs> OpenWorkflow;

        internal WorkflowArea WorkflowArea => workflowArea;

        /// <summary>
        /// Win32 GetFocus returns the handle of the focused window attached to the calling thread's
        /// message queue; GetFocusedControl turns it into a WinForms control.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetFocus", CharSet = CharSet.Auto)]
        internal static extern IntPtr GetFocus();

        /// <summary>
        /// Blocks on the connector provider's task with .Result. When connectors are missing, it
        /// shows one warning that lists them as file names with ".dll" appended, for example
        /// "A.dll, B.dll".
        /// </summary>
        private void CheckMissingConnectors(AdminSession adminSession)
        {
            var missingConnectors = adminSession.WorkflowAdminSession.ConnectorProvider.GetMissingConnectorsAsync().Result;

            if (!missingConnectors.Any())
            {
                return;
            }

            var missingConnectorsMessage = string.Join(", ", missingConnectors.Select(s => s + ".dll"));
            MessageBox.Show($"The following connector(s) couldn't be loaded in this studio environment: {missingConnectorsMessage}.", "Missing connectors", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Makes the dock panel visible before reloading, because several menu handlers test
        /// mainDockPanel.Visible to decide what is enabled.
        /// </summary>
        private async Task ShowWorkflowArea()
        {
            mainDockPanel.Visible = true;
            await RefreshWorkflowUI();
        }

        /// <summary>
        /// Themes the dock panel, creates the WorkflowArea with its own six-step progress service
        /// and the client download URL for the current installation, and subscribes to
        /// server-object reload messages so that each one reloads the matching object in the server
        /// content dockable by its identifier.
        /// </summary>
        private void InitializeDockableForms()
        {
            var FormsProgressService = new ProgressService(this, 6);
            mainDockPanel.Theme = new ElberixTheme();
            mainDockPanel.BackColor = Color.White;
            workflowArea = new WorkflowArea(this, mainDockPanel, FormsProgressService, _webClientUrl, GetClientDownloadUrl(_installationChoice.Read()), _userInfoService, _autosaver);
            workflowArea.ActiveTabChanged += WorkflowArea_ActiveTabChanged;
            this.SubscribeTask<PubSubServerObjectsReloaded>(data => this.RunFuncTaskAsync(workflowArea.FlowServerContentDockableReloadServerObject, data.Identifier));
            workflowArea.Show();
        }

        /// <summary>
        /// With no canvas tab in front, the Edit menu is disabled and the copy, paste, select-all
        /// and undo shortcuts are cleared, so Ctrl+C, Ctrl+V, Ctrl+A and Ctrl+Z are not taken by
        /// the menu and reach the focused control. The shortcuts are restored when a canvas tab
        /// becomes active again. Redo keeps Ctrl+Y in both cases.
        /// </summary>
        private void WorkflowArea_ActiveTabChanged(object sender, EventArgs e)
        {
            if (this.FrontmostWorkflowEditor != null)
            {
                this.editToolStripMenuItem.Enabled = true;
                this.copyToolStripMenuItem.ShortcutKeys = Keys.C | Keys.Control;
                this.pasteToolStripMenuItem.ShortcutKeys = Keys.V | Keys.Control;
                this.selectAllMenuItem.ShortcutKeys = Keys.A | Keys.Control;
                this.undoToolStripMenuItem.ShortcutKeys = Keys.Z | Keys.Control;
            }
            else
            {
                this.editToolStripMenuItem.Enabled = false;
                this.copyToolStripMenuItem.ShortcutKeys = Keys.None;
                this.pasteToolStripMenuItem.ShortcutKeys = Keys.None;
                this.selectAllMenuItem.ShortcutKeys = Keys.None;
                this.undoToolStripMenuItem.ShortcutKeys = Keys.None;
            }
        }

        /// <summary>
        /// Gets the frontmost <c>WorkflowModelControl</c>.
        /// </summary>
        public WorkflowModelControl FrontmostWorkflowEditor => (this.mainDockPanel.ActiveDocument as FlowCanvasDockable)?.WorkflowEditor;

        /// <summary>
        /// Lists the module editors of all open canvas documents, skipping documents whose
        /// ModuleEditor is null; it is evaluated lazily on each enumeration.
        /// </summary>
        public IEnumerable<ModuleEditorControl> AllModuleEditors
        {
            get { return this.mainDockPanel.Documents.OfType<FlowCanvasDockable>().Select(d => d.ModuleEditor).Where(m => m != null); }
        }

        public bool IsServerContentRefreshing { get { return workflowArea.IsServerContentRefreshing; } }

        #region File sub-menu

        /// <summary>
        /// First every File item is enabled only when a canvas tab is in front and the dock panel
        /// is visible; the lines after override that for particular items. Save and Commit follow
        /// CanSaveFrontmost, Sign out, Import Archive and Exit are always enabled, Import into
        /// Application needs an editable current editor, and New only needs the visible dock panel.
        /// </summary>
        private void fileToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            foreach (var item in this.fileToolStripMenuItem.DropDownItems.Cast<ToolStripItem>().OfType<ToolStripMenuItem>())
            {
                item.Enabled = this.FrontmostWorkflowEditor != null && this.mainDockPanel.Visible;
            }

            this.saveToolStripMenuItem.Enabled = this.workflowArea.CanSaveFrontmost();
            this.commitToolStripMenuItem.Enabled = this.workflowArea.CanSaveFrontmost();
            this.logOutToolStripMenuItem.Enabled = true;
            this.importToServerToolStripMenuItem.Enabled = true;
            this.importIntoApplicationToolStripMenuItem.Enabled = this.workflowArea.CurrentEditor?.IsEditable == true;
            this.exitToolStripMenuItem.Enabled = true;
            this.newToolStripMenuItem.Enabled = this.mainDockPanel.Visible;
        }

        /// <summary>
        /// Re-enables the items that were disabled on opening, so their shortcut keys (such as
        /// Ctrl+S and Ctrl+W) respond again while the menu is closed, since a disabled menu item
        /// ignores its shortcut.
        /// </summary>
        private void fileToolStripMenuItem_DropDownClosed(object sender, EventArgs e)
        {
            foreach (var item in this.fileToolStripMenuItem.DropDownItems.Cast<ToolStripItem>().OfType<ToolStripMenuItem>().Where(i => !i.Enabled))
            {
                item.Enabled = true;
            }
        }

        private void closeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.FrontmostWorkflowEditor == null)
            {
                return;
            }

            // Closes the canvas tab whose WorkflowEditor is the frontmost editor, found by
            // GetTabStripItemOrNull.
            this.GetTabStripItemOrNull(this.FrontmostWorkflowEditor).Close();
        }

        private void saveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.workflowArea.SaveFrontmost();
        }

        private void commitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.workflowArea.CommitFrontmost();
        }

        /// <summary>
        /// Renders the frontmost canvas to the PDF file the user picks; the false argument is the
        /// only difference from the print-friendly handler below, which passes true. Rendering
        /// errors are shown in a message box instead of being thrown.
        /// </summary>
        private void exportAsPDFToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.FrontmostWorkflowEditor == null)
            {
                return;
            }

            var WorkflowEditor = this.FrontmostWorkflowEditor;

            using (var sfd = new SaveFileDialog())
            {
                // The dialog is prefilled with the tab's name, taken from the editor's
                // WorkflowEditorTag; the name is null if the tag is of another type.
                ExportImportHelper.SetupSaveFileDialog(sfd,
                    (WorkflowEditor.Tag as WorkflowEditorTag)?.Name, "PDF files (*.pdf)|*.pdf", "pdf",
                    "Export as PDF");

                if (sfd.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        WorkflowEditor.ObjectCanvas.RenderAsPdf(sfd.FileName, false);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Could not export workflow as PDF.\n " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }

        private void ExportAsPDFPrintFriendlyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.FrontmostWorkflowEditor == null)
            {
                return;
            }

            var WorkflowEditor = this.FrontmostWorkflowEditor;

            using (var sfd = new SaveFileDialog())
            {
                ExportImportHelper.SetupSaveFileDialog(sfd,
                    (WorkflowEditor.Tag as WorkflowEditorTag)?.Name, "PDF files (*.pdf)|*.pdf", "pdf",
                    "Export as PDF");

                if (sfd.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        WorkflowEditor.ObjectCanvas.RenderAsPdf(sfd.FileName, true);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Could not export workflow as PDF.\n " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Renders the frontmost canvas to one or more named images, makes their names distinct,
        /// and saves each image as a PNG based on the file name the user chose. The completion
        /// message is shown once the dialog is confirmed, whatever the number of images.
        /// </summary>
        private void ExportAsPictureToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var modelControl = FrontmostWorkflowEditor;
            if (modelControl == null)
            {
                return;
            }

            var tabName = (modelControl.Tag as WorkflowEditorTag)?.Name;

            var scaledImages = modelControl.ObjectCanvas.ToImage(tabName);

            var identifiedScaledImages = CheckForDuplicatesName(scaledImages);

            using (var sfd = new SaveFileDialog())
            {
                ExportImportHelper.SetupSaveFileDialog(sfd
                , tabName, "PNG Files (*.png)|*.png", "png", "Export as Pictures");

                if (sfd.ShowDialog() == DialogResult.OK)
                {
                    // Removes ".png" from the chosen path to get the base, for example
                    // "C:\out\Flow.png" becomes "C:\out\Flow", so suffixes can be added before the
                    // extension.
                    string filePath = sfd.FileName.Replace(".png", "");
                    string userGivenName = Path.GetFileNameWithoutExtension(sfd.FileName);

                    if (scaledImages.Count > 1)
                    {
                        for (int i = 0; i < scaledImages.Count; i++)
                        {
                            // An image whose distinct name equals the chosen file name is saved
                            // under that name; the others get "_" and their name appended. With a
                            // chosen name Flow and names ["Flow0", "Flow", "B"], the files are
                            // Flow_Flow0.png, Flow.png and Flow_B.png.
                            string path = userGivenName == identifiedScaledImages[i] ? filePath : filePath + "_" + identifiedScaledImages[i];
                            scaledImages[i].Image.Save(path + ".png", ImageFormat.Png);
                        }

                    }
                    else if (scaledImages.Count == 1)
                    {
                        scaledImages[0].Image.Save(filePath + ".png", ImageFormat.Png);
                    }

                    MessageBox.Show("PNG Export completed", "Export", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        /// <summary>
        /// To prevent images overwriting each other, ensure all images are unique. If not unique, add a number to them. Like this - "Image0.png", "Image1.png", etc.
        /// </summary>
        private string[] CheckForDuplicatesName(List<ExportImage> names)
        {
            // Copies the names, then compares each name with every other. When two match, the
            // current name gets a suffix from a counter shared across the whole pass. For ["A",
            // "A", "B"] the result is ["A0", "A", "B"], so the last of a duplicate group keeps the
            // plain name. For ["A", "A", "A"] it is ["A0", "A1", "A"].
            string[] identifiedNames =  new string[names.Count];
            for (int i = 0; i < names.Count; i++)
            {
                identifiedNames[i] = names[i].ImageName;
            }
            
            int length = identifiedNames.Length;
            int index = 0;

            for (int i = 0; i < length; i++)
            {
                for (int j = 0; j < length; j++)
                {
                    if (i != j)
                    {
                        if (identifiedNames[i] == identifiedNames[j])
                        {
                            identifiedNames[i] += index.ToString();
                            index++;
                            // length is reset to the array length, which stays the same, so the
                            // loop bounds do not change during the pass.
                            length = identifiedNames.Length;
                        }
                    }
                }
            }
                

            return identifiedNames;
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        #endregion

        #region Edit sub-menu

        /// <summary>
        /// With a canvas in front and the panel visible, Undo and Redo get the canvas's action text
        /// ("Undo Move", or just "Undo" when the text is empty) and are enabled from CanUndo and
        /// CanRedo, while the other items keep their state. Otherwise every Edit item is disabled
        /// until the drop-down closes.
        /// </summary>
        private void editToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            if (this.mainDockPanel.Visible && this.FrontmostWorkflowEditor != null)
            {
                string undoText = this.FrontmostWorkflowEditor.ObjectCanvas.UndoText;
                if (string.IsNullOrEmpty(undoText))
                {
                    this.undoToolStripMenuItem.Text = "Undo";
                }
                else
                {
                    this.undoToolStripMenuItem.Text = "Undo " + undoText;
                }

                string redoText = this.FrontmostWorkflowEditor.ObjectCanvas.RedoText;
                if (string.IsNullOrEmpty(redoText))
                {
                    this.redoToolStripMenuItem.Text = "Redo";
                }
                else
                {
                    this.redoToolStripMenuItem.Text = "Redo " + redoText;
                }
                this.undoToolStripMenuItem.Enabled = this.FrontmostWorkflowEditor.ObjectCanvas.CanUndo;
                this.redoToolStripMenuItem.Enabled = this.FrontmostWorkflowEditor.ObjectCanvas.CanRedo;
            }
            else
            {
                foreach (var item in this.editToolStripMenuItem.DropDownItems.Cast<ToolStripItem>().OfType<ToolStripMenuItem>())
                {
                    item.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Re-enables every Edit item on closing so their shortcuts still work for text boxes and
        /// other focused controls while the menu is closed.
        /// </summary>
        private void editToolStripMenuItem_DropDownClosed(object sender, EventArgs e)
        {
            foreach (var item in this.editToolStripMenuItem.DropDownItems.Cast<ToolStripItem>().OfType<ToolStripMenuItem>())
            {
                item.Enabled = true;
            }
        }

        /// <summary>
        /// Acts on whatever control actually has focus and not only on the frontmost canvas, so
        /// Ctrl+Z undoes typing in a text box too; other focused controls are ignored.
        /// </summary>
        private void undoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var focusedControl = FindFocusedControl(this);

            if (focusedControl is ObjectCanvas)
            {
                ((ObjectCanvas)focusedControl).Undo();
            }
            else if (focusedControl is TextBoxBase)
            {
                ((TextBoxBase)focusedControl).Undo();
            }
        }

        private void redoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Unlike Undo, Redo always targets the frontmost canvas, whatever control has focus.
            this.FrontmostWorkflowEditor?.ObjectCanvas.Redo();
        }


        /// <summary>
        /// On a canvas, the selected text of its in-place editor is copied when text is being
        /// edited; otherwise the selected items are copied through WorkflowModelControl. The `true`
        /// argument keeps the text on the clipboard after the application exits. Text boxes use
        /// their own Copy, and other controls are ignored.
        /// </summary>
        private void copyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var focusedControl = FindFocusedControl(this);

            if (focusedControl is ObjectCanvas canvas)
            {
                if (canvas.IsEditingText)
                {
                    Clipboard.SetDataObject(canvas.GetTextBox.SelectedText, true);
                }
                else
                {
                    WorkflowModelControl.CopyItemsToClipBoard(canvas);
                }

                return;
            }

            if (focusedControl is TextBoxBase)
            {
                (focusedControl as TextBoxBase).Copy();
            }
        }

        /// <summary>
        /// Pastes items only into an editable canvas, so a read-only workflow is left unchanged;
        /// text boxes use their own Paste.
        /// </summary>
        private void pasteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var focusedControl = FindFocusedControl(this);

            if (focusedControl is ObjectCanvas)
            {
                var canvas = focusedControl as ObjectCanvas;

                if (canvas.IsEditable)
                {
                    WorkflowModelControl.PasteFromClipBoard(canvas);
                }
            }
            else if (focusedControl is TextBoxBase)
            {
                (focusedControl as TextBoxBase).Paste();
            }
        }

        /// <summary>
        /// Walks the ActiveControl chain down through nested container controls and returns the
        /// innermost active control, or the starting control if it is not a container.
        /// </summary>
        private static Control FindFocusedControl(Control control)
        {
            for (var container = control as IContainerControl; container != null; container = control as IContainerControl)
            {
                control = container.ActiveControl;
            }
            return control;
        }

        private void selectAllMenuItem_Click(object sender, EventArgs e)
        {
            if (this.FrontmostWorkflowEditor == null)
            {
                return;
            }

            WorkflowModelControl.SelectAll(this.FrontmostWorkflowEditor.ObjectCanvas);
        }

        private void searchInCodeToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }
        #endregion

        #region View sub-menu

        /// <summary>
        /// Disables all View items when no canvas is in front or the panel is hidden. Otherwise
        /// Zoom In is enabled below a view scale of 2.5 and Zoom Out above 0.5, so at exactly 2.5
        /// only Zoom Out is offered. The panel items depend only on the dock panel being visible.
        /// </summary>
        private void viewToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            if (this.FrontmostWorkflowEditor == null || !this.mainDockPanel.Visible)
            {
                foreach (var item in this.viewToolStripMenuItem.DropDownItems.Cast<ToolStripItem>().OfType<ToolStripMenuItem>())
                {
                    item.Enabled = false;
                }
            }
            else
            {
                this.ZoomInToolStripMenuItem.Enabled = this.FrontmostWorkflowEditor.ObjectCanvas.ViewScale < 2.5f;
                this.ZoomOutToolStripMenuItem.Enabled = this.FrontmostWorkflowEditor.ObjectCanvas.ViewScale > 0.5f;
            }
            hidePanelsToolStripMenuItem.Enabled = mainDockPanel.Visible;
            resetPanelLayoutToolStripMenuItem.Enabled = mainDockPanel.Visible;
        }

        private void viewToolStripMenuItem_DropDownClosed(object sender, EventArgs e)
        {
            foreach (var item in this.viewToolStripMenuItem.DropDownItems.Cast<ToolStripItem>().OfType<ToolStripMenuItem>())
            {
                item.Enabled = true;
            }
        }

        private void ZoomInModeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var currentEditor = this.FrontmostWorkflowEditor;
            if (currentEditor == null)
            {
                return;
            }

            // Converts the canvas's top-left workspace point to control coordinates and adds half
            // the canvas width and height, so the zoom is centred on the middle of the visible
            // canvas. For a 800x600 canvas whose view corner maps to (0, 0), the anchor is (400,
            // 300).
            var controlLocation = currentEditor.ObjectCanvas.ScreenPointAtWorkspacePoint(new PointF(currentEditor.ObjectCanvas.ViewLeft, currentEditor.ObjectCanvas.ViewTop));
            currentEditor.ObjectCanvas.ZoomIn(new Point(controlLocation.X + (int)(currentEditor.ObjectCanvas.Width / 2f), controlLocation.Y + (int)(currentEditor.ObjectCanvas.Height / 2f)));
        }

        private void ZoomOutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var currentEditor = this.FrontmostWorkflowEditor;
            if (currentEditor == null)
            {
                return;
            }

            var controlLocation = currentEditor.ObjectCanvas.ScreenPointAtWorkspacePoint(new PointF(currentEditor.ObjectCanvas.ViewLeft, currentEditor.ObjectCanvas.ViewTop));
            currentEditor.ObjectCanvas.ZoomOut(new Point(controlLocation.X + (int)(currentEditor.ObjectCanvas.Width / 2f), controlLocation.Y + (int)(currentEditor.ObjectCanvas.Height / 2f)));
        }

        /// <summary>
        /// Passes the current flag to ShowHideSidePanels, then sets the caption for the next click
        /// and flips the flag. From the initial false: the first click passes false and shows "Show
        /// panels", and the next passes true and shows "Hide panels" again.
        /// </summary>
        private void ShowHidePanelsMenuItem_Click(object sender, EventArgs e)
        {
            workflowArea.ShowHideSidePanels(sidePanelsVisible);
            hidePanelsToolStripMenuItem.Text = sidePanelsVisible ? "Hide panels" : "Show panels";
            sidePanelsVisible = !sidePanelsVisible;
        }

        #endregion

        #region Server, Debug and Tools sub-menus

        /// <summary>
        /// Every Workflow item needs a canvas in front and a visible dock panel; they are all
        /// re-enabled on closing so F5 keeps working.
        /// </summary>
        private void serverToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            foreach (var item in this.serverToolStripMenuItem.DropDownItems.Cast<ToolStripItem>().OfType<ToolStripMenuItem>())
            {
                item.Enabled = this.FrontmostWorkflowEditor != null && this.mainDockPanel.Visible;
                
            }
        }

        private void serverToolStripMenuItem_DropDownClosed(object sender, EventArgs e)
        {
            foreach (var item in this.serverToolStripMenuItem.DropDownItems.Cast<ToolStripItem>().OfType<ToolStripMenuItem>())
            {
                item.Enabled = true;
            }
        }

        private void checkForErrorsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The empty continuation, which runs only on fault, observes any exception from the
            // error update so it is not left unobserved.
            this.FrontmostWorkflowEditor?.UpdateErrorList(true).ContinueWith(t => { }, TaskContinuationOptions.OnlyOnFaulted);
        }

        private void viewUserManualToolStripMenuItem_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start("https://docs.product-vendor.example/flow-connect");
        }

        private void viewJiraSupportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start("https://support.product-vendor.example/servicedesk/customer/portals");
        }

        private void viewYoutubeVideosToolStripMenuItem_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start("https://youtube.com/user/ProductVendorChannel/videos");
        }
        /// <summary>
        /// Uses the Win32 focus handle rather than the ActiveControl chain; Control.FromHandle
        /// gives null when the focused window is not a WinForms control, and so does a zero handle.
        /// </summary>
        private Control GetFocusedControl()
        {
            Control control = null;

            var handle = GetFocus();

            if (handle != IntPtr.Zero)
                control = Control.FromHandle(handle);

            return control;
        }

        private void aboutElbeRixFlowToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Finds the canvas dockable whose WorkflowEditor is the given editor among all dock panel
        /// contents, returning null when there is none.
        /// </summary>
        private FlowCanvasDockable GetTabStripItemOrNull(WorkflowModelControl editor)
        {
            return this.mainDockPanel.Contents.OfType<FlowCanvasDockable>().FirstOrDefault(t => t.WorkflowEditor == editor);
        }

        /// <summary>
        /// Sets the static canvas label limits before the base OnLoad raises Load, and skips the
        /// icon and WorkflowArea.Setup in design mode. Because base.OnLoad comes last,
        /// MainForm_Load and its license check run after Setup.
        /// </summary>
        protected override void OnLoad(EventArgs loadArgs)
        {
            ObjectCanvas.MaxTextLabelSize = new SizeF(120, 22);
            // The width is taken from the canvas limit just set (120); the height is 0.
            TextLabelItem.MaximumSize = new Size((int)ObjectCanvas.MaxTextLabelSize.Width, 0);
            if (!DesignMode)
            {
                Icon = Resources.elberix;
                ShowIcon = true;

                workflowArea.Setup();
            }

            base.OnLoad(loadArgs);
        }

        private void CurrentShowLogin(object sender, EventArgs e)
        {
            ShowLogin?.Invoke(this, e);
        }

        private async void publicVariablesToolStripMenuItem_Click(object sender, EventArgs e)
        {

        }

        private void importToServerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            workflowArea.ImportToServer(_apiClient, _connectorApiClient);
        }

        private async void newServerObjectMenuItem_Click(object sender, EventArgs e)
        {
 
        }

        /// <summary>
        /// Stops the timer while the update runs, so ticks cannot overlap, then sets the next
        /// interval to 30 s for each whole second the update took, clamped between 1 and 120
        /// seconds. An update under one second gives 30 s, one of 5 s gives 150 s, and one of 120 s
        /// or more gives an hour.
        /// </summary>
        private void updateTimer_Tick(object sender, EventArgs e)
        {
            this.Invoke(new Action(async () =>
            {
                updateTimer.Stop();
                var startTick = DateTime.Now.Ticks;
                if (mainDockPanel.Visible)
                {
                    // Only polls while the dock panel is visible; a hidden panel still restarts
                    // the timer with the 30-second minimum.
                    await workflowArea.UpdateContentAndSubscriptionStatus();
                }

                var elapsedSeconds = (DateTime.Now.Ticks - startTick) / TimeSpan.TicksPerSecond;
                updateTimer.Interval = (int)(Math.Min(120L, Math.Max(elapsedSeconds, 1L)) * 30000L);
                updateTimer.Start();
            }));
        }

        /// <summary>
        /// Closes the debugger and marks the logout before ending the token and the session, so
        /// whatever reacts to the session ending can see that this was a sign-out.
        /// </summary>
        private void logOutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            workflowArea.CloseDebugger();
            logout = true;
            _tokenProvider.Logout();
            SessionHandler.Current.EndSession();
        }

        private async void exportToFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            await workflowArea.ExportToFile();
        }

        /// <summary>
        /// Open variable editor 
        /// </summary>

        private void outputVariablesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            workflowArea.EditOutputVariables();

        }
        private void connectorsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            workflowArea.EditConnectors();
        }

        private void resetPanelLayoutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (File.Exists(layoutSettingsFilePath))
            {
                File.Delete(layoutSettingsFilePath);
            }
            workflowArea.Reset();
        }

        private void flowCommunityToolStripMenuItem_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start("https://forum.product-vendor.example/c/flow-connect/5");
        }

        private void customConnectorManagerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (var form = new CustomConnectorsForm())
            {
                form.ShowDialog();
            }
        }

        /// <summary>
        /// GetPublicUsers returns an already completed task, so .Result does not block here. The
        /// dialog is bound to a configuration holding the last used web client URL, an empty public
        /// user and the profile list.
        /// </summary>
        private void generatePortalLinkToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var profiles = GetPublicUsers().Result;
            using (var form = new GeneratePortalLinkForm())
            {
                IGenerateLinkConfiguration configuration = new PortalGenerateLinkConfiguration()
                {
                    WebClientUrl = UserSettings.Instance.PreviousWebClientUrl,
                    PublicUser = string.Empty
                };

                form.Bind(configuration, profiles);
                form.ShowDialog();
            }
        }

        /// <summary>
        /// Returns an already completed task with an empty profile list.
        /// </summary>
        private Task<IEnumerable<SharedUserProfile>> GetPublicUsers()
        {
            return Task.FromResult(Enumerable.Empty<SharedUserProfile>());
        }

        
        public void OnServerContentLoadedEnqueue(Action action)
        {
            workflowArea.OnServerContentLoadedEnqueue(action);
        }

        public async Task RefreshServerContentAsync()
        {
            await workflowArea.RefreshServerContentAsync();
        }

        #endregion

        /// <summary>
        /// Binds the frontmost workflow's type, app reference, SQLite table flag and the two
        /// user-navigation flags to the options dialog; the dialog is editable only when the editor
        /// is. On OK only the three flags are written back, and the editor is marked dirty so the
        /// change can be saved.
        /// </summary>
        private void runtimeOptionsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var editor = FrontmostWorkflowEditor;
            if (editor == null)
            {
                return;
            }

            using (var form = new ExecutionOptionsForm())
            {
                // Makes the canvas dockable the dialog's owner when it is the editor's direct
                // parent; otherwise the dialog has no owner set.
                if (editor.Parent is FlowCanvasDockable)
                {
                    form.Owner = ((FlowCanvasDockable)editor.Parent);
                }
                form.Bind(editor.WorkflowHeader.Properties.Type, workflowArea.CurrentTab.AppReference, editor.WorkflowHeader.UseSQLiteTables, editor.WorkflowHeader.Properties.PreventUserGoBack, editor.WorkflowHeader.Properties.PreventUserToPause);
                form.SetEditable(editor.IsEditable);
                if (form.ShowDialog() == DialogResult.OK)
                {
                    editor.WorkflowHeader.UseSQLiteTables = form.UseSQLiteTables;
                    editor.WorkflowHeader.Properties.PreventUserGoBack = form.PreventUserGoBack;
                    editor.WorkflowHeader.Properties.PreventUserToPause = form.PreventUserToPause;                    
                    editor.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// The menu item starts checked and toggles on click, so runtime evaluation is on until the
        /// user unchecks it.
        /// </summary>
        private void workflowProblemEvaluationToolStripMenuItem_CheckedChanged(object sender, EventArgs e)
        {
            workflowArea.SetRuntimeEvaluation(workflowProblemEvaluationToolStripMenuItem.Checked);
        }

        /// <summary>
        /// Hooked to the Load event in InitializeComponent; runs the license check asynchronously
        /// once the form has loaded.
        /// </summary>
        private async void MainForm_Load(object sender, EventArgs e)
        {
            await LicenseViolationsCheckerService.Instance.CheckLicenseAndShowViolations();
        }

        internal void ShowWelcomeTab()
        {
            // Opens a new welcome page for the current installation as a document tab in the dock
            // panel.
            new WelcomeDockable(_installationChoice.Read()).Show(mainDockPanel, WeifenLuo.WinFormsUI.Docking.DockState.Document);
        }

        private async void importIntoApplicationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            await workflowArea.ImportIntoApplication();
        }

        private void flowScriptPlaygroundToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Opens a non-modal playground window that shares this form's token provider.
            new PlaygroundForm(this) { TokenProvider = _tokenProvider }.Show();
        }

        private void changeInstallationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ChangeInstallation();
        }

        /// <summary>
        /// Refuses while any workflow editor is open. Otherwise it shows the chooser preset to the
        /// current installation, saves the new choice, and restarts: it ends the application
        /// through Application's non-public static ExitInternal method, found by reflection, then
        /// starts the same executable again. Cancelling the dialog leaves the choice unchanged.
        /// </summary>
        private void ChangeInstallation()
        {
 
            if (workflowArea.OpenWorkflowEditors.Any())
            {
                MessageBox.Show("You must close all open applications before changing installation.");
                return;
            }

            using (var form = new ChooseInstallationForm
                   {
                       Installation = _installationChoice.Read()
                   })
            {
                if (form.ShowDialog() != DialogResult.OK)
                {
                    return;
                }

                _installationChoice.Write(form.Installation);

                // Reuses the current process's StartInfo object and only sets its file name to the
                // running executable.
                var processStartInfo = Process.GetCurrentProcess().StartInfo;
                processStartInfo.FileName = Application.ExecutablePath;

                typeof(Application).GetMethod(
                    "ExitInternal",
                    BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);

                Process.Start(processStartInfo);
            }
        }

        /// <summary>
        /// Builds the caption from the assembly version; any installation other than Live is
        /// prefixed with its name in upper case inside brackets, so that environment is visible in
        /// the title bar.
        /// </summary>
        private void SetWindowTitle()
        {
            var version = AssemblyUtil.GetAssemblyVersion(typeof(Program)).ToVersion();
            var title = $"Elberix Flow Connect {version}";

            var installation = _installationChoice.Read();
            if (installation != Installation.Live)
            {
                title = $"[{installation.ToString().ToUpper()}] {title}";
            }

            Text = title;
        }

        /// <summary>
        /// Picks the installer download host by installation: Live gets the public host, and every
        /// other installation gets the development host.
        /// </summary>
        private string GetClientDownloadUrl(Installation installation)
        {
            return $"https://{(installation == Installation.Live ? "public.product-vendor.example" : "trunk.public.product-vendor-dev.example")}/public-storage/client-cloud-installers/Flow%20Connect%20-%20Windows%20Client.exe";
        }

        private void phrasebookToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var editor = FrontmostWorkflowEditor;
            if (editor == null)
            {
                return;
            }

            // Binds the frontmost editor's translation container to the phrasebook dialog and
            // shows it modally; it does nothing without a canvas in front.
            using (var form = new PhrasebookForm())
            {
                form.Bind(editor.TranslationContainer);
                form.ShowDialog();
            }
        }

        /// <summary>
        /// Disposes the designer container, which owns the update timer, before the base form
        /// disposes its controls.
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
        /// Creates the menu strip, dock panel and update timer. The timer starts enabled at 30000
        /// ms. Several items start hidden, including New, Export to file, Search in Code, Run, the
        /// Debug menu, Change Installation and two other Tools items. KeyPreview lets the form see
        /// keys before its controls do. The form's own Load event is wired to MainForm_Load.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            updateTimer = new System.Windows.Forms.Timer(components);
            mainDockPanel = new WeifenLuo.WinFormsUI.Docking.DockPanel();
            panel2 = new System.Windows.Forms.Panel();
            menuStrip1 = new System.Windows.Forms.MenuStrip();
            fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            newToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            closeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            saveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            commitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            exportToFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            importIntoApplicationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            importToServerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            exportAsPDFToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            exportAsPDFprintToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            exportAsPictureToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
            logOutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            ZoomInToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            ZoomOutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            hidePanelsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            resetPanelLayoutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            undoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            redoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            toolStripMenuItem5 = new System.Windows.Forms.ToolStripSeparator();
            copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            pasteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            selectAllMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
            searchInCodeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            serverToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            publicVariablesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            outputVariablesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            connectorsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            phrasebookToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            runtimeOptionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            toolStripMenuItem9 = new System.Windows.Forms.ToolStripSeparator();
            checkForErrorsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            workflowProblemEvaluationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            runToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            debugToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            regenerateChecksumToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            toolsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            customConnectorManagerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            generatePortalLinkToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            flowScriptPlaygroundToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            changeInstallationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            flowCommunityToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            viewUserManualToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            viewJiraSupportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            viewYoutubeVideosToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            toolStripMenuItem6 = new System.Windows.Forms.ToolStripSeparator();
            aboutElbeRixFlowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            panel2.SuspendLayout();
            menuStrip1.SuspendLayout();
            SuspendLayout();
            // 
            // updateTimer
            // 
            updateTimer.Enabled = true;
            updateTimer.Interval = 30000;
            updateTimer.Tick += updateTimer_Tick;
            // 
            // mainDockPanel
            // 
            mainDockPanel.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
            mainDockPanel.BackgroundImageLayout = ImageLayout.Center;
            mainDockPanel.DockBackColor = Color.White;
            mainDockPanel.DockBottomPortion = 0.15D;
            mainDockPanel.DockLeftPortion = 0.15D;
            mainDockPanel.DockRightPortion = 0.15D;
            mainDockPanel.DockTopPortion = 0.15D;
            mainDockPanel.Location = new Point(0, 24);
            mainDockPanel.Margin = new Padding(3, 0, 3, 3);
            mainDockPanel.Name = "mainDockPanel";
            mainDockPanel.Size = new Size(1041, 568);
            mainDockPanel.TabIndex = 8;
            // 
            // panel2
            // 
            panel2.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            panel2.Controls.Add(menuStrip1);
            panel2.Location = new Point(0, 0);
            panel2.Margin = new Padding(0);
            panel2.Name = "panel2";
            panel2.Size = new Size(1041, 24);
            panel2.TabIndex = 14;
            // 
            // menuStrip1
            // 
            menuStrip1.BackColor = Color.White;
            menuStrip1.Dock = DockStyle.Fill;
            menuStrip1.ImageScalingSize = new Size(20, 20);
            menuStrip1.Items.AddRange(new ToolStripItem[] { fileToolStripMenuItem, viewToolStripMenuItem, editToolStripMenuItem, serverToolStripMenuItem, debugToolStripMenuItem, toolsToolStripMenuItem, helpToolStripMenuItem });
            menuStrip1.Location = new Point(0, 0);
            menuStrip1.Name = "menuStrip1";
            menuStrip1.Size = new Size(1041, 24);
            menuStrip1.TabIndex = 7;
            menuStrip1.Text = "menu";
            // 
            // fileToolStripMenuItem
            // 
            fileToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { newToolStripMenuItem, toolStripMenuItem1, closeToolStripMenuItem, toolStripMenuItem2, saveToolStripMenuItem, commitToolStripMenuItem, exportToFileToolStripMenuItem, importIntoApplicationToolStripMenuItem, importToServerToolStripMenuItem, toolStripSeparator2, exportAsPDFToolStripMenuItem, exportAsPDFprintToolStripMenuItem, exportAsPictureToolStripMenuItem, toolStripMenuItem4, logOutToolStripMenuItem, exitToolStripMenuItem });
            fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            fileToolStripMenuItem.Size = new Size(37, 20);
            fileToolStripMenuItem.Text = "File";
            fileToolStripMenuItem.DropDownClosed += fileToolStripMenuItem_DropDownClosed;
            fileToolStripMenuItem.DropDownOpening += fileToolStripMenuItem_DropDownOpening;
            // 
            // newToolStripMenuItem
            // 
            newToolStripMenuItem.Name = "newToolStripMenuItem";
            newToolStripMenuItem.ShortcutKeys = Keys.N | Keys.Control;
            newToolStripMenuItem.Size = new Size(207, 22);
            newToolStripMenuItem.Text = "New";
            newToolStripMenuItem.Visible = false;
            newToolStripMenuItem.Click += newServerObjectMenuItem_Click;
            // 
            // toolStripMenuItem1
            // 
            toolStripMenuItem1.Name = "toolStripMenuItem1";
            toolStripMenuItem1.Size = new Size(204, 6);
            toolStripMenuItem1.Visible = false;
            // 
            // closeToolStripMenuItem
            // 
            closeToolStripMenuItem.Name = "closeToolStripMenuItem";
            closeToolStripMenuItem.ShortcutKeys = Keys.W | Keys.Control;
            closeToolStripMenuItem.Size = new Size(207, 22);
            closeToolStripMenuItem.Text = "Close";
            closeToolStripMenuItem.Click += closeToolStripMenuItem_Click;
            // 
            // toolStripMenuItem2
            // 
            toolStripMenuItem2.Name = "toolStripMenuItem2";
            toolStripMenuItem2.Size = new Size(204, 6);
            // 
            // saveToolStripMenuItem
            // 
            saveToolStripMenuItem.Name = "saveToolStripMenuItem";
            saveToolStripMenuItem.ShortcutKeys = Keys.S | Keys.Control;
            saveToolStripMenuItem.Size = new Size(207, 22);
            saveToolStripMenuItem.Text = "Save";
            saveToolStripMenuItem.Click += saveToolStripMenuItem_Click;
            // 
            // commitToolStripMenuItem
            // 
            commitToolStripMenuItem.Name = "commitToolStripMenuItem";
            commitToolStripMenuItem.ShortcutKeys = Keys.K | Keys.Control;
            commitToolStripMenuItem.Size = new Size(207, 22);
            commitToolStripMenuItem.Text = "Commit...";
            commitToolStripMenuItem.Click += commitToolStripMenuItem_Click;
            // 
            // exportToFileToolStripMenuItem
            // 
            exportToFileToolStripMenuItem.Name = "exportToFileToolStripMenuItem";
            exportToFileToolStripMenuItem.Size = new Size(207, 22);
            exportToFileToolStripMenuItem.Text = "Export to file...";
            exportToFileToolStripMenuItem.Visible = false;
            exportToFileToolStripMenuItem.Click += exportToFileToolStripMenuItem_Click;
            // 
            // importIntoApplicationToolStripMenuItem
            // 
            importIntoApplicationToolStripMenuItem.Name = "importIntoApplicationToolStripMenuItem";
            importIntoApplicationToolStripMenuItem.Size = new Size(207, 22);
            importIntoApplicationToolStripMenuItem.Text = "Import into Application...";
            importIntoApplicationToolStripMenuItem.Click += importIntoApplicationToolStripMenuItem_Click;
            // 
            // importToServerToolStripMenuItem
            // 
            importToServerToolStripMenuItem.Name = "importToServerToolStripMenuItem";
            importToServerToolStripMenuItem.Size = new Size(207, 22);
            importToServerToolStripMenuItem.Text = "Import Archive...";
            importToServerToolStripMenuItem.Click += importToServerToolStripMenuItem_Click;
            // 
            // toolStripSeparator2
            // 
            toolStripSeparator2.Name = "toolStripSeparator2";
            toolStripSeparator2.Size = new Size(204, 6);
            // 
            // exportAsPDFToolStripMenuItem
            // 
            exportAsPDFToolStripMenuItem.Name = "exportAsPDFToolStripMenuItem";
            exportAsPDFToolStripMenuItem.Size = new Size(207, 22);
            exportAsPDFToolStripMenuItem.Text = "Export as PDF...";
            exportAsPDFToolStripMenuItem.Click += exportAsPDFToolStripMenuItem_Click;
            // 
            // exportAsPDFprintToolStripMenuItem
            // 
            exportAsPDFprintToolStripMenuItem.Name = "exportAsPDFprintToolStripMenuItem";
            exportAsPDFprintToolStripMenuItem.Size = new Size(207, 22);
            exportAsPDFprintToolStripMenuItem.Text = "Export as PDF (print)..";
            exportAsPDFprintToolStripMenuItem.Click += ExportAsPDFPrintFriendlyToolStripMenuItem_Click;
            // 
            // exportAsPictureToolStripMenuItem
            // 
            exportAsPictureToolStripMenuItem.Name = "exportAsPictureToolStripMenuItem";
            exportAsPictureToolStripMenuItem.Size = new Size(207, 22);
            exportAsPictureToolStripMenuItem.Text = "Export as Picture...";
            exportAsPictureToolStripMenuItem.Click += ExportAsPictureToolStripMenuItem_Click;
            // 
            // toolStripMenuItem4
            // 
            toolStripMenuItem4.Name = "toolStripMenuItem4";
            toolStripMenuItem4.Size = new Size(204, 6);
            // 
            // logOutToolStripMenuItem
            // 
            logOutToolStripMenuItem.Name = "logOutToolStripMenuItem";
            logOutToolStripMenuItem.Size = new Size(207, 22);
            logOutToolStripMenuItem.Text = "Sign out";
            logOutToolStripMenuItem.Click += logOutToolStripMenuItem_Click;
            // 
            // exitToolStripMenuItem
            // 
            exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            exitToolStripMenuItem.ShortcutKeys = Keys.F4 | Keys.Alt;
            exitToolStripMenuItem.Size = new Size(207, 22);
            exitToolStripMenuItem.Text = "Exit";
            exitToolStripMenuItem.Click += exitToolStripMenuItem_Click;
            // 
            // viewToolStripMenuItem
            // 
            viewToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { ZoomInToolStripMenuItem, ZoomOutToolStripMenuItem, hidePanelsToolStripMenuItem, resetPanelLayoutToolStripMenuItem });
            viewToolStripMenuItem.Name = "viewToolStripMenuItem";
            viewToolStripMenuItem.Size = new Size(44, 20);
            viewToolStripMenuItem.Text = "View";
            viewToolStripMenuItem.DropDownClosed += viewToolStripMenuItem_DropDownClosed;
            viewToolStripMenuItem.DropDownOpening += viewToolStripMenuItem_DropDownOpening;
            // 
            // ZoomInToolStripMenuItem
            // 
            ZoomInToolStripMenuItem.Name = "ZoomInToolStripMenuItem";
            ZoomInToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl+ +";
            ZoomInToolStripMenuItem.ShortcutKeys = ((Keys)((((((Keys.LButton | Keys.RButton) | Keys.Back) | Keys.ShiftKey) | Keys.Space)
                        | Keys.F17) | Keys.Control));
            ZoomInToolStripMenuItem.Size = new Size(173, 22);
            ZoomInToolStripMenuItem.Text = "Zoom In";
            ZoomInToolStripMenuItem.Click += ZoomInModeToolStripMenuItem_Click;
            // 
            // ZoomOutToolStripMenuItem
            // 
            ZoomOutToolStripMenuItem.Name = "ZoomOutToolStripMenuItem";
            ZoomOutToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl+ -";
            ZoomOutToolStripMenuItem.ShortcutKeys = ((Keys)((((((Keys.LButton | Keys.MButton) | Keys.Back) | Keys.ShiftKey) | Keys.Space)
                        | Keys.F17) | Keys.Control));
            ZoomOutToolStripMenuItem.Size = new Size(173, 22);
            ZoomOutToolStripMenuItem.Text = "Zoom Out";
            ZoomOutToolStripMenuItem.Click += ZoomOutToolStripMenuItem_Click;
            // 
            // hidePanelsToolStripMenuItem
            // 
            hidePanelsToolStripMenuItem.Name = "hidePanelsToolStripMenuItem";
            hidePanelsToolStripMenuItem.Size = new Size(173, 22);
            hidePanelsToolStripMenuItem.Text = "Hide panels";
            hidePanelsToolStripMenuItem.Click += ShowHidePanelsMenuItem_Click;
            // 
            // resetPanelLayoutToolStripMenuItem
            // 
            resetPanelLayoutToolStripMenuItem.Name = "resetPanelLayoutToolStripMenuItem";
            resetPanelLayoutToolStripMenuItem.Size = new Size(173, 22);
            resetPanelLayoutToolStripMenuItem.Text = "Reset Panel Layout";
            resetPanelLayoutToolStripMenuItem.Click += resetPanelLayoutToolStripMenuItem_Click;
            // 
            // editToolStripMenuItem
            // 
            editToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { undoToolStripMenuItem, redoToolStripMenuItem, toolStripMenuItem5, copyToolStripMenuItem, pasteToolStripMenuItem, selectAllMenuItem, toolStripMenuItem3, searchInCodeToolStripMenuItem });
            editToolStripMenuItem.Name = "editToolStripMenuItem";
            editToolStripMenuItem.Size = new Size(39, 20);
            editToolStripMenuItem.Text = "Edit";
            editToolStripMenuItem.DropDownClosed += editToolStripMenuItem_DropDownClosed;
            editToolStripMenuItem.DropDownOpening += editToolStripMenuItem_DropDownOpening;
            // 
            // undoToolStripMenuItem
            // 
            undoToolStripMenuItem.Name = "undoToolStripMenuItem";
            undoToolStripMenuItem.ShortcutKeys = Keys.Z | Keys.Control;
            undoToolStripMenuItem.Size = new Size(202, 22);
            undoToolStripMenuItem.Text = "Undo";
            undoToolStripMenuItem.Click += undoToolStripMenuItem_Click;
            // 
            // redoToolStripMenuItem
            // 
            redoToolStripMenuItem.Name = "redoToolStripMenuItem";
            redoToolStripMenuItem.ShortcutKeys = Keys.Y | Keys.Control;
            redoToolStripMenuItem.Size = new Size(202, 22);
            redoToolStripMenuItem.Text = "Redo";
            redoToolStripMenuItem.Click += redoToolStripMenuItem_Click;
            // 
            // toolStripMenuItem5
            // 
            toolStripMenuItem5.Name = "toolStripMenuItem5";
            toolStripMenuItem5.Size = new Size(199, 6);
            // 
            // copyToolStripMenuItem
            // 
            copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            copyToolStripMenuItem.ShortcutKeys = Keys.C | Keys.Control;
            copyToolStripMenuItem.Size = new Size(202, 22);
            copyToolStripMenuItem.Text = "Copy";
            copyToolStripMenuItem.Click += copyToolStripMenuItem_Click;
            // 
            // pasteToolStripMenuItem
            // 
            pasteToolStripMenuItem.Name = "pasteToolStripMenuItem";
            pasteToolStripMenuItem.ShortcutKeys = Keys.V | Keys.Control;
            pasteToolStripMenuItem.Size = new Size(202, 22);
            pasteToolStripMenuItem.Text = "Paste";
            pasteToolStripMenuItem.Click += pasteToolStripMenuItem_Click;
            // 
            // selectAllMenuItem
            // 
            selectAllMenuItem.Name = "selectAllMenuItem";
            selectAllMenuItem.ShortcutKeys = Keys.A | Keys.Control;
            selectAllMenuItem.Size = new Size(202, 22);
            selectAllMenuItem.Text = "Select All";
            selectAllMenuItem.Click += selectAllMenuItem_Click;
            // 
            // toolStripMenuItem3
            // 
            toolStripMenuItem3.Name = "toolStripMenuItem3";
            toolStripMenuItem3.Size = new Size(199, 6);
            toolStripMenuItem3.Visible = false;
            // 
            // searchInCodeToolStripMenuItem
            // 
            searchInCodeToolStripMenuItem.Name = "searchInCodeToolStripMenuItem";
            searchInCodeToolStripMenuItem.ShortcutKeys = Keys.F | Keys.Control;
            searchInCodeToolStripMenuItem.Size = new Size(202, 22);
            searchInCodeToolStripMenuItem.Text = "Search in Code...";
            searchInCodeToolStripMenuItem.Visible = false;
            searchInCodeToolStripMenuItem.Click += searchInCodeToolStripMenuItem_Click;
            // 
            // serverToolStripMenuItem
            // 
            serverToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { publicVariablesToolStripMenuItem, outputVariablesToolStripMenuItem, connectorsToolStripMenuItem, phrasebookToolStripMenuItem, runtimeOptionsToolStripMenuItem, toolStripMenuItem9, checkForErrorsToolStripMenuItem, workflowProblemEvaluationToolStripMenuItem, runToolStripMenuItem });
            serverToolStripMenuItem.Name = "serverToolStripMenuItem";
            serverToolStripMenuItem.Size = new Size(70, 20);
            serverToolStripMenuItem.Text = "Workflow";
            serverToolStripMenuItem.DropDownClosed += serverToolStripMenuItem_DropDownClosed;
            serverToolStripMenuItem.DropDownOpening += serverToolStripMenuItem_DropDownOpening;
            // 
            // publicVariablesToolStripMenuItem
            // 
            publicVariablesToolStripMenuItem.Name = "publicVariablesToolStripMenuItem";
            publicVariablesToolStripMenuItem.Size = new Size(231, 22);
            publicVariablesToolStripMenuItem.Text = "Public Variables...";
            publicVariablesToolStripMenuItem.Click += publicVariablesToolStripMenuItem_Click;
            // 
            // outputVariablesToolStripMenuItem
            // 
            outputVariablesToolStripMenuItem.Name = "outputVariablesToolStripMenuItem";
            outputVariablesToolStripMenuItem.Size = new Size(231, 22);
            outputVariablesToolStripMenuItem.Text = "Output Variables...";
            outputVariablesToolStripMenuItem.Click += outputVariablesToolStripMenuItem_Click;
            // 
            // connectorsToolStripMenuItem
            // 
            connectorsToolStripMenuItem.Name = "connectorsToolStripMenuItem";
            connectorsToolStripMenuItem.Size = new Size(231, 22);
            connectorsToolStripMenuItem.Text = "Connectors...";
            connectorsToolStripMenuItem.Click += connectorsToolStripMenuItem_Click;
            // 
            // phrasebookToolStripMenuItem
            // 
            phrasebookToolStripMenuItem.Name = "phrasebookToolStripMenuItem";
            phrasebookToolStripMenuItem.Size = new Size(231, 22);
            phrasebookToolStripMenuItem.Text = "Phrasebook...";
            phrasebookToolStripMenuItem.Click += phrasebookToolStripMenuItem_Click;
            // 
            // runtimeOptionsToolStripMenuItem
            // 
            runtimeOptionsToolStripMenuItem.Name = "runtimeOptionsToolStripMenuItem";
            runtimeOptionsToolStripMenuItem.Size = new Size(231, 22);
            runtimeOptionsToolStripMenuItem.Text = "Runtime Options...";
            runtimeOptionsToolStripMenuItem.Click += runtimeOptionsToolStripMenuItem_Click;
            // 
            // toolStripMenuItem9
            // 
            toolStripMenuItem9.Name = "toolStripMenuItem9";
            toolStripMenuItem9.Size = new Size(228, 6);
            // 
            // checkForErrorsToolStripMenuItem
            // 
            checkForErrorsToolStripMenuItem.Name = "checkForErrorsToolStripMenuItem";
            checkForErrorsToolStripMenuItem.ShortcutKeys = Keys.F5;
            checkForErrorsToolStripMenuItem.Size = new Size(231, 22);
            checkForErrorsToolStripMenuItem.Text = "Check for Errors";
            checkForErrorsToolStripMenuItem.Click += checkForErrorsToolStripMenuItem_Click;
            // 
            // workflowProblemEvaluationToolStripMenuItem
            // 
            workflowProblemEvaluationToolStripMenuItem.Checked = true;
            workflowProblemEvaluationToolStripMenuItem.CheckOnClick = true;
            workflowProblemEvaluationToolStripMenuItem.CheckState = CheckState.Checked;
            workflowProblemEvaluationToolStripMenuItem.Name = "workflowProblemEvaluationToolStripMenuItem";
            workflowProblemEvaluationToolStripMenuItem.Size = new Size(231, 22);
            workflowProblemEvaluationToolStripMenuItem.Text = "Workflow Problem Evaluation";
            workflowProblemEvaluationToolStripMenuItem.CheckedChanged += workflowProblemEvaluationToolStripMenuItem_CheckedChanged;
            // 
            // runToolStripMenuItem
            // 
            runToolStripMenuItem.Name = "runToolStripMenuItem";
            runToolStripMenuItem.Size = new Size(231, 22);
            runToolStripMenuItem.Text = "Run...";
            runToolStripMenuItem.Visible = false;
            // 
            // debugToolStripMenuItem
            // 
            debugToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { regenerateChecksumToolStripMenuItem });
            debugToolStripMenuItem.Name = "debugToolStripMenuItem";
            debugToolStripMenuItem.Size = new Size(54, 20);
            debugToolStripMenuItem.Text = "Debug";
            debugToolStripMenuItem.Visible = false;
            // 
            // regenerateChecksumToolStripMenuItem
            // 
            regenerateChecksumToolStripMenuItem.Name = "regenerateChecksumToolStripMenuItem";
            regenerateChecksumToolStripMenuItem.Size = new Size(192, 22);
            regenerateChecksumToolStripMenuItem.Text = "Regenerate Checksum";
            // 
            // toolsToolStripMenuItem
            // 
            toolsToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { customConnectorManagerToolStripMenuItem, generatePortalLinkToolStripMenuItem, flowScriptPlaygroundToolStripMenuItem, changeInstallationToolStripMenuItem });
            toolsToolStripMenuItem.Name = "toolsToolStripMenuItem";
            toolsToolStripMenuItem.Size = new Size(46, 20);
            toolsToolStripMenuItem.Text = "Tools";
            // 
            // customConnectorManagerToolStripMenuItem
            // 
            customConnectorManagerToolStripMenuItem.Name = "customConnectorManagerToolStripMenuItem";
            customConnectorManagerToolStripMenuItem.Size = new Size(235, 22);
            customConnectorManagerToolStripMenuItem.Text = "Custom connector manager";
            customConnectorManagerToolStripMenuItem.Visible = false;
            customConnectorManagerToolStripMenuItem.Click += customConnectorManagerToolStripMenuItem_Click;
            // 
            // generatePortalLinkToolStripMenuItem
            // 
            generatePortalLinkToolStripMenuItem.Name = "generatePortalLinkToolStripMenuItem";
            generatePortalLinkToolStripMenuItem.Size = new Size(235, 22);
            generatePortalLinkToolStripMenuItem.Text = "Generate Portal Link...";
            generatePortalLinkToolStripMenuItem.Visible = false;
            generatePortalLinkToolStripMenuItem.Click += generatePortalLinkToolStripMenuItem_Click;
            // 
            // flowScriptPlaygroundToolStripMenuItem
            // 
            flowScriptPlaygroundToolStripMenuItem.Name = "flowScriptPlaygroundToolStripMenuItem";
            flowScriptPlaygroundToolStripMenuItem.ShortcutKeys = Keys.Control | Keys.G;
            flowScriptPlaygroundToolStripMenuItem.Size = new Size(235, 22);
            flowScriptPlaygroundToolStripMenuItem.Text = "FlowScript Playground";
            flowScriptPlaygroundToolStripMenuItem.Click += flowScriptPlaygroundToolStripMenuItem_Click;
            // 
            // changeInstallationToolStripMenuItem
            // 
            changeInstallationToolStripMenuItem.Name = "changeInstallationToolStripMenuItem";
            changeInstallationToolStripMenuItem.Size = new Size(235, 22);
            changeInstallationToolStripMenuItem.Text = "Change Installation...";
            changeInstallationToolStripMenuItem.Visible = false;
            changeInstallationToolStripMenuItem.Click += changeInstallationToolStripMenuItem_Click;
            // 
            // helpToolStripMenuItem
            // 
            helpToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { flowCommunityToolStripMenuItem, viewUserManualToolStripMenuItem, viewJiraSupportToolStripMenuItem, viewYoutubeVideosToolStripMenuItem, toolStripMenuItem6, aboutElbeRixFlowToolStripMenuItem });
            helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            helpToolStripMenuItem.Size = new Size(44, 20);
            helpToolStripMenuItem.Text = "Help";
            // 
            // flowCommunityToolStripMenuItem
            // 
            flowCommunityToolStripMenuItem.Name = "flowCommunityToolStripMenuItem";
            flowCommunityToolStripMenuItem.Size = new Size(187, 22);
            flowCommunityToolStripMenuItem.Text = "Flow Community";
            flowCommunityToolStripMenuItem.Click += flowCommunityToolStripMenuItem_Click;
            // 
            // viewUserManualToolStripMenuItem
            // 
            viewUserManualToolStripMenuItem.Name = "viewUserManualToolStripMenuItem";
            viewUserManualToolStripMenuItem.Size = new Size(187, 22);
            viewUserManualToolStripMenuItem.Text = "Flow Help";
            viewUserManualToolStripMenuItem.Click += viewUserManualToolStripMenuItem_Click;
            // 
            // viewJiraSupportToolStripMenuItem
            // 
            viewJiraSupportToolStripMenuItem.Name = "viewJiraSupportToolStripMenuItem";
            viewJiraSupportToolStripMenuItem.Size = new Size(187, 22);
            viewJiraSupportToolStripMenuItem.Text = "Contact Support";
            viewJiraSupportToolStripMenuItem.Click += viewJiraSupportToolStripMenuItem_Click;
            // 
            // viewYoutubeVideosToolStripMenuItem
            // 
            viewYoutubeVideosToolStripMenuItem.Name = "viewYoutubeVideosToolStripMenuItem";
            viewYoutubeVideosToolStripMenuItem.Size = new Size(187, 22);
            viewYoutubeVideosToolStripMenuItem.Text = "Tutorials and Training";
            viewYoutubeVideosToolStripMenuItem.Click += viewYoutubeVideosToolStripMenuItem_Click;
            // 
            // toolStripMenuItem6
            // 
            toolStripMenuItem6.Name = "toolStripMenuItem6";
            toolStripMenuItem6.Size = new Size(184, 6);
            // 
            // aboutElbeRixFlowToolStripMenuItem
            // 
            aboutElbeRixFlowToolStripMenuItem.Name = "aboutElbeRixFlowToolStripMenuItem";
            aboutElbeRixFlowToolStripMenuItem.Size = new Size(187, 22);
            aboutElbeRixFlowToolStripMenuItem.Text = "About Flow Studio";
            aboutElbeRixFlowToolStripMenuItem.Click += aboutElbeRixFlowToolStripMenuItem_Click;
            // 
            // MainForm
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(1041, 592);
            Controls.Add(panel2);
            Controls.Add(mainDockPanel);
            Icon = ((Icon)(resources.GetObject("$this.Icon")));
            IsMdiContainer = true;
            KeyPreview = true;
            MainMenuStrip = menuStrip1;
            MinimumSize = new Size(850, 161);
            Name = "MainForm";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Elberix Flow Connect";
            Load += MainForm_Load;
            panel2.ResumeLayout(false);
            panel2.PerformLayout();
            menuStrip1.ResumeLayout(false);
            menuStrip1.PerformLayout();
            ResumeLayout(false);
        }
    }
}
