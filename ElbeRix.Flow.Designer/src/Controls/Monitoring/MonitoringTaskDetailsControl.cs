/*
 * Shows the details of one monitoring task in a WinForms control and lets the user reassign or
 * remove it. Reload stores the task, fetches its details through the presenter, fills the grid
 * with a public-properties section and a roles section, then sets which buttons are enabled. The
 * click handlers read the same stored Task. A successful reassignment or removal raises
 * TaskModifed so the owner can refresh. Errors from loading or removing are shown in message boxes
 * and never propagate to the caller.
 */
#region

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using ElbeRix.Controls.Designable;
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Controls.PropertyGrid.Model;
using ElbeRix.Flow.Communication.DC;
using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Flow.Communication.DC.Extensions;
using ElbeRix.Flow.Communication.DC.Monitoring;
using ElbeRix.Flow.Designer.Presenter;
using ElbeRix.Flow.Designer.Util;

#endregion

namespace ElbeRix.Flow.Designer.Controls.Monitoring {
    public class MonitoringTaskDetailsControl : UserControl {
        #region Fields

        /// <summary>
        ///     Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private DesignableButton killProcessButton;
        private DesignableButton reassignButton;
        private AmazingPropertyGrid detailsGrid;
        private Label label1;

        #endregion

        #region Properties

        /// <summary>
        /// Raised after the selector form reports a finished reassignment or after a removal
        /// completes. Reload never raises it.
        /// </summary>
        public event System.Action TaskModifed;
        internal MonitoringPresenter Presenter { get; set; }

        /// <summary>
        /// Set at the start of every Reload, even to null, so the buttons and click handlers always
        /// act on the most recently loaded task.
        /// </summary>
        private SharedMonitoringTask Task { get; set; }

        #endregion

        #region Methods

        public MonitoringTaskDetailsControl(MonitoringPresenter presenter) {
            this.InitializeComponent();
            this.Presenter = presenter;
            this.reassignButton.Design = CommonDesigns.ButtonDesign;
            this.reassignButton.Click += this.ReassignButtonOnClick;
            this.killProcessButton.Design = CommonDesigns.CancelButtonDesign;
            this.killProcessButton.Click += this.KillProcessButtonOnClick;
            // Task is still null here, so both buttons start disabled until the first Reload with
            // a task.
            this.UpdateButtons(null);
        }

        public async System.Threading.Tasks.Task Reload(SharedMonitoringTask task) {
            try {
                this.Task = task;
                // A null task, a missing presenter or a Removed status clears the grid.
                // UpdateButtons(null) then disables both buttons for a null task, but for a
                // Removed task it leaves Kill enabled and only disables Reassign.
                if (this.Task == null || this.Presenter == null ||
                    this.Task.Status == SharedExecutionStatus.Removed) {
                    this.detailsGrid.PropertyGridAdapter = null;
                    this.UpdateButtons(null);
                    return;
                }

                // Details are fetched before the grid and buttons are updated. A null result still
                // reaches both: the grid shows "Error" rows and Reassign is disabled.
                SharedMonitoringTaskDetails taskDetails = await this.CalculateTaskDetails();
                await this.ReloadDetailsGrid(taskDetails);
                this.UpdateButtons(taskDetails);
            }
            catch (Exception ex) {
                MessageBox.Show(
                    ex.Message,
                    "Reload monitoring task details exception",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// For a Waiting or Removed status, or when no details were loaded, only Kill is enabled.
        /// For any other status with details loaded, both buttons are enabled.
        /// </summary>
        private void UpdateButtons(SharedMonitoringTaskDetails monitoringTaskDetails) {
            if (this.Task == null) {
                this.reassignButton.Enabled = this.killProcessButton.Enabled = false;
                return;
            }

            if (this.Task.Status == SharedExecutionStatus.Waiting ||
                this.Task.Status == SharedExecutionStatus.Removed || monitoringTaskDetails == null) {
                this.reassignButton.Enabled = false;
                this.killProcessButton.Enabled = true;
            }
            else {
                this.reassignButton.Enabled = this.killProcessButton.Enabled = true;
            }
        }

        private async System.Threading.Tasks.Task ReloadDetailsGrid(SharedMonitoringTaskDetails monitoringTaskDetails) {
            // Without details, each section falls back to a single row with an empty key and the
            // text "Error".
            KeyValuePropertyGridAdapter<string> variableAdapter = monitoringTaskDetails != null
                ? GetDictionaryAdapter(monitoringTaskDetails.PublicVariables)
                : GetDictionaryAdapter(new Dictionary<string, string> { { "", "Error" } });
            IAmazingPropertyGridAdapter rolesAdapter = monitoringTaskDetails != null
                ? await this.GetRolesAdapter(monitoringTaskDetails)
                : GetDictionaryAdapter(new Dictionary<string, string> { { "", "Error" } });

            // Replaces the grid's whole adapter, so nothing from a previously shown task remains.
            // Public Properties comes first and Roles second.
            this.detailsGrid.PropertyGridAdapter = new AdapterCollection {
                new PropertyGridModel(
                    new PropertyGridModelItem {
                        Name = "Public Properties",
                        SubAdapter = variableAdapter
                    }
                ),
                new PropertyGridModel(
                    new PropertyGridModelItem {
                        Name = "Roles",
                        SubAdapter = rolesAdapter
                    }
                )
            };
        }

        private async Task<SharedMonitoringTaskDetails> CalculateTaskDetails() {
            // Details are requested by the task's handover identity in the user's primary
            // language. A null reply is passed straight back, so callers must handle null.
            SharedMonitoringTaskDetails taskDetails = await this.Presenter.GetTaskDetails(
                this.Task.HandoverIdentity,
                UserSettings.Instance.PrimaryLanguageCode);
            if (taskDetails == null) {
                return null;
            }

            // An empty or missing variable set becomes one placeholder row, so the section always
            // shows something.
            if (taskDetails.PublicVariables == null || taskDetails.PublicVariables.Count == 0) {
                taskDetails.PublicVariables = new Dictionary<string, string> {
                    {"", "Task has no public properties."}
                };
            }

            // Replacing null with an empty list lets GetRolesAdapter call Any without a null
            // check.
            taskDetails.Roles = taskDetails.Roles ?? new List<SharedRole>();
            return taskDetails;
        }

        private static KeyValuePropertyGridAdapter<string> GetDictionaryAdapter(
            IReadOnlyDictionary<string, string> dictionary) {
            // The keys become the rows and also their labels. Each value is looked up in the
            // captured dictionary by key, so a key with no entry would throw when it is read.
            var adapter = new KeyValuePropertyGridAdapter<string>(
                dictionary.Select(p => p.Key),
                p => p,
                p => dictionary[p]) {
                IsExpanded = true
            };
            return adapter;
        }

        private async Task<ContentAdapter> GetRolesAdapter(SharedMonitoringTaskDetails taskDetails) {
            List<SharedRole> taskRoles = taskDetails.Roles;

            // With no roles, an empty cloud is used and the role trees are never fetched.
            var cloudControl = new TagCloudControl(new List<TagControl>(), null);
            if (taskRoles.Any()) {
                List<SharedRoleTree> roleTrees = (await this.Presenter.GetRoleTreesAsync()).ToList();
                // Every tree contributes the inherited roles of the task's roles, so a role found
                // in several trees yields several tags. Roles assigned directly to the task
                // (matched by Path) get the opaque colour; inherited ones get the same colour at
                // alpha 150.
                cloudControl = new TagCloudControl(
                    from t in roleTrees
                    from r in t.GetInheritedRoles(taskRoles)
                    select new TagControl {
                        Text = r.DisplayName,
                        BackColor = taskRoles.Any(e => e.Path == r.Path)
                            ? Color.FromArgb(0, 170, 229)
                            : Color.FromArgb(150, 0, 170, 229),
                        ForeColor = Color.White
                    }, null);
            }

            // Fixed at 100 pixels high and full grid width, because the cloud has no rows to size
            // itself by.
            var rolesControl = new ContentAdapter(cloudControl) {
                Height = 100,
                FullWidth = true,
                IsExpanded = true
            };

            return rolesControl;
        }

        private void ReassignButtonOnClick(object sender, System.EventArgs eventArgs) {
            if (this.Task == null) {
                return;
            }

            // The dialog is modal and is disposed when it closes. TaskModifed fires only if the
            // form raises ReassignmentFinished while it is open.
            using (var form = new MonitoringUserSelectorForm(this.Presenter, this.Task)) {
                form.ReassignmentFinished += () => this.TaskModifed?.Invoke();
                form.ShowDialog();
            }
        }

        /// <summary>
        /// async void because it is an event handler; an exception from RemoveTask is caught and
        /// shown here.
        /// </summary>
        private async void KillProcessButtonOnClick(object sender, System.EventArgs eventArgs) {
            if (this.Task == null) {
                return;
            }

            // Anything other than Yes, including closing the box, cancels the removal.
            if (MessageBox.Show(
                    "Are you sure you want to remove the selected task? \nThis cannot be undone!",
                    "Remove Task",
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Warning) != DialogResult.Yes) {
                return;
            }

            try {
                // TaskModifed is raised only after the awaited removal finishes without an
                // exception, so a failed removal never triggers a refresh.
                await this.Presenter.RemoveTask(this.Task.HandoverIdentity, this.Task.ProcessIdentity);
                this.TaskModifed?.Invoke();
            }
            catch (Exception ex) {
                MessageBox.Show(
                    ex.Message,
                    "Remove monitoring task exception",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }

        /// <summary>
        ///     Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            // Only the designer container is disposed here; child controls go through
            // base.Dispose.
            if (disposing && (this.components != null)) {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        ///     Required method for Designer support - do not modify
        ///     the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.killProcessButton = new ElbeRix.Controls.Designable.DesignableButton();
            this.reassignButton = new ElbeRix.Controls.Designable.DesignableButton();
            this.detailsGrid = new ElbeRix.Controls.PropertyGrid.AmazingPropertyGrid();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // killProcessButton
            // 
            this.killProcessButton.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.killProcessButton.FlatAppearance.BorderColor = System.Drawing.Color.Black;
            this.killProcessButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.killProcessButton.Font = new System.Drawing.Font("Segoe UI", 8.75F);
            this.killProcessButton.Location = new System.Drawing.Point(117, 60);
            this.killProcessButton.Name = "killProcessButton";
            this.killProcessButton.Size = new System.Drawing.Size(75, 35);
            this.killProcessButton.TabIndex = 7;
            this.killProcessButton.Text = "Kill process";
            this.killProcessButton.UseVisualStyleBackColor = true;
            // 
            // reassignButton
            // 
            this.reassignButton.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.reassignButton.FlatAppearance.BorderColor = System.Drawing.Color.Black;
            this.reassignButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.reassignButton.Font = new System.Drawing.Font("Segoe UI", 8.75F);
            this.reassignButton.Location = new System.Drawing.Point(36, 60);
            this.reassignButton.Name = "reassignButton";
            this.reassignButton.Size = new System.Drawing.Size(75, 35);
            this.reassignButton.TabIndex = 6;
            this.reassignButton.Text = "Reassign";
            this.reassignButton.UseVisualStyleBackColor = true;
            // 
            // detailsGrid
            // 
            this.detailsGrid.Anchor = (System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right);
            this.detailsGrid.AutoScroll = true;
            this.detailsGrid.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.detailsGrid.CategoryComparer = null;
            this.detailsGrid.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.detailsGrid.Location = new System.Drawing.Point(16, 100);
            this.detailsGrid.MinLabelWidth = 80;
            this.detailsGrid.Name = "detailsGrid";
            this.detailsGrid.PropertyGridAdapter = null;
            this.detailsGrid.Size = new System.Drawing.Size(176, 178);
            this.detailsGrid.TabIndex = 5;
            this.detailsGrid.WrapContents = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Segoe UI", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.label1.Location = new System.Drawing.Point(12, 17);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(69, 25);
            this.label1.TabIndex = 4;
            this.label1.Text = "Details";
            // 
            // MonitoringTaskDetailsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.killProcessButton);
            this.Controls.Add(this.reassignButton);
            this.Controls.Add(this.detailsGrid);
            this.Controls.Add(this.label1);
            this.Name = "MonitoringTaskDetailsControl";
            this.Size = new System.Drawing.Size(208, 296);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        #endregion
    }
}
