/*
 * Shows an Active Directory sync configuration in a property grid and saves it through the
 * presenter. Reload binds one DesignerAdConfiguration instance to the grid and replaces the editor
 * for its Password property with a masked text box that writes edits straight into that instance.
 * Save checks the sync time, encrypts the password only while the presenter call runs, and then
 * puts the plain text back. The Azure control reuses the validation routine.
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
    public class AdminDetailsAdConfiguration : AdminDetailsGridView
    {
        private DesignerAdConfiguration AdConfiguration { get; set; }

        /// <summary>
        /// Must run before Save, which reads AdConfiguration. A null argument is replaced by a
        /// default instance built with 0, 0, null, false, so the grid always has an object to
        /// reflect over.
        /// </summary>
        public void Reload(DesignerAdConfiguration adConfiguration)
        {
            this.AdConfiguration = adConfiguration ?? new DesignerAdConfiguration(0, 0, null, false);
            var amazingPropertyGridAdapter = new ReflectingPropertyGridAdapter(this.AdConfiguration);
            // Only the property named exactly "Password" gets the masked text box; every other
            // property keeps the adapter's default editor.
            amazingPropertyGridAdapter.BeforeDisplayProperty += (s, e) =>
                                                              {
                                                                  if (e.PropertyInfo.Name == "Password")
                                                                  {
                                                                      var tb = new TextBoxContainer();
                                                                      tb.TextBox.UseSystemPasswordChar = true;
                                                                      tb.TextBox.Text = this.AdConfiguration.Password;
                                                                      // Each keystroke copies the text into the model and
                                                                      // notifies the grid, so the model is current without
                                                                      // a separate commit step.
                                                                      tb.TextBox.TextChanged += (a, b) =>
                                                                                                {
                                                                                                    this.AdConfiguration.Password = tb.TextBox.Text;
                                                                                                    this.amazingPropertyGrid.OnPropertyChanged();
                                                                                                };
                                                                      e.Control = tb;
                                                                  }
                                                              };
            this.amazingPropertyGrid.PropertyGridAdapter = amazingPropertyGridAdapter;
            // The width lookup and the resize handling both use the type name as their key.
            this.amazingPropertyGrid.SetLabelColumnWidth(AmazingGridColumnWidthHelper.GetLabelColumnWidth(nameof(DesignerAdConfiguration)));
            AmazingGridColumnWidthHelper.AttachResizeEndedEvents(nameof(DesignerAdConfiguration), this.amazingPropertyGrid);
            FlowHelpProvider.SetHelpKeyword(this, "flow-studio/environment/active-directory-sync");
        }

        /// <summary>
        /// Returns false only when validation fails. Exceptions from the presenter call propagate
        /// after the finally block restores the password. An empty or whitespace-only password is
        /// sent as it is, without encryption.
        /// </summary>
        protected override async Task<bool> Save()
        {
            var errorMessage = ValidateSynSourceBase(this.AdConfiguration);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                MessageBox.Show(errorMessage, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            var plainPassword = this.AdConfiguration.Password;
            if (!String.IsNullOrWhiteSpace(this.AdConfiguration.Password))
            {
                // The password is replaced in place by its encrypted form until the save call
                // finishes, after which the plain text is put back.
                this.AdConfiguration.Password = Crypto.EncryptStringAES(this.AdConfiguration.Password, Crypto.SharedSecret.AdminEncryptionSharedSecret2021Sep.ToString());
            }

            try
            {
                await this.ProgressService.ExecuteWithProgress(this.Presenter.SaveAdLdapConfigAsync(this.AdConfiguration));
            }
            finally
            {
                // Without this restore the model behind the grid would keep ciphertext, and the
                // next Save would encrypt it a second time.
                this.AdConfiguration.Password = plainPassword;
            }
            return true;
        }

        /// <summary>
        /// Collects every error rather than stopping at the first: an hour outside 0 to 24
        /// inclusive, or a minute outside 0 to 59 inclusive. For hour 25 and minute 60 the result
        /// is the hour message, a newline, then the minute message. An empty string means the
        /// values are valid.
        /// </summary>
        public static string ValidateSynSourceBase(DesignerSyncSourceBase designerSyncSourceBase)
        {
            var errorMessage = string.Empty;

            if (designerSyncSourceBase.SyncHour < 0 || designerSyncSourceBase.SyncHour > 24)
            {
                errorMessage += "Hour must be in the range of 0 and 24\n";
            }

            if (designerSyncSourceBase.SyncMinute < 0 || designerSyncSourceBase.SyncMinute > 59)
            {
                errorMessage += "Minute must be in the range of 0 and 59";
            }

            return errorMessage;
        }
    }
}
