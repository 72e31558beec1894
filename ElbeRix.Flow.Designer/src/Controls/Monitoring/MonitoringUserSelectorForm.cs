/*
 * Holds a small dialog for reassigning one monitoring task to another user. OnLoad fetches the
 * user profiles, lists the logins of active users, and pre-fills the box with the current
 * assignee. OK asks the presenter whether the typed login is allowed for the task, reassigns the
 * task if it is, raises ReassignmentFinished and closes the dialog with OK. Errors from either
 * step are shown in a message box, and the dialog stays open.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using ElbeRix.Flow.Communication.DC.Monitoring;
using ElbeRix.Flow.Designer.Presenter;

namespace ElbeRix.Flow.Designer.Controls.Monitoring
{
    /// <summary>
    /// Picks the active user a monitoring task is reassigned to. The server must allow the user
    /// for the task; ReassignmentFinished is raised once the task was reassigned.
    /// </summary>
    public class MonitoringUserSelectorForm : Form
    {
        private readonly MonitoringPresenter presenter;
        private readonly SharedMonitoringTask task;
        private readonly ComboBox userComboBox;
        private readonly Button okButton;

        public event Action ReassignmentFinished;

        public MonitoringUserSelectorForm(MonitoringPresenter presenter, SharedMonitoringTask task)
        {
            this.presenter = presenter;
            this.task = task;

            Text = "Reassign task";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new System.Drawing.Size(320, 90);

            var label = new Label { Text = "User:", Left = 12, Top = 15, AutoSize = true };
            // DropDown rather than DropDownList, so a login can be typed that is not in the list.
            userComboBox = new ComboBox { Left = 60, Top = 12, Width = 248, DropDownStyle = ComboBoxStyle.DropDown };
            okButton = new Button { Text = "OK", Left = 152, Top = 52, Width = 75 };
            var cancelButton = new Button { Text = "Cancel", Left = 233, Top = 52, Width = 75, DialogResult = DialogResult.Cancel };
            okButton.Click += OkButtonOnClick;
            Controls.AddRange(new Control[] { label, userComboBox, okButton, cancelButton });
            AcceptButton = okButton;
            CancelButton = cancelButton;
        }

        /// <summary>
        /// The override is async void, so every failure has to be caught here; an uncaught one
        /// would never reach the caller of Show.
        /// </summary>
        protected override async void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            try
            {
                var users = await presenter.GetUserProfilesAsync();
                // Only active users are offered, sorted by login, though any typed login is still
                // sent to the server check.
                userComboBox.Items.AddRange(users.Where(u => u.Active).Select(u => (object)u.Login).OrderBy(l => l).ToArray());
                // Set after the items are added, so a current assignee that is in the list shows
                // as its item.
                userComboBox.Text = task?.PeggedName ?? string.Empty;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Load users exception", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private async void OkButtonOnClick(object sender, EventArgs e)
        {
            var login = userComboBox.Text.Trim();
            // Without a task or a login nothing happens, and the dialog stays open.
            if (task == null || login.Length == 0)
            {
                return;
            }

            // Disabled so a second click cannot send another check or reassignment while one is
            // pending; the finally block enables it again on every path.
            okButton.Enabled = false;
            try
            {
                // The server decides; a refusal only warns, and the user can then pick another
                // login.
                if (!await presenter.IsUserAllowedForTask(task.HandoverIdentity, login))
                {
                    MessageBox.Show("The user " + login + " is not allowed for this task.", "Reassign task", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                await presenter.ReassignTask(task.HandoverIdentity, login);
                // Raised before the dialog closes, so listeners can reload the tasks while the
                // reassignment is known to have finished.
                ReassignmentFinished?.Invoke();
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Reassign task exception", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                okButton.Enabled = true;
            }
        }
    }
}
