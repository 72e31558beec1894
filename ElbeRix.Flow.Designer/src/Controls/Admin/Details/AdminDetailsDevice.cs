/*
 * Shows one device's fields as disabled text boxes and lets an admin change only its status.
 * Reload stores the device, sets which buttons are visible and builds a fresh grid adapter. The
 * Block and Approve handlers change Status on that stored device, then Save sends it through the
 * presenter under a progress display, refreshes the buttons and raises the saved notification.
 * Reload must run before any button is clicked, because the handlers and UpdateButtons read the
 * stored device.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Forms;
using ElbeRix.Controls;
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Flow.Communication.DC;
using ElbeRix.Flow.Communication.DC.Administration;

namespace ElbeRix.Flow.Designer.Controls.Admin.Details
{
    /// <summary>
    /// Read-only view of a registered device. The only change it makes is setting the device's
    /// status through the Block and Approve buttons.
    /// </summary>
    public class AdminDetailsDevice : ElbeRix.Flow.Designer.Controls.Admin.Details.AdminDetailsBase
    {
        private System.ComponentModel.IContainer components;
        private ElbeRix.Controls.TextOnlyButton blockButton;
        private ElbeRix.Controls.TextOnlyButton approveButton;
        protected ElbeRix.Controls.PropertyGrid.AmazingPropertyGrid amazingPropertyGrid;

        /// <summary>
        /// Null until Reload assigns it. Both buttons write its Status, and Save sends this same
        /// value.
        /// </summary>
        private ElbeRix.Flow.Communication.DC.Administration.SharedDevice SharedDevice { get; set; }

        public AdminDetailsDevice() : base()
        {
            InitializeComponent();

            // These colors replace the designer values, so they must be set after
            // InitializeComponent.
            this.blockButton.BackColor = System.Drawing.Color.FromArgb(170, 57, 57);
            this.blockButton.ForeColor = System.Drawing.Color.White;
            this.blockButton.HoverForeColor = System.Drawing.Color.FromArgb(255, 170, 170);
            this.blockButton.ActiveForeColor = System.Drawing.Color.FromArgb(255, 170, 170);
            this.approveButton.BackColor = System.Drawing.Color.FromArgb(45, 136, 45);
            this.approveButton.ForeColor = System.Drawing.Color.White;
            this.approveButton.HoverForeColor = System.Drawing.Color.FromArgb(136, 204, 136);
            this.approveButton.ActiveForeColor = System.Drawing.Color.FromArgb(136, 204, 136);
            // The handlers are async lambdas that await the click methods, so the UI thread is
            // free while the save request runs.
            this.blockButton.Click += async (s, a) =>
            {
                await BlockButton_Click();
            };

            this.approveButton.Click += async (sender, args) =>
            {
                await ApproveButton_Click();
            };

            FlowHelpProvider.SetHelpKeyword(this, "flow-studio/environment/devices");
        }

        /// <summary>
        /// Rebuilds the grid for the given device. Every field is shown as a disabled text box.
        /// </summary>
        public void Reload(SharedDevice sharedDevice)
        {
            SharedDevice = sharedDevice;
            // Runs after the assignment above because it reads the new device's Status.
            this.UpdateButtons();

            var adapter = new ReflectingPropertyGridAdapter(SharedDevice);
            // Status is hidden from the grid because it changes only through the Block and Approve
            // buttons.
            adapter.IgnoreProperties.Add(typeof(SharedDevice).GetProperty(nameof(SharedDevice.Status)));
            // Only the five property names below get a control from this handler; any other name
            // leaves e.Control untouched.
            adapter.BeforeDisplayProperty += (s, e) =>
            {
                switch (e.PropertyInfo.Name)
                {
                    case nameof(SharedDevice.DeviceId):
                        e.Control = new TextBoxContainer()
                        {
                            Enabled = false,
                            Text = SharedDevice.DeviceId
                        };
                        break;
                    // Type is shown through ToString, so the box holds its text form, not an
                    // editable value.
                    case nameof(SharedDevice.Type):
                        e.Control = new TextBoxContainer()
                        {
                            Enabled = false,
                            Text = SharedDevice.Type.ToString()
                        };
                        break;
                    case nameof(SharedDevice.Name):
                        e.Control = new TextBoxContainer()
                        {
                            Enabled = false,
                            Text = SharedDevice.Name
                        };
                        break;
                    case nameof(SharedDevice.LastUser):
                        e.Control = new TextBoxContainer()
                        {
                            Enabled = false,
                            Text = SharedDevice.LastUser
                        };
                        break;
                    // An unset LastLogin, equal to its type's default, shows an empty box instead
                    // of the default date. Any other value uses the "G" general date and time
                    // pattern of the current culture.
                    case nameof(SharedDevice.LastLogin):
                        e.Control = new TextBoxContainer()
                        {
                            Enabled = false,
                            Text = SharedDevice.LastLogin != default ? SharedDevice.LastLogin.ToString("G") : string.Empty
                        };
                        break;
                }
            };
            // The label column width is read and tracked under the key "SharedDevice", taken from
            // the type name, so the width follows that key and not this control instance.
            this.amazingPropertyGrid.PropertyGridAdapter = adapter;
            amazingPropertyGrid.SetLabelColumnWidth(AmazingGridColumnWidthHelper.GetLabelColumnWidth(nameof(SharedDevice)));
            AmazingGridColumnWidthHelper.AttachResizeEndedEvents(nameof(SharedDevice), amazingPropertyGrid);
        }

        private async Task BlockButton_Click()
        {
            // Blocking asks for confirmation first. Approving saves straight away.
            DialogResult result = MessageBox.Show("Are you sure you want to block this device?", "Confirm", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
            if (result != DialogResult.OK)
            {
                return;
            }

            // Status changes only after OK. Cancel returns early, so the device and the buttons
            // stay as they were.
            SharedDevice.Status = SharedDeviceStatus.Blocked;

            await Save();
        }

        private async Task ApproveButton_Click()
        {
            // There is no prompt here, so one click sets Approved and starts the save.
            SharedDevice.Status = SharedDeviceStatus.Approved;

            await Save();
        }

        protected override async Task<bool> Save()
        {
            // The save request is awaited in full before the buttons and listeners see the new
            // status.
            await ProgressService.ExecuteWithProgress(Presenter.SaveDevice(SharedDevice));

            // The buttons are updated only after the save request has completed, so they reflect
            // the status that was sent.
            this.UpdateButtons();
            this.OnChangesSaved();

            // There is no validation step, so this returns true whenever the awaited request
            // finishes without throwing.
            return true;
        }

        /// <summary>
        /// The grid boxes are all disabled and status changes are saved at once, so nothing is left
        /// to undo.
        /// </summary>
        protected override void Revert(bool silent)
        {

        }

        private void UpdateButtons()
        {
            // Each button is hidden while the device already has its status, e.g. after approving
            // only Block is shown.
            this.blockButton.Visible = SharedDevice.Status != SharedDeviceStatus.Blocked;
            this.approveButton.Visible = SharedDevice.Status != SharedDeviceStatus.Approved;
        }

        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never assigns components, so it can still be null here and the
            // check prevents a null dereference.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.blockButton = new ElbeRix.Controls.TextOnlyButton();
            this.approveButton = new ElbeRix.Controls.TextOnlyButton();
            this.amazingPropertyGrid = new ElbeRix.Controls.PropertyGrid.AmazingPropertyGrid();
            this.SuspendLayout();
            // 
            // blockButton
            // 
            this.blockButton.ActiveForeColor = System.Drawing.Color.Black;
            this.blockButton.DisabledForeColor = System.Drawing.Color.LightGray;
            this.blockButton.DrawLines = false;
            this.blockButton.ForeColor = System.Drawing.Color.Gray;
            this.blockButton.HoverForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(192)))), ((int)(((byte)(192)))));
            this.blockButton.Location = new System.Drawing.Point(3, 3);
            this.blockButton.Name = "blockButton";
            this.blockButton.SelectedTab = false;
            this.blockButton.Size = new System.Drawing.Size(75, 34);
            this.blockButton.TabIndex = 0;
            this.blockButton.Text = "Block";
            // 
            // approveButton
            // 
            this.approveButton.ActiveForeColor = System.Drawing.Color.Black;
            this.approveButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.approveButton.DisabledForeColor = System.Drawing.Color.LightGray;
            this.approveButton.DrawLines = false;
            this.approveButton.ForeColor = System.Drawing.Color.Gray;
            this.approveButton.HoverForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(192)))), ((int)(((byte)(192)))));
            this.approveButton.Location = new System.Drawing.Point(322, 3);
            this.approveButton.Name = "approveButton";
            this.approveButton.SelectedTab = false;
            this.approveButton.Size = new System.Drawing.Size(75, 34);
            this.approveButton.TabIndex = 1;
            this.approveButton.Text = "Approve";
            // 
            // amazingPropertyGrid
            // 
            this.amazingPropertyGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.amazingPropertyGrid.AutoScroll = true;
            this.amazingPropertyGrid.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.amazingPropertyGrid.CategoryComparer = null;
            this.amazingPropertyGrid.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.amazingPropertyGrid.Location = new System.Drawing.Point(0, 43);
            this.amazingPropertyGrid.Margin = new System.Windows.Forms.Padding(0);
            this.amazingPropertyGrid.MinLabelWidth = 80;
            this.amazingPropertyGrid.Name = "amazingPropertyGrid";
            this.amazingPropertyGrid.PropertyGridAdapter = null;
            this.amazingPropertyGrid.Size = new System.Drawing.Size(400, 337);
            this.amazingPropertyGrid.TabIndex = 4;
            this.amazingPropertyGrid.WrapContents = false;
            // 
            // AdminDetailsDevice
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.amazingPropertyGrid);
            this.Controls.Add(this.approveButton);
            this.Controls.Add(this.blockButton);
            this.Name = "AdminDetailsDevice";
            this.Size = new System.Drawing.Size(400, 380);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
