/*
 * Hosts one details editor, an AdminDetailsBase subclass, docked inside mainPanel and chosen by
 * the runtime type of the selected item. HandleDetails detaches the previous editor and asks
 * GetMainControl to build and load the matching one. It adds the new editor only if loading was
 * not cancelled. Saved changes are forwarded as DetailsUpdated, reverted changes hide the panel
 * through Clear, and CheckChanges offers to save or revert pending edits in the hosted editor.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Threading;
using System.Threading.Tasks;

using ElbeRix.Flow.Designer.Controls.Admin.Details;
using ElbeRix.Flow.Designer.Controls.Branding;

using ElbeRix.Flow.Designer.Model;
using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Flow.Communication.DC.Administration.Branding;

namespace ElbeRix.Flow.Designer.Controls.Admin
{
    public class AdminDetails : UserControl
    {
        private System.ComponentModel.IContainer components = null;
        private Panel mainPanel;

        /// <summary>
        /// Raised after the hosted editor reports saved changes, and after a connector
        /// configuration editor raises ClearDetails.
        /// </summary>
        public event EventHandler DetailsUpdated;

        /// <summary>
        /// InitializeComponent must run first so that mainPanel exists; Clear then keeps the panel
        /// hidden until details are first shown.
        /// </summary>
        public AdminDetails()
        {
            InitializeComponent();

            Clear();
        }

        /// <summary>
        /// Does nothing when no editor is hosted, it has no changes, or it sets IgnoreChanges.
        /// Otherwise a modal Yes/No prompt decides: Yes awaits SaveChanges and No calls
        /// RevertChanges.
        /// </summary>
        public async Task CheckChanges()
        {
            var detailsControl = mainPanel
                    .Controls.OfType<AdminDetailsBase>()
                    .FirstOrDefault();
                
            if (detailsControl == null || !detailsControl.IsChanged || detailsControl.IgnoreChanges) return;
            
            if (MessageBox.Show(this, "Changes have been made, save these?", "Save changes", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                await detailsControl.SaveChanges();
            }
            else detailsControl.RevertChanges();
        }

        /// <summary>
        /// Only hides the panel; the hosted editor stays in it and is not disposed.
        /// </summary>
        public void Clear()
        {
            mainPanel.Hide();
        }
        
        /// <summary>
        /// Passing null only detaches the current editor: the method unhooks and disposes it, then
        /// returns without changing the panel's visibility or contents.
        /// </summary>
        public async Task HandleDetails(object data, CancellationToken token)
        {
            var oldControl = mainPanel
                    .Controls.OfType<AdminDetailsBase>()
                    .FirstOrDefault();
            
            if (oldControl != null)
            {
                oldControl.ChangesSaved -= ChangedSavedEvent;
                oldControl.ChangesReverted -= ChangesRevertedEvent;
                // The old editor is disposed unless the new item is a SharedTheme, in which case
                // it is only removed from the panel by the Controls.Clear below.
                if(!(data is SharedTheme)) oldControl.Dispose();
            }
            
            if (data == null)
            {
                return;
            }

            // The panel is shown and emptied before the await, so it stays visible and blank while
            // the new editor loads.
            mainPanel.Visible = true;
            
            mainPanel.Controls.Clear();

            try
            {
                var mainControl = await GetMainControl(data, token);

                // A null editor means the item type has no case in GetMainControl. A token
                // cancelled during loading also leaves the panel empty, so an earlier load that
                // finishes late is not added.
                if (mainControl == null || token.IsCancellationRequested) return;
                
                mainControl.ChangesSaved += ChangedSavedEvent;
                mainControl.ChangesReverted += ChangesRevertedEvent;
                mainControl.Dock = DockStyle.Fill;
                mainPanel.Controls.Add(mainControl);
            }
            catch(OperationCanceledException)
            {}
            catch(Exception ex)
            {
                // Cancellation is swallowed silently above; any other failure while building or
                // loading is reported by its message alone and leaves the panel empty.
                MessageBox.Show(ex.Message, "Unable to load details", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        
        private void ChangedSavedEvent()
        {
            DetailsUpdated?.Invoke(this, EventArgs.Empty);
        }
        
        private void ChangesRevertedEvent()
        {
            Clear();
        }
        /// <summary>
        /// Maps the item's runtime type to a new editor and loads it. Only the user profile,
        /// connector configuration, event configuration and report editors are awaited, and only
        /// the user profile and connector editors receive the token. An unmatched type returns
        /// null.
        /// </summary>
        private async Task<AdminDetailsBase> GetMainControl(object data, CancellationToken token)
        {
            switch(data)
            {
                case SharedTheme themeInfo:
                    var brandingDetails = new BrandingThemeDetails();
                    brandingDetails.Reload(themeInfo);
                    return brandingDetails;
                case SharedRoleTree roleInfo:
                    var roleTreeDetails = new AdminDetailsRoleTree();
                    roleTreeDetails.Reload(roleInfo);
                    return roleTreeDetails;
                case SharedUserProfile userProfileInfo:
                    var userProfileGrid = new AdminDetailsUserProfile(token);
                    await userProfileGrid.Reload(userProfileInfo);
                    return userProfileGrid;
                case SharedCustomProperty customPropertyInfo:
                    var cusPropDetails = new AdminDetailsCustomProperty();
                    cusPropDetails.Reload(customPropertyInfo);
                    return cusPropDetails;
                case SharedDevice deviceInfo:
                    var deviceDetails = new AdminDetailsDevice();
                    deviceDetails.Reload(deviceInfo);
                    return deviceDetails;
                case SharedConnectorConfiguration connectorInfo:
                    var connectorGrid = new AdminDetailsConnectorConfiguration(token);
                    // Hides the panel and raises DetailsUpdated, passing on the editor's own
                    // sender and args instead of this control.
                    connectorGrid.ClearDetails += (sender, args) =>
                    {
                        this.Clear();
                        DetailsUpdated?.Invoke(sender, args);
                    };
                    await connectorGrid.Reload(connectorInfo);
                    return connectorGrid;
                case SharedLanguage languageInfo:
                    var langDetails = new AdminDetailsLanguage();
                    langDetails.Reload(languageInfo);
                    return langDetails;
                case SharedEventConfiguration eventInfo:
                    var eventGrid = new AdminDetailsEventConfiguration();
                    await eventGrid.Reload(eventInfo);
                    return eventGrid;
                case SharedExternalProvider externalProviderInfo:
                    var extProviderDetails = new AdminDetailsExternalProvider();
                    extProviderDetails.Reload(externalProviderInfo);
                    return extProviderDetails;
                case SharedUltimateOpenIdConfiguration openidInfo:
                    var openidDetails = new AdminDetailsOpenIdConfiguration();
                    openidDetails.Reload(openidInfo);
                    return openidDetails;
                case DesignerAdConfiguration aconfInfo:
                    var adConfDetails = new AdminDetailsAdConfiguration();
                    adConfDetails.Reload(aconfInfo);
                    return adConfDetails;
                case DesignerDetailReport reportInfo:
                    var designerReportGrid = new AdminDetailsReport();
                    await designerReportGrid.Reload(reportInfo);
                    return designerReportGrid;
                case DesignerAzureAdConfiguration aadInfo:
                    var aadDetails = new AdminDetailsAzureAdConfiguration();
                    aadDetails.Reload(aadInfo);
                    return aadDetails;
                // The customer license editor is created without loading the item.
                case DesignerLicenseCustomer _:
                    return new AdminDetailsLicenseCustomer();
                case DesignerLicenseDemo demoLicense:
                    var demoDetails = new AdminDetailsLicenseDemo();
                    demoDetails.Reload(demoLicense);
                    return demoDetails;
            }

            return null;
        }

        /// <summary>
        /// Disposes the designer container if one exists; base.Dispose releases the child controls,
        /// including mainPanel and the hosted editor.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout is suspended while the panel is set up and resumed without forcing a layout pass;
        /// the panel fills the control at its 429 by 422 design size.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainPanel = new Panel();
            this.SuspendLayout();

            this.mainPanel.BorderStyle = BorderStyle.FixedSingle;
            this.mainPanel.Dock = DockStyle.Fill;
            this.mainPanel.Location = new Point(0, 0);
            this.mainPanel.Name = "mainPanel";
            this.mainPanel.Size = new Size(429, 422);
            this.mainPanel.TabIndex = 2;

            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.mainPanel);
            this.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.Name = "AdminDetails";
            this.Size = new Size(429, 422);
            this.ResumeLayout(false);
        }
    }
}
