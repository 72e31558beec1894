/*
 * Runs the designer as a single-instance Windows Forms application driven by an optional link on
 * the command line. On the first launch, OnStartup stores the first argument, and OnCreateMainForm
 * then builds the main form from the injected services and either opens that link or shows the
 * welcome tab. Later launches do not create a new form; their first argument is sent to the
 * running instance and opened there. AutosaveDialogViewer supplies the Yes/No prompts the
 * autosaver uses to ask whether unsaved changes should be restored.
 */
using Microsoft.VisualBasic.ApplicationServices;
using ElbeRix.Flow.Designer.Cloud;
using ElbeRix.Flow.Designer.CodeEditor;
using ElbeRix.Flow.Designer.Extensions;
using ElbeRix.Flow.Designer.Forms;
using ElbeRix.Flow.Designer.Hub;
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using MessageBox = System.Windows.Forms.MessageBox;

namespace ElbeRix.Flow.Designer
{
    class ApplicationController2 : WindowsFormsApplicationBase
    {
        private readonly IStudioApiClient _apiClient;
        private readonly IConnectorApiClient _connectorApiClient;
        private readonly ComponentStateManager _componentStateManager;
        private readonly VariableStateManager _variableStateManager;
        private readonly string _webClientUrl;
        private readonly IInstallationChoice _installationChoice;
        private readonly string _autosaveDirectory;
        private readonly TokenProvider _tokenProvider;
        private MainForm _mainForm;
        /// <summary>
        /// First argument of the first launch, or null when there was none; read once when the main
        /// form is built.
        /// </summary>
        private string _arg;

        public ApplicationController2(
            IStudioApiClient apiClient,
            IConnectorApiClient connectorApiClient,
            ComponentStateManager componentStateManager,
            VariableStateManager variableStateManager,
            string webClientUrl,
            IInstallationChoice installationChoice,
            string autosaveDirectory,
            TokenProvider tokenProvider)
        {
            // With single-instance mode on, a second launch's command line arrives in
            // OnStartupNextInstance instead of starting another form.
            IsSingleInstance = true;

            _apiClient = apiClient;
            _connectorApiClient = connectorApiClient;
            _webClientUrl = webClientUrl;
            _installationChoice = installationChoice;
            _autosaveDirectory = autosaveDirectory;
            _tokenProvider = tokenProvider;
            _componentStateManager = componentStateManager;
            _variableStateManager = variableStateManager;
        }

        protected override void OnCreateMainForm()
        {
            // The autosaver is built here with its own dialog viewer and the autosave directory;
            // the other services are passed through unchanged.
            _mainForm = new MainForm(_apiClient, _connectorApiClient, new UserInfoService(_apiClient, e =>
            {
            }), _componentStateManager, _variableStateManager, _webClientUrl,
                _installationChoice, new Autosaver(new AutosaveDialogViewer(), _autosaveDirectory), _tokenProvider);
            _mainForm.WindowState = FormWindowState.Maximized;
            MainForm = _mainForm;

            // OnStartup runs before this, so _arg already holds the first argument or null.
            if (_arg != null)
            {
                Open(_arg);
            }
            else
            {
                _mainForm.ShowWelcomeTab();
            }

            // The version check runs on a thread-pool thread and is not awaited, so creating the
            // form does not wait for it.
            Task.Run(() => _mainForm.CheckDesignerVersion());
        }

        protected override bool OnStartup(StartupEventArgs eventArgs)
        {
            // FirstOrDefault yields null for an empty command line, which leads to the welcome
            // tab; returning true lets startup continue.
            _arg = eventArgs.CommandLine.FirstOrDefault();
            return true;
        }

        protected override void OnStartupNextInstance(StartupNextInstanceEventArgs eventArgs)
        {
            // Runs in the already running instance with the new launch's first argument.
            Open(eventArgs.CommandLine.FirstOrDefault());
        }

        /// <summary>
        /// Opens the reference in the main form only if FlowAppUrlParser accepts the string;
        /// otherwise shows an error box. _mainForm must already exist.
        /// </summary>
        private void Open(string url)
        {
            if (FlowAppUrlParser.TryParse(url, out var reference))
            {
                _mainForm.Open(reference);
            }
            else
            {
                MessageBox.Show("The link you clicked is malformed.", "Bad link", MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }
    }

    /// <summary>
    /// Each prompt returns true only when the user clicks Yes.
    /// </summary>
    internal class AutosaveDialogViewer : IAutoSaveDialog
    {
        /// <summary>
        /// Asks whether an older autosave should replace a newer save by another user; the latest
        /// save time is formatted with the extra flag set.
        /// </summary>
        public bool UserChoosesAutoSavedOverNewer(DateTimeOffset autosaveTime, DateTimeOffset latestSaveTime, string latestSaveUser)
        {
            return MessageBox.Show($"You have unsaved changes from {autosaveTime.ToRelativeDayAndTimeString(CultureInfo.CurrentUICulture)}, but {latestSaveUser} saved more recent changes {latestSaveTime.ToRelativeDayAndTimeString(CultureInfo.CurrentUICulture, true)}. Do you want to restore your older unsaved changes, discarding the newer?", "Restore Unsaved", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }

        public bool UserChoosesAutoSavedOverOlder(DateTimeOffset autosaveTime)
        {
            return MessageBox.Show($"You have unsaved changes from {autosaveTime.ToRelativeDayAndTimeString(CultureInfo.CurrentUICulture)}, and no newer version exists. Do you want to restore the unsaved changes?", "Restore Unsaved", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }
    }
}
