/*
 * Panel that lists an application package's role groups, with add, edit and remove buttons,
 * working like the properties panel. ReloadRoles takes the lock state, group list and package id
 * from a configuration and fills the grid. Add and edit open an AddOrEditRoleForm as a modal
 * dialog anchored under the clicked button and handed the same list and id. Remove deletes the
 * selected groups and saves the list through the presenter. Both removal and the form's change
 * event raise RolesModified.
 */
using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Flow.Communication.DC.ApplicationPackageConfiguration;
using ElbeRix.Flow.Designer.Controls.ApplicationPackage.GridView;
using ElbeRix.Flow.Designer.Forms.ApplicationPackage;
using ElbeRix.Flow.Designer.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Controls.ApplicationPackage
{
    public class PackagePanelRoles : PackagePanelRolesWorkaround
    {
        private IContainer components;

        public event Action RolesModified;

        public List<SharedRoleTree> RoleGroups { get; private set; } = new List<SharedRoleTree>();
        private AppPackageRolesGridView GridView { get; }

        public PackagePanelRoles()
        {
            ListTitle.Text = "Roles";

            GridView = new AppPackageRolesGridView
            {
                Dock = DockStyle.Fill
            };

            GridView.SelectionChanged += (s, e) => GridView_SelectionChanged(s as DataGridView);
            GridPanel.Controls.Add(GridView);

            AddButton.Click += AddButton_Click;
            RemoveButton.Click += async (s, a) => await RemoveButton_Click();
            EditButton.Click += EditButton_Click;

            PictureBox.Image = new MultiScaleImage("icon-roles", 16).GetImage();
        }

        public void ReloadRoles(SharedApplicationPackageConfiguration configuration)
        {
            // A null configuration is passed on as unlocked, and the id below becomes Guid.Empty.
            ApplicationPackageLocked(configuration != null && configuration.Locked);
            // RoleGroups is the configuration's own list, not a copy, so removing groups below
            // changes it too.
            RoleGroups = configuration?.RoleTrees ?? new List<SharedRoleTree>();
            ApplicationPackageId = configuration?.Identifier ?? Guid.Empty;
            GridView.Reload(RoleGroups);
        }

        private void AddButton_Click(object sender, EventArgs e)
        {
            try
            {
                // The dialog is modal and disposed once ShowDialog returns. Both close-on flags
                // are cleared before it opens, so focus loss or the mouse leaving does not end it.
                using (var form = CreateRoleForm(AddButton, new SharedRoleTree()))
                {
                    form.CloseOnDeactivate = false;
                    form.CloseOnMouseOutsideOfForm = false;
                    form.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Add role exception",
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private async Task RemoveButton_Click()
        {
            try
            {
                // Nothing is removed or saved when no row is selected.
                if (GridView.SelectedRowsData.Any() == false)
                    return;

                GridView.SelectedRowsData.ForEach(r => this.RoleGroups.Remove(r));
                // Saves the remaining groups. A failed save shows the error, leaves the removals
                // in RoleGroups and skips RolesModified.
                await ApplicationPackagePresenter.SaveApplicationPackageRoleGroups(ApplicationPackageId, RoleGroups);
                RolesModified?.Invoke();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Remove tab exception",
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void EditButton_Click(object sender, EventArgs e)
        {
            // Edit does nothing without a selected row.
            var selectedRole = GridView.SelectedRowDataOrNull;
            if (selectedRole == null)
                return;

            try
            {
                using (var form = CreateRoleForm(EditButton, selectedRole))
                {
                    form.CloseOnDeactivate = false;
                    form.CloseOnMouseOutsideOfForm = false;
                    form.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Edit role exception",
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private AddOrEditRoleForm CreateRoleForm(Control button, SharedRoleTree currentRoleGroup)
        {
            // Anchors the form at the middle of the button's bottom edge, in screen coordinates.
            var formPoint = button.PointToScreen(new System.Drawing.Point(button.Width / 2, button.Height));
            var form = new AddOrEditRoleForm { AnchorPoint = formPoint };
            form.Init(currentRoleGroup, RoleGroups, ApplicationPackageId);
            // Relays the form's change notice to this panel's subscribers.
            form.RolesModified += () => RolesModified?.Invoke();

            return form;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            this.AutoScaleMode = AutoScaleMode.Font;
        }
    }
}
