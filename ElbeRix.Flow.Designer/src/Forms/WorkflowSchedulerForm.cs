/*
 * Loads a workflow's server-side start schedule into the dialog, lets the user edit it, and either
 * sends it back or starts the workflow once. Bind must run first: it fills the machine-user list,
 * creates the presenter from the current session, and hands the stored or proposed schedule to
 * ShowConfiguration, which turns the interval in minutes into a count and a unit. Save and Run now
 * both take the selected machine user from the combo box and call the presenter through the
 * progress service. Save closes the dialog with OK only when the server reports success, and every
 * error appears in the error label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using ElbeRix.Flow.Client.Admin;
using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;
using ElbeRix.Flow.Designer.Presenter;
using ElbeRix.Flow.Designer.Presenter.Interfaces;
using Elberix.Flow.Studio.Common;

namespace ElbeRix.Flow.Designer.Forms
{
    /// <summary>
    /// Shows and edits when the server starts a workflow on its own and as which machine user, and
    /// can start it once right away. Nothing is stored until Save.
    /// </summary>
    public partial class WorkflowSchedulerForm : Form
    {
        /// <summary>
        /// The two arrays are parallel, so a unit and its length in minutes share an index. Index
        /// 2, for example, is Days at 1440 minutes.
        /// </summary>
        private static readonly string[] IntervalUnits = { "Minutes", "Hours", "Days" };
        private static readonly int[] IntervalUnitMinutes = { 1, 60, 1440 };

        /// <summary>
        /// Defaults to a ProgressService over this form. ProgressServiceSet replaces it for all
        /// later calls.
        /// </summary>
        private IProgressService progressService;
        private IWorkflowSchedulePresenter presenter;
        /// <summary>
        /// Set by Bind and sent with every save and run request.
        /// </summary>
        private Guid serverObjectIdentifier;

        public WorkflowSchedulerForm()
        {
            InitializeComponent();
            progressService = new ProgressService(this);
            intervalUnitComboBox.Items.AddRange(IntervalUnits);
            // Starts on Days, the same unit Bind proposes when no schedule is stored.
            intervalUnitComboBox.SelectedIndex = 2;
        }

        public void ProgressServiceSet(IProgressService service)
        {
            progressService = service ?? throw new ArgumentNullException(nameof(service));
        }

        /// <summary>
        /// Reads the workflow's stored schedule. Without one the form proposes a daily start at the
        /// next full hour as the first machine user. The buttons stay off when there is no session.
        /// </summary>
        public async Task Bind(string workflowName, Guid serverObjectIdentifier, IEnumerable<SharedUserProfile> machineUsers)
        {
            this.serverObjectIdentifier = serverObjectIdentifier;
            Text = "Schedule " + workflowName;
            machineUserComboBox.DisplayMember = nameof(SharedUserProfile.Login);
            machineUserComboBox.Items.Clear();
            foreach (var user in machineUsers)
                machineUserComboBox.Items.Add(user);

            // Without a session no presenter is created, so both buttons are turned off before
            // returning, because both click handlers call the presenter.
            var session = SessionHandler.Current.Session;
            if (session == null)
            {
                ShowError("Not connected to a server.");
                saveButton.Enabled = false;
                runNowButton.Enabled = false;
                return;
            }

            presenter = new WorkflowSchedulePresenter(session);
            SharedFlowServerObjectScheduleConfiguration configuration;
            try
            {
                // A load failure turns off only Save. Run now stays usable, and the controls keep
                // their designer defaults.
                configuration = await progressService.ExecuteWithProgress(presenter.GetScheduleConfigurationAsync(serverObjectIdentifier));
            }
            catch (Exception exception)
            {
                ShowError(exception.Message);
                saveButton.Enabled = false;
                return;
            }

            if (configuration == null)
            {
                // Example: at 14:37 the proposed start is 14:00 plus one hour, which is 15:00. At
                // 23:20 AddHours rolls over to 00:00 the next day. MachineUser stays unset, so
                // ShowConfiguration falls back to the first listed user.
                var now = DateTime.Now;
                configuration = new SharedFlowServerObjectScheduleConfiguration
                {
                    ServerObjectIdentifier = serverObjectIdentifier,
                    Enabled = true,
                    StartTime = new DateTime(now.Year, now.Month, now.Day, now.Hour, 0, 0).AddHours(1),
                    IntervalMinutes = 1440
                };
            }

            ShowConfiguration(configuration);
        }

        private void ShowConfiguration(SharedFlowServerObjectScheduleConfiguration configuration)
        {
            enabledCheckBox.Checked = configuration.Enabled;

            // The stored login is matched case-insensitively. An unknown login selects the first
            // user, and an empty list selects nothing, which Save and Run now then reject.
            var users = machineUserComboBox.Items.Cast<SharedUserProfile>().ToList();
            var user = users.FirstOrDefault(u => string.Equals(u.Login, configuration.MachineUser, StringComparison.OrdinalIgnoreCase));
            machineUserComboBox.SelectedIndex = user != null ? users.IndexOf(user) : (users.Any() ? 0 : -1);

            var start = configuration.StartTime;
            // Setting a DateTimePicker value outside MinDate to MaxDate throws, for example with a
            // default DateTime, so such a start is replaced by the current time.
            if (start < startDateTimePicker.MinDate || start > startDateTimePicker.MaxDate)
                start = DateTime.Now;
            startDateTimePicker.Value = start;

            repeatCheckBox.Checked = configuration.IntervalMinutes > 0;
            // The largest unit that divides the interval evenly.
            var unit = IntervalUnitMinutes.Length - 1;
            // Examples: 2880 gives 2 Days; 120 gives 2 Hours; 90 gives 90 Minutes, because 90 is
            // not a multiple of 60. A zero or negative interval runs down to Minutes, but the next
            // line then shows Days.
            while (unit > 0 && (configuration.IntervalMinutes <= 0 || configuration.IntervalMinutes % IntervalUnitMinutes[unit] != 0))
                unit--;
            intervalUnitComboBox.SelectedIndex = configuration.IntervalMinutes > 0 ? unit : 2;
            // The count is capped at the up-down control's Maximum. Without a repeat the count
            // shows 1.
            intervalNumericUpDown.Value = configuration.IntervalMinutes > 0
                ? Math.Min(intervalNumericUpDown.Maximum, configuration.IntervalMinutes / IntervalUnitMinutes[unit])
                : 1;

            statusTextLabel.Text = string.IsNullOrEmpty(configuration.Status) ? "Not run yet." : configuration.Status;
            // Called directly because setting Checked to the value it already has raises no
            // CheckedChanged.
            UpdateEnabledControls();
        }

        private void UpdateEnabledControls()
        {
            intervalNumericUpDown.Enabled = repeatCheckBox.Checked;
            intervalUnitComboBox.Enabled = repeatCheckBox.Checked;
        }

        private void RepeatCheckBoxOnCheckedChanged(object sender, EventArgs e)
        {
            UpdateEnabledControls();
        }

        private SharedUserProfile SelectedUser => machineUserComboBox.SelectedItem as SharedUserProfile;

        private async void SaveButtonOnClick(object sender, EventArgs e)
        {
            ShowError(string.Empty);
            if (SelectedUser == null)
            {
                ShowError("Choose the machine user the workflow runs as.");
                return;
            }

            // Example: 3 with Hours stores 180 minutes, and an unchecked repeat stores 0, which
            // ShowConfiguration reads back as no repeat. Math.Max turns a missing unit selection
            // (-1) into Minutes.
            var configuration = new SharedFlowServerObjectScheduleConfiguration
            {
                ServerObjectIdentifier = serverObjectIdentifier,
                Enabled = enabledCheckBox.Checked,
                MachineUser = SelectedUser.Login,
                StartTime = startDateTimePicker.Value,
                IntervalMinutes = repeatCheckBox.Checked
                    ? (int)intervalNumericUpDown.Value * IntervalUnitMinutes[Math.Max(0, intervalUnitComboBox.SelectedIndex)]
                    : 0
            };

            // Turned off while the request runs so it cannot be sent twice. The finally block
            // turns it back on for every path, including the early returns.
            saveButton.Enabled = false;
            try
            {
                if (!await progressService.ExecuteWithProgress(presenter.SaveScheduleConfigurationAsync(configuration)))
                {
                    ShowError("The server did not store the schedule.");
                    return;
                }
            }
            catch (Exception exception)
            {
                ShowError(exception.Message);
                return;
            }
            finally
            {
                saveButton.Enabled = true;
            }

            // Reached only when the server returned true. On any failure the dialog stays open
            // with the message shown.
            DialogResult = DialogResult.OK;
            Close();
        }

        private async void RunNowButtonOnClick(object sender, EventArgs e)
        {
            ShowError(string.Empty);
            if (SelectedUser == null)
            {
                ShowError("Choose the machine user the workflow runs as.");
                return;
            }

            runNowButton.Enabled = false;
            try
            {
                // No result value is checked here: only an exception counts as a failure.
                await progressService.ExecuteWithProgress(presenter.RunMachineFlowAsync(serverObjectIdentifier, SelectedUser.Login));
                MessageBox.Show(this, "The workflow was started as " + SelectedUser.Login + ".", "Run now", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception exception)
            {
                ShowError(exception.Message);
            }
            finally
            {
                runNowButton.Enabled = true;
            }
        }

        /// <summary>
        /// The single place where messages appear. An empty string clears it.
        /// </summary>
        private void ShowError(string message)
        {
            errorLabel.Text = message;
        }
    }
}
