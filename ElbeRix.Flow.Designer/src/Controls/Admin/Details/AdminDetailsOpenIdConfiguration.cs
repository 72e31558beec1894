using System.Threading.Tasks;
using System.Windows.Forms;
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Flow.Communication.DC.Administration;

namespace ElbeRix.Flow.Designer.Controls.Admin.Details
{
    /// <summary>
    /// Editor of the environment's OpenID sign-in settings.
    /// </summary>
    public class AdminDetailsOpenIdConfiguration : AdminDetailsGridView
    {
        public SharedUltimateOpenIdConfiguration OpenIdConfiguration { get; set; }

        /// <summary>
        /// A null configuration is replaced by an empty one so the grid and Save always have an
        /// object to work on.
        /// </summary>
        public void Reload(SharedUltimateOpenIdConfiguration openIdConfiguration)
        {
            this.OpenIdConfiguration = openIdConfiguration ?? new SharedUltimateOpenIdConfiguration();
            this.amazingPropertyGrid.PropertyGridAdapter = new ReflectingPropertyGridAdapter(this.OpenIdConfiguration);
            this.amazingPropertyGrid.SetLabelColumnWidth(AmazingGridColumnWidthHelper.GetLabelColumnWidth(nameof(SharedUltimateOpenIdConfiguration)));
            AmazingGridColumnWidthHelper.AttachResizeEndedEvents(nameof(SharedUltimateOpenIdConfiguration), this.amazingPropertyGrid);
        }

        protected override async Task<bool> Save()
        {
            // Active OpenID sign-in needs the provider and the client it signs in as.
            if (this.OpenIdConfiguration.IsActive && (string.IsNullOrWhiteSpace(this.OpenIdConfiguration.Authority) || string.IsNullOrWhiteSpace(this.OpenIdConfiguration.ClientId)))
            {
                MessageBox.Show("Authority and client id are required to activate OpenID sign-in.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            return await this.ProgressService.ExecuteWithProgress(this.Presenter.SaveOpenIdConfiguartionAsync(this.OpenIdConfiguration));
        }
    }
}
