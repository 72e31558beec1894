/*
 * Edits an external provider's name, authorization URL and scopes in the admin property grid, then
 * saves them through the presenter. Reload binds type controls whose callbacks write edits
 * straight back to ExternalProvider. It hides Scopes and Id from the reflecting adapter and shows
 * scopes as a tag cloud instead. Clicking that cloud opens a ScopesEditorForm, and confirming the
 * form calls Reload again to rebuild the grid. Save sends the provider and its scopes in one call
 * wrapped in a progress display.
 */
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Controls.PropertyGrid.Model;
using ElbeRix.Controls.TypeControls;
using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Flow.Designer.Forms;
using System;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Controls.Admin.Details
{
    public class AdminDetailsExternalProvider : AdminDetailsGridView
    {
        public SharedExternalProvider ExternalProvider { get; set; }

        #region Display

        public void Reload(SharedExternalProvider externalProvider)
        {
            // A null argument becomes a new empty provider, and both the parameter and the
            // property then refer to it.
            ExternalProvider = externalProvider = externalProvider ?? new SharedExternalProvider();

            buttonSave.Visible = true;
            buttonSave.Enabled = true;
            buttonRevert.Visible = false;

            var externalProviderAdapter = new ReflectingPropertyGridAdapter(ExternalProvider);
            externalProviderAdapter.IgnoreProperties.Add(typeof(SharedExternalProvider).GetProperty("Scopes"));
            externalProviderAdapter.IgnoreProperties.Add(typeof(SharedExternalProvider).GetProperty("Id"));
            externalProviderAdapter.BeforeDisplayProperty += (s, e) =>
            {
                switch (e.PropertyInfo.Name)
                {
                    case "Name":
                        var txtName = new TypeControl();
                        // The callback stores the edited value as a string; a value that is not a
                        // string is stored as null.
                        txtName.Bind(typeof(string), null, (val, script) => ExternalProvider.Name = val as string);
                        txtName.SetValue(ExternalProvider.Name, false);
                        e.Control = txtName;
                        break;
                    case "AuthorizationURL":

                        var txtUrl = new TypeControl();
                        txtUrl.Bind(typeof(string), null, (val, script) => ExternalProvider.AuthorizationURL = val as string);
                        txtUrl.SetValue(ExternalProvider.AuthorizationURL, false);
                        e.Control = txtUrl;
                        break;
                }
            };

            // A new form is created on each Reload and receives the local provider reference by
            // ref.
            var rolesForm = new ScopesEditorForm(ref externalProvider)
            {
                StartPosition = FormStartPosition.CenterParent,
                Text = "Scopes"
            };

            // Each scope becomes one tag labelled with its name; clicking the cloud opens the
            // scopes form modally.
            var rolesTags = new TagCloudControl(ExternalProvider.Scopes.Select(r => new TagControl
            {
                Text = r.Name,
                BackColor = Color.FromArgb(150, 0, 170, 229),
                ForeColor = Color.White
            }), () => rolesForm.ShowDialog());


            // Confirming the form rebuilds the whole grid from ExternalProvider, so the tag cloud
            // shows the edited scopes.
            rolesForm._OkButton.Click += (sender, args) => Reload(ExternalProvider);


            // The grid combines the reflected properties with one extra row, "Available Scopes",
            // which holds the tag cloud at 100 pixels high, full width and expanded.
            amazingPropertyGrid.PropertyGridAdapter = new AdapterCollection
            {
                externalProviderAdapter,
                new PropertyGridModel(new IPropertyGridItem[]
                {
                    new PropertyGridModelItem
                    {
                        Name = "Available Scopes",
                        SubAdapter = new ContentAdapter(rolesTags) {Height = 100, FullWidth = true, IsExpanded = true}
                    }
                })
            };

            amazingPropertyGrid.SetLabelColumnWidth(AmazingGridColumnWidthHelper.GetLabelColumnWidth(nameof(SharedExternalProvider)));

            AmazingGridColumnWidthHelper.AttachResizeEndedEvents(nameof(SharedExternalProvider), amazingPropertyGrid);
        }

        #endregion

        /// <summary>
        /// Returns true once the awaited save completes; an exception from it is not caught here
        /// and propagates to the caller.
        /// </summary>
        protected override async Task<bool> Save()
        {
            await ProgressService.ExecuteWithProgress(this.Presenter.SaveExternalProvidersAsync(ExternalProvider, ExternalProvider.Scopes));

            return true;
        }
    }
}
