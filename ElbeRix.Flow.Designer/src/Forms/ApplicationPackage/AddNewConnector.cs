/*
 * Dialog that collects a name and a shared connector configuration, then asks the presenter to add
 * that connector to an application package. The constructor builds the presenter from this view
 * and the package id, and the form's Load event asks the presenter to reload the connector list.
 * Init fills the combo box, and picking an entry shows its Species in the type label. The Add
 * button checks the name and the selection, runs the presenter's add inside the progress service,
 * raises ConnectorAdded and closes the form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Extensions.Logging;
using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Flow.Designer.Presenter.ApplicationPackage;
using ElbeRix.Flow.Designer.Presenter.Interfaces;
using Elberix.Flow.Studio.Common;
using Elberix.Flow.Studio.Common.Forms;

namespace ElbeRix.Flow.Designer.Forms.ApplicationPackage
{
    public partial class AddNewConnector : PopUpForm, IAddNewConnectorView
    {
        /// <summary>
        /// Supplied by the caller; it wraps the asynchronous add so that progress is shown while it
        /// runs.
        /// </summary>
        private readonly IProgressService progressService;

        /// <summary>
        /// Raised once the add attempt has finished, just before the dialog closes.
        /// </summary>
        public event Action ConnectorAdded;

        public ApplicationPackageAddNewConnectorPresenter Presenter { get; set; }

        public AddNewConnector(IProgressService progressService, Guid applicationPackageId)
        {
            // The controls must exist before handlers are attached to them below and before the
            // presenter receives this view.
            InitializeComponent();
            InitializePopUp(ArrowDirection.Up);

            this.Presenter = new ApplicationPackageAddNewConnectorPresenter(this, applicationPackageId);

            this.progressService = progressService;

            this.MappedConnectorCombobox.SelectedIndexChanged += MappedConnectorCombobox_SelectedIndexChanged;
            this.AddConnectorButton.Click += async (s, e) => await this.AddConnectorButton_Click();
            // The connector list is fetched when the form loads, not during construction.
            Load += async (s, e) => await this.Presenter.ReloadConnectorsListAsync();
        }

        /// <summary>
        /// Add is enabled only when the name text is non-empty and an item is selected. For
        /// example, a name of "Orders" with no selection leaves the button disabled.
        /// </summary>
        private void DisableOrEnableAddButton()
        {
            var userHasMadeSelection = !string.IsNullOrEmpty(NewConnectorNameTextBox.Text) &&
                                       this.MappedConnectorCombobox?.SelectedItem != null;
            AddConnectorButton.Enabled = userHasMadeSelection;
        }

        private async Task AddConnectorButton_Click()
        {
            // The duplicate-name check runs first. With both a duplicate name and no selection,
            // only the duplicate message appears. Either early return leaves the dialog open so
            // the user can correct the input.
            if (this.Presenter.ConnectorWithTheSameNameAlreadyExists(this.NewConnectorNameTextBox.Text))
            {
                MessageBox.Show("Connector with the same name already exists,", "Application package", MessageBoxButtons.OK);
                return;
            }

            // `as` gives null both when nothing is selected and when the item is of another type,
            // so both cases lead to the prompt.
            var mappedConnector = this.MappedConnectorCombobox.SelectedItem as SharedConnectorConfiguration;
            if (mappedConnector == null)
            {
                MessageBox.Show("Please select connector configuration.", "Add connector", MessageBoxButtons.OK);
                return;
            }

            // call the implementation to create a new sharedConnector in the application package
            var addSuccessful = await this.progressService.ExecuteWithProgress(
                this.Presenter.AddNewConnectorToApplicationPackage(
                    this.NewConnectorNameTextBox.Text,
                    mappedConnector));

            if (!addSuccessful)
            {
                MessageBox.Show("Could not add connector to application package.", "Application package error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            this.ConnectorAdded?.Invoke();
            this.Close();
        }

        private void MappedConnectorCombobox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A missing or foreign-typed selection leaves the type label unchanged.
            if (!(MappedConnectorCombobox.SelectedItem is SharedConnectorConfiguration sharedConnector))
            {
                return;
            }

            ConnectorTypeLabel.Text = sharedConnector.Species;
        }

        private void NewConnectorNameTextBox_TextChanged(object sender, EventArgs e)
        {
            DisableOrEnableAddButton();
        }


        public void Init(IEnumerable<SharedConnectorConfiguration> availableEnvironmentConnectors)
        {
            // Name serves as both the display text and the value. The button state is recomputed
            // afterwards because the bound list may have changed.
            this.MappedConnectorCombobox.DataSource = availableEnvironmentConnectors;
            this.MappedConnectorCombobox.DisplayMember = "Name";
            this.MappedConnectorCombobox.ValueMember = "Name";
            this.DisableOrEnableAddButton();
        }

        public void ShowError(string errorReason)
        {
            // Shows the presenter's reason in a plain message box with no caption.
            MessageBox.Show(errorReason);
        }
    }
}
