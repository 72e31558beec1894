using System;
using System.Collections;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using ElbeRix.Flow.Client.Admin;
using ElbeRix.Flow.Communication.DC.Environment;
using ElbeRix.Flow.Designer.Model;
using Elberix.Flow.Studio.Common;

namespace ElbeRix.Flow.Designer.Controls.Admin
{
    /// <summary>
    /// The admin licences page: what the server's licence allows (clients and features, users per
    /// type, apps, connectors) beside what is used now. Its links ask for the licence details pane
    /// (enter a customer licence key, or the licence as it stands) through RequestDetails.
    /// </summary>
    public class LicenseAdminContent : UserControl, ISessionDependentObject
    {
        private readonly FlowLayoutPanel layout;
        private readonly ProgressService progressService;
        private AdminSession adminSession;
        private SharedLicenseInfo licenseInfo;

        /// <summary>
        /// Raised with the object whose details pane should open: a DesignerLicenseCustomer or a
        /// DesignerLicenseDemo.
        /// </summary>
        public event EventHandler<object> RequestDetails;

        public LicenseAdminContent()
        {
            if (!DesignMode)
                SessionHandler.Current.RegisterSessionDependentObject(this);
            Disposed += (s, e) => SessionHandler.Current.UnregisterSessionDependentObject(this);

            BackColor = Color.White;
            layout = new FlowLayoutPanel
            {
                Dock = DockStyle.Fill,
                FlowDirection = FlowDirection.TopDown,
                WrapContents = false,
                AutoScroll = true,
                Padding = new Padding(20)
            };
            Controls.Add(layout);
            progressService = new ProgressService(this);
        }

        public void ProvideSession(AdminSession session)
        {
            adminSession = session;
        }

        public void SessionEnded(bool hard)
        {
            licenseInfo = null;
            layout.Controls.Clear();
        }

        public bool TryUnloadSessionDependencies()
        {
            return true;
        }

        /// <summary>
        /// Reads the licence from the server and rebuilds the page from it.
        /// </summary>
        public async Task RefreshLicenseInfo()
        {
            var session = adminSession;
            licenseInfo = session == null
                ? null
                : await progressService.ExecuteWithProgress(Task.Run(() => session.EnvironmentConfigurationSession.GetLicenceInfo()));
            ShowLicenseInfo();
        }

        private void ShowLicenseInfo()
        {
            layout.SuspendLayout();
            layout.Controls.Clear();

            AddLink("Enter customer license", () => RequestDetails?.Invoke(this, new DesignerLicenseCustomer()));

            var rights = AdminContentLicensing.GetServerUsageRights(licenseInfo);
            if (rights == null)
            {
                AddTitle("No license information is available.");
                layout.ResumeLayout();
                return;
            }

            AddLink("Show license details", () => RequestDetails?.Invoke(this, new DesignerLicenseDemo { LicenseInfo = licenseInfo }));

            // The usage state is compared field by field with the rights; without one nothing is in use.
            var usage = AdminContentLicensing.GetCurrentUsageRights(licenseInfo)
                ?? new ElbeRix.Flow.Home.Communication.DC.License.Content.FlowServerUsageRights();

            AddTitle("Clients and features");
            AddGrid(AdminContentLicensing.CreateClientLicenseInfoList(rights));
            AddTitle("Users");
            AddGrid(AdminContentLicensing.CreateUserTypesLicenseInfoList(rights, usage));
            AddTitle("Apps");
            AddGrid(AdminContentLicensing.CreateApplicationLicenseInfoList(rights, usage));
            AddTitle("Connectors");
            AddGrid(AdminContentLicensing.CreateConnectorLicenseInfoList(licenseInfo));

            layout.ResumeLayout();
        }

        private void AddTitle(string text)
        {
            layout.Controls.Add(new Label
            {
                Text = text,
                AutoSize = true,
                Font = new Font("Segoe UI", 11f, FontStyle.Bold),
                Margin = new Padding(0, 12, 0, 4)
            });
        }

        private void AddLink(string text, Action onClick)
        {
            var link = new LinkLabel { Text = text, AutoSize = true, Margin = new Padding(0, 0, 0, 4) };
            link.LinkClicked += (s, e) => onClick();
            layout.Controls.Add(link);
        }

        private void AddGrid(IList rows)
        {
            var grid = new DataGridView
            {
                DataSource = rows,
                ReadOnly = true,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                RowHeadersVisible = false,
                BackgroundColor = Color.White,
                BorderStyle = BorderStyle.None,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                Width = 600,
                Height = (rows.Count + 1) * 24 + 4
            };
            layout.Controls.Add(grid);
        }
    }
}
