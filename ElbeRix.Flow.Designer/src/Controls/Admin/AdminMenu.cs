/*
 * Builds a vertical side menu of admin task buttons; clicking one highlights it and raises
 * NewAdminTask with that task. The constructor creates every button with one shared design, wires
 * clicks, and adds some buttons only when the matching local feature is present. The Reset
 * delegate restores default icons and design on all buttons; it runs before each highlight and
 * when the session ends. On Load, the presenter created in ProvideSession decides whether Devices
 * and Branding stay visible. License violation checks toggle a warning marker on the License
 * button.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ElbeRix.Coding.FeatureFlags;
using ElbeRix.Controls.Designable;
using ElbeRix.Flow.Client.Admin;
using ElbeRix.Flow.Communication.DC;
using ElbeRix.Flow.Communication.DC.Environment;
using ElbeRix.Flow.Designer.Presenter;
using ElbeRix.Flow.Designer.Properties;
using ElbeRix.Flow.Designer.Services;
using ElbeRix.Framework;

namespace ElbeRix.Flow.Designer.Controls.Admin
{
    public class AdminMenu : UserControl, ISessionDependentObject
    {
        private BasicAdminPresenter _presenter;
        /// <summary>
        /// Built in the constructor as a closure over the local button variables, so it can reach
        /// buttons that are not kept as fields.
        /// </summary>
        private readonly Action Reset;
        private readonly MenuButton btnDevices;
        private readonly MenuButton btnBranding;
        private readonly MenuButton btnLicenses;
        private readonly ControlDesign activeDesign;
        /// <summary>
        /// While true, SetButtonAction ignores clicks.
        /// </summary>
        internal bool loading;

        public enum AdminTask
        {
            Users, Roles, Systems, Properties, Languages, Events, AdSync, Licenses, Devices, ExternalProviders, Branding, ExternalAuthentication, Reports
        }

        public event EventHandler<AdminTaskEventArgs> NewAdminTask;

        public AdminMenu()
        {
            // Registration happens before any controls exist; AdminMenu_Load depends on
            // _presenter, which is set only in ProvideSession.
            SessionHandler.Current.RegisterSessionDependentObject(this);

            InitializeComponent();
            // The handler sets or clears the warning marker on btnLicenses.
            LicenseViolationsCheckerService.Instance.LicenseViolationsChecked += (sender, list) => OnLicenseViolationsChecked(list);

            flowLayoutPanel.FlowDirection = FlowDirection.TopDown;

            var design = new ControlDesign
            {
                Font = new Font("Segoe UI", 10),
                ForeColor = Color.Black,
                TransparentColor = BackColor
            };

            activeDesign = design;
            activeDesign.ForeColor = Color.FromArgb(0, 170, 229);

            // Width is the control's width at construction; OnResize keeps button widths matched
            // to later sizes.
            var btnUsers = new MenuButton { Text = @"Users", Design = design, Width = Width, Anchor = AnchorStyles.Left, Height = 40};
            var btnRoles = new MenuButton { Text = @"Roles", Design = design, Width = Width, Anchor = AnchorStyles.Left, Height = 40 };
            var btnSystems = new MenuButton { Text = @"Connectors", Design = design, Width = Width, Anchor = AnchorStyles.Left, Height = 40 };
            var btnProperties = new MenuButton { Text = @"Properties", Design = design, Width = Width, Anchor = AnchorStyles.Left, Height = 40 };
            var btnLanguages = new MenuButton { Text = @"Languages", Design = design, Width = Width, Anchor = AnchorStyles.Left, Height = 40 };
            var btnEvents = new MenuButton { Text = @"System Events", Design = design, Width = Width, Anchor = AnchorStyles.Left, Height = 40 };
            var btnAdSync = new MenuButton { Text = @"Active Directory Sync", Design = design, Width = Width, Anchor = AnchorStyles.Left, Height = 40 };
            btnLicenses = new MenuButton { Text = @"License", Design = design, Width = Width, Anchor = AnchorStyles.Left, Height = 40 };
            // Starts hidden; it is still added to the panel and reset along with the others.
            var btnExternalProviders = new MenuButton { Text = @"External Providers", Design = design, Width = Width, Anchor = AnchorStyles.Left, Height = 40, Visible = false };
            btnDevices = new MenuButton { Text = @"Devices", Design = design, Width = Width, Anchor = AnchorStyles.Left, Height = 40};
            btnBranding = new MenuButton { Text = @"Branding", Design = design, Width = Width, Anchor = AnchorStyles.Left, Height = 40 };
            var btnExternalAuthentication = new MenuButton { Text = @"OpenID Connect", Design = design, Width = Width, Anchor = AnchorStyles.Left, Height = 40 };
            var btnReports = new MenuButton { Text = @"Reports", Design = design, Width = Width, Anchor = AnchorStyles.Left, Height = 40 };

            // Gives every button its 16 px default icon and the shared design. This also covers
            // buttons left out of the panel by feature checks.
            Reset = () =>
            {
                btnUsers.Image = new MultiScaleImage("icon-users", 16).GetImage();
                btnUsers.Design = design;
                btnRoles.Image = new MultiScaleImage("icon-roles", 16).GetImage();
                btnRoles.Design = design;
                btnSystems.Image = new MultiScaleImage("icon-systems", 16).GetImage();
                btnSystems.Design = design;
                btnProperties.Image = new MultiScaleImage("icon-properties", 16).GetImage();
                btnProperties.Design = design;
                btnLanguages.Image = new MultiScaleImage("icon-languages", 16).GetImage();
                btnLanguages.Design = design;
                btnEvents.Image = new MultiScaleImage("icon-system-events", 16).GetImage();
                btnEvents.Design = design;
                btnAdSync.Image = new MultiScaleImage("icon-import-users", 16).GetImage();
                btnAdSync.Design = design;
                btnLicenses.Image = new MultiScaleImage("icon-license", 16).GetImage();
                btnLicenses.Design = design;
                btnExternalProviders.Image = new MultiScaleImage("icon-license", 16).GetImage();
                btnExternalProviders.Design = design;
                btnBranding.Image = new MultiScaleImage("icon-branding", 16).GetImage();
                btnBranding.Design = design;
                btnDevices.Image = new MultiScaleImage("icon-device", 16).GetImage();
                btnDevices.Design = design;
                btnExternalAuthentication.Image = new MultiScaleImage("icon-openid", 16).GetImage();
                btnExternalAuthentication.Design = design;
                btnReports.Image = new MultiScaleImage("icon-reports", 16).GetImage();
                btnReports.Design = design;
            };

            // The initial call sets the default icons before first display.
            Reset();

            // Each handler passes the button, the name of its active icon and its task to
            // SetButtonAction.
            btnUsers.Click += (s, e) => SetButtonAction(btnUsers, "icon-users-active", AdminTask.Users);
            btnRoles.Click += (s, e) => SetButtonAction(btnRoles, "icon-roles-active", AdminTask.Roles);
            btnSystems.Click += (s, e) => SetButtonAction(btnSystems, "icon-systems-active", AdminTask.Systems);
            btnProperties.Click += (s, e) => SetButtonAction(btnProperties, "icon-properties-active", AdminTask.Properties);
            btnLanguages.Click += (s, e) => SetButtonAction(btnLanguages, "icon-languages-active", AdminTask.Languages);
            btnEvents.Click += (s, e) => SetButtonAction(btnEvents, "icon-system-events-active", AdminTask.Events);
            btnAdSync.Click += (s, e) => SetButtonAction(btnAdSync, "icon-import-users-active", AdminTask.AdSync);
            btnExternalProviders.Click += (s, e) => SetButtonAction(btnExternalProviders, "icon-import-users-active", AdminTask.ExternalProviders);
            btnBranding.Click += (s, e) => SetButtonAction(btnBranding, "icon-branding-active", AdminTask.Branding);
            btnLicenses.Click += (s, e) => SetButtonAction(btnLicenses, "icon-license-active", AdminTask.Licenses);
            btnDevices.Click += (s, e) => SetButtonAction(btnDevices, "icon-device-active", AdminTask.Devices);
            btnExternalAuthentication.Click += (s, e) => SetButtonAction(btnExternalAuthentication, "icon-openid-active", AdminTask.ExternalAuthentication);
            btnReports.Click += (s, e) => SetButtonAction(btnReports, "icon-reports-active", AdminTask.Reports);

            // In the top-down panel, the order of these Add calls is the order of the buttons from
            // top to bottom.
            flowLayoutPanel.Controls.Add(btnUsers);
            flowLayoutPanel.Controls.Add(btnRoles);
            flowLayoutPanel.Controls.Add(btnSystems);
            flowLayoutPanel.Controls.Add(btnProperties);
            flowLayoutPanel.Controls.Add(btnLanguages);
            flowLayoutPanel.Controls.Add(btnEvents);
            flowLayoutPanel.Controls.Add(btnAdSync);
            flowLayoutPanel.Controls.Add(btnLicenses);
            flowLayoutPanel.Controls.Add(btnExternalProviders);
            flowLayoutPanel.Controls.Add(btnDevices);
            // Branding is added if either feature is present. AdminMenu_Load can still hide it.
            if (FeatureSet.Local.HasFeature(FlowFeature.ScriptApp) || FeatureSet.Local.HasFeature(FlowFeature.Branding))
            {
                flowLayoutPanel.Controls.Add(btnBranding);
            }

            if (FeatureSet.Local.HasFeature(FlowFeature.OpenIDConnect))
            {
                flowLayoutPanel.Controls.Add(btnExternalAuthentication);
            }

            if (FeatureSet.Local.HasFeature(FlowFeature.Reports))
            {
                flowLayoutPanel.Controls.Add(btnReports);
            }
        }

        /// <summary>
        /// Resets all buttons first, so only the clicked one ends up highlighted. Example: clicking
        /// Roles after Users puts "icon-users" back on Users and gives Roles "icon-roles-active"
        /// with the active design, then raises NewAdminTask with Roles.
        /// </summary>
        private void SetButtonAction(MenuButton btn, string icon, AdminTask task)
        {
            if (loading) return;
            Reset();
            btn.Design = activeDesign;
            btn.Image = new MultiScaleImage(icon, 16).GetImage();
            NewAdminTask?.Invoke(this, new AdminTaskEventArgs()
            {
                Task = task
            });
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            // Every child of the panel is a MenuButton, so the cast holds. Each button is
            // stretched to the menu's current width.
            foreach (MenuButton c in flowLayoutPanel.Controls)
            {
                c.Width = Width;
            }
        }

        public void ProvideSession(AdminSession adminSession)
        {
            // Each new session replaces the previous presenter.
            _presenter = new BasicAdminPresenter(adminSession);
        }

        public void SessionEnded(bool hard)
        {
            // Drops any highlight, whether or not the end is hard.
            Reset();
        }

        public bool TryUnloadSessionDependencies()
        {
            // Always reports that unloading may proceed.
            return true;
        }

        /// <summary>
        /// Async event handler: visibility of Devices and Branding is decided only after the
        /// presenter's calls complete.
        /// </summary>
        private async void AdminMenu_Load(object sender, EventArgs e)
        {
            if(btnDevices != null)
                btnDevices.Visible = await _presenter.ShowDeviceManagementAsync();
            if (btnBranding != null)
            {
                try
                {
                    // The branding call starts here and is awaited inside the try, so a failure
                    // from it turns into a hidden button.
                    var licenseInfo = _presenter.ShowBranding();
                    // Null usage rights count as not allowed and hide the button.
                    btnBranding.Visible = AdminContentLicensing.GetServerUsageRights(await licenseInfo)?.AllowBranding ?? false;
                }
                catch
                {
                    btnBranding.Visible = false;
                }
            }
        }

        private void OnLicenseViolationsChecked(IEnumerable<SharedLicenseViolation> list)
        {
            // Any violation shows the warning; an empty list clears it.
            btnLicenses.ShowWarning = list.Any();
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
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
            this.flowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.SuspendLayout();
            // 
            // flowLayoutPanel
            // 
            this.flowLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanel.Name = "flowLayoutPanel";
            this.flowLayoutPanel.Size = new System.Drawing.Size(227, 150);
            this.flowLayoutPanel.TabIndex = 0;
            // 
            // AdminMenu
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.flowLayoutPanel);
            this.Name = "AdminMenu";
            this.Size = new System.Drawing.Size(227, 150);
            this.Load += new System.EventHandler(this.AdminMenu_Load);
            this.ResumeLayout(false);

        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel;
        #endregion
    }

    /// <summary>
    /// Carries the task chosen in NewAdminTask.
    /// </summary>
    public class AdminTaskEventArgs
    {
        public AdminMenu.AdminTask Task { get; set; }
    }
}
