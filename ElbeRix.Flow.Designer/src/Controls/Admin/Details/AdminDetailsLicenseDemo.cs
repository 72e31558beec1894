using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Flow.Designer.Model;

namespace ElbeRix.Flow.Designer.Controls.Admin.Details
{
    /// <summary>
    /// Read-only view of the rights the server's license grants; nothing here can be saved.
    /// </summary>
    public class AdminDetailsLicenseDemo : AdminDetailsGridView
    {
        public DesignerLicenseDemo License { get; set; }

        public void Reload(DesignerLicenseDemo license)
        {
            this.License = license ?? new DesignerLicenseDemo();
            this.buttonSave.Enabled = this.buttonRevert.Enabled = false;

            // Without license rights the grid stays empty.
            var rights = AdminContentLicensing.GetServerUsageRights(this.License.LicenseInfo);
            if (rights == null)
            {
                return;
            }

            this.amazingPropertyGrid.PropertyGridAdapter = new ReflectingPropertyGridAdapter(rights) { ReadOnly = true };
            this.amazingPropertyGrid.SetLabelColumnWidth(AmazingGridColumnWidthHelper.GetLabelColumnWidth(nameof(DesignerLicenseDemo)));
            AmazingGridColumnWidthHelper.AttachResizeEndedEvents(nameof(DesignerLicenseDemo), this.amazingPropertyGrid);
        }
    }
}
