/*
 * Holds the second import step, where the user chooses the organization and the package the
 * workflows are created in. Bind fills the organization list and selects the first one, which
 * loads that organization's packages into the second list. CanGoNext needs a selection in both
 * lists. Next reads from the archive which connectors the workflows use, fetches the
 * organization's connectors, and builds the connector mapping step from both.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using ElbeRix.Controls.Wizard;
using ElbeRix.Flow.Designer.Cloud;
using ElbeRix.Flow.Designer.Cloud.Dto;
using ElbeRix.Flow.Designer.Helpers;

namespace ElbeRix.Flow.Designer.Controls.Import
{
    /// <summary>
    /// Second import step: the organization and package the workflows are created in. Going on
    /// reads the connectors the workflows use and those the organization offers.
    /// </summary>
    public class TargetSelectionStepControl : UserControl, IWizardStep
    {
        private readonly Label organizationLabel = new Label { Text = "Organization:", Location = new Point(8, 12), AutoSize = true };
        private readonly ComboBox organizationCombo = new ComboBox { Location = new Point(8, 34), Width = 300, DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = nameof(OrganizationDto.Name) };
        private readonly Label packageLabel = new Label { Text = "Package:", Location = new Point(8, 68), AutoSize = true };
        private readonly ComboBox packageCombo = new ComboBox { Location = new Point(8, 90), Width = 300, DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = nameof(PackageDto.Name) };
        private ZipArchive archive;
        private IStudioApiClient client;
        private IConnectorApiClient connectorClient;

        public TargetSelectionStepControl()
        {
            Controls.AddRange(new Control[] { organizationLabel, organizationCombo, packageLabel, packageCombo });
            // Each organization change reloads the package list; the handler is async, so several
            // loads can overlap.
            organizationCombo.SelectedIndexChanged += async (s, e) => await LoadPackages();
            // Package selections, including the one LoadPackages makes, let the wizard read
            // CanGoNext again.
            packageCombo.SelectedIndexChanged += (s, e) => CanGoNextChanged?.Invoke(this, EventArgs.Empty);
        }

        public IWizardStep Bind(ZipArchive archive, IStudioApiClient client, IConnectorApiClient connectorClient, IEnumerable<OrganizationDto> organizations)
        {
            this.archive = archive;
            this.client = client;
            this.connectorClient = connectorClient;
            // A null organization list is treated as empty, which leaves both lists empty and
            // CanGoNext false.
            organizationCombo.Items.AddRange((organizations ?? Enumerable.Empty<OrganizationDto>()).Cast<object>().ToArray());
            // Selecting the first organization raises SelectedIndexChanged, which starts loading
            // its packages.
            if (organizationCombo.Items.Count > 0)
                organizationCombo.SelectedIndex = 0;
            return this;
        }

        public Control Control => this;

        public string Title => "Select where to import";

        public bool CanGoNext => organizationCombo.SelectedItem is OrganizationDto && packageCombo.SelectedItem is PackageDto;

        public bool IsLast => false;

        public event EventHandler CanGoNextChanged;

        public async Task<IWizardStep> Next()
        {
            var organization = (OrganizationDto)organizationCombo.SelectedItem;
            var package = (PackageDto)packageCombo.SelectedItem;
            // The connectors used are read from the archive before the server is asked, and the
            // mapping step gets both lists.
            var usedConnectors = ArchiveImporter.FindUsedConnectors(archive);
            var connectors = await connectorClient.GetConnectors(organization.Id);
            return new ConnectorMappingStepControl().Bind(archive, client, organization.Id, package.Id, usedConnectors, connectors);
        }

        private async Task LoadPackages()
        {
            // The old packages are cleared, and CanGoNextChanged is raised, so Next is disabled
            // while the new ones load.
            packageCombo.Items.Clear();
            CanGoNextChanged?.Invoke(this, EventArgs.Empty);
            if (!(organizationCombo.SelectedItem is OrganizationDto organization))
                return;
            var packages = await client.GetPackages(organization.Id);
            // A reply for an organization that is no longer selected is dropped; if the user picks
            // A and then B before A's packages arrive, A's list is never shown.
            if (organizationCombo.SelectedItem != organization)
                return;
            packageCombo.Items.AddRange(packages.Cast<object>().ToArray());
            // Selecting the first package raises the handler that re-evaluates CanGoNext.
            if (packageCombo.Items.Count > 0)
                packageCombo.SelectedIndex = 0;
        }
    }
}
