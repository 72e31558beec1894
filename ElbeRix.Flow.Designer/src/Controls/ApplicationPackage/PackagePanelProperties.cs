/*
 * Panel that lists an application package's custom properties, with add, edit and remove buttons.
 * ReloadProperties takes the lock state, property list and package id from a configuration and
 * fills the grid. Add and edit open an AddOrEditPropertyForm anchored under the clicked button and
 * handed the same list and id. Remove deletes the selected properties from the list and saves it
 * through the presenter. Both removal and the form's own change event raise PropertiesModified.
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
    public class PackagePanelProperties : PackagePanelPropertiesWorkaround
    {
        private IContainer components;

        public event Action PropertiesModified;
        public List<SharedCustomProperty> Properties { get; private set; } = new List<SharedCustomProperty>();

        private AppPackagePropertiesGridView GridView { get; }

        public PackagePanelProperties()
        {
            ListTitle.Text = "Properties";

            GridView = new AppPackagePropertiesGridView
            {
                Dock = DockStyle.Fill
            };

            GridView.SelectionChanged += (s, e) => GridView_SelectionChanged(s as DataGridView);
            GridPanel.Controls.Add(GridView);

            AddButton.Click += AddButton_Click;
            RemoveButton.Click += async (s, a) => await RemoveButton_Click();
            EditButton.Click += EditButton_Click;

            PictureBox.Image = new MultiScaleImage("icon-properties", 16).GetImage();
        }

        public void ReloadProperties(SharedApplicationPackageConfiguration configuration)
        {
            // A null configuration is passed on as unlocked.
            ApplicationPackageLocked(configuration != null && configuration.Locked);
            // Properties is the configuration's own list, not a copy, so removals below change it
            // too.
            Properties = configuration?.Properties ?? new List<SharedCustomProperty>();
            // With no configuration the id becomes Guid.Empty.
            ApplicationPackageId = configuration?.Identifier ?? Guid.Empty;
            GridView.Reload(Properties);
        }

        private void AddButton_Click(object sender, EventArgs e)
        {
            try
            {
                var form = CreatePropertyForm(AddButton, new SharedCustomProperty());
                // Show is not modal, so the handler returns while the form stays open; only errors
                // from creating or showing the form reach the message box.
                form.Show();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Add property exception",
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private async Task RemoveButton_Click()
        {
            try
            {
                // With no selection nothing is removed, saved or raised.
                if (GridView.SelectedRowsData.Any() == false)
                    return;

                GridView.SelectedRowsData.ForEach(r => this.Properties.Remove(r));
                // The whole remaining list is saved. If the save throws, the error is shown and
                // PropertiesModified is not raised, but the removals stay in Properties.
                await ApplicationPackagePresenter.SaveApplicationPackageProperties(ApplicationPackageId, Properties);
                PropertiesModified?.Invoke();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Remove property exception",
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void EditButton_Click(object sender, EventArgs e)
        {
            var selectedProperty = GridView.SelectedRowDataOrNull;
            if (selectedProperty == null)
                return;

            try
            {
                var form = CreatePropertyForm(EditButton, selectedProperty);
                form.Show();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Edit property exception",
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private AddOrEditPropertyForm CreatePropertyForm(Control button, SharedCustomProperty currentProperty)
        {
            // Example: an 80 by 24 button gives the point (40, 24), the middle of its bottom edge,
            // converted to screen coordinates as the form's anchor.
            var formPoint = button.PointToScreen(new System.Drawing.Point(button.Width / 2, button.Height));
            var form = new AddOrEditPropertyForm { AnchorPoint = formPoint };
            form.Init(currentProperty, Properties, ApplicationPackageId);
            // Relays the form's change notice to this panel's subscribers.
            form.PropertiesModified += () => PropertiesModified?.Invoke();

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
