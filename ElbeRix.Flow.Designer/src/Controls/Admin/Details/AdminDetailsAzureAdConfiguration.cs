/*
 * Edits and saves an Azure AD sync configuration the same way the Active Directory control does,
 * with ApplicationSecret as the masked and encrypted field. Reload binds one instance to the
 * property grid, and the grid's secret text box writes each edit back into that instance. Save
 * checks the sync time with the shared AD validator, encrypts the secret only for the presenter
 * call, and restores the plain value in a finally block. Unlike the AD control, it sets no help
 * keyword.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using Elberix.Flow.Studio.Common;
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Cryptography;
using ElbeRix.Flow.Designer.Model;

namespace ElbeRix.Flow.Designer.Controls.Admin.Details
{
    public class AdminDetailsAzureAdConfiguration : AdminDetailsGridView
    {
        public DesignerAzureAdConfiguration AzureAdConfiguration { get; set; }

        public void Reload(DesignerAzureAdConfiguration azureAdConfiguration)
        {
            // A null argument becomes a default instance, so after Reload, Save never validates a
            // null object.
            this.AzureAdConfiguration = azureAdConfiguration ?? new DesignerAzureAdConfiguration(0, 0, null, false);
            var amazingPropertyGridAdapter = new ReflectingPropertyGridAdapter(this.AzureAdConfiguration);
            amazingPropertyGridAdapter.BeforeDisplayProperty += (s, e) =>
            {
                // The property name is matched as a literal string, so renaming ApplicationSecret
                // on the model would silently drop the masking.
                if (e.PropertyInfo.Name == "ApplicationSecret")
                {
                    var tb = new TextBoxContainer();
                    tb.TextBox.UseSystemPasswordChar = true;
                    tb.TextBox.Text = this.AzureAdConfiguration.ApplicationSecret;
                    tb.TextBox.TextChanged += (a, b) =>
                    {
                        this.AzureAdConfiguration.ApplicationSecret = tb.TextBox.Text;
                        this.amazingPropertyGrid.OnPropertyChanged();
                    };
                    e.Control = tb;
                }
            };
            this.amazingPropertyGrid.PropertyGridAdapter = amazingPropertyGridAdapter;
            this.amazingPropertyGrid.SetLabelColumnWidth(AmazingGridColumnWidthHelper.GetLabelColumnWidth(nameof(DesignerAzureAdConfiguration)));
            AmazingGridColumnWidthHelper.AttachResizeEndedEvents(nameof(DesignerAzureAdConfiguration), this.amazingPropertyGrid);
        }

        protected override async Task<bool> Save()
        {
            var errorMessage = AdminDetailsAdConfiguration.ValidateSynSourceBase(AzureAdConfiguration);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                MessageBox.Show(errorMessage, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            var plainSecret = this.AzureAdConfiguration.ApplicationSecret;
            // Empty or whitespace-only secrets skip encryption and are sent as they are.
            if (!String.IsNullOrWhiteSpace(this.AzureAdConfiguration.ApplicationSecret))
            {
                // The secret is replaced in place by its encrypted form until the save call
                // finishes, after which the plain text is put back.
                this.AzureAdConfiguration.ApplicationSecret = Crypto.EncryptStringAES(this.AzureAdConfiguration.ApplicationSecret, Crypto.SharedSecret.AdminEncryptionSharedSecret2021Sep.ToString());
            }

            try
            {
                await this.ProgressService.ExecuteWithProgress(this.Presenter.SaveAdAzureConfigAsync(this.AzureAdConfiguration));
            }
            finally
            {
                // Runs even when the save throws, so the grid's model always returns to plain
                // text.
                this.AzureAdConfiguration.ApplicationSecret = plainSecret;
            }
            return true;
        }
    }
}
