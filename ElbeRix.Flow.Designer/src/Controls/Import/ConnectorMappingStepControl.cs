/*
 * Holds the last import step, where each connector the archived workflows use is matched to one of
 * the chosen organization's connectors before the workflows are imported. Bind keeps the archive,
 * client and target ids, and builds one label and drop-down pair per used connector. The
 * drop-downs are keyed by the used connector's name. CanGoNext holds once every drop-down has a
 * connector selected, and each selection change raises CanGoNextChanged. Next turns the selections
 * into a name-to-connector map and hands it with the archive to ArchiveImporter.Import.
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
    /// Last import step: for each connector the workflows use, the organization's connector that
    /// takes its place (those of the same type are offered). Finish imports the workflows.
    /// </summary>
    public class ConnectorMappingStepControl : UserControl, IWizardStep
    {
        /// <summary>
        /// Two equal columns: the used connector's label on the left and its drop-down on the
        /// right, added in pairs so each pair fills one row.
        /// </summary>
        private readonly TableLayoutPanel table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoScroll = true };
        /// <summary>
        /// Keyed by the used connector's name; Next sends these same keys to the importer as the
        /// names to replace.
        /// </summary>
        private readonly Dictionary<string, ComboBox> combos = new Dictionary<string, ComboBox>();
        private ZipArchive archive;
        private IStudioApiClient client;
        private Guid organizationId;
        private Guid packageId;

        public ConnectorMappingStepControl()
        {
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
            Controls.Add(table);
        }

        public IWizardStep Bind(ZipArchive archive, IStudioApiClient client, Guid organizationId, Guid packageId,
            IReadOnlyCollection<ArchiveImporter.UsedConnectorInfo> usedConnectors, IReadOnlyCollection<ConnectorInfoDto> connectors)
        {
            this.archive = archive;
            this.client = client;
            this.organizationId = organizationId;
            this.packageId = packageId;
            foreach (var used in usedConnectors)
            {
                var combo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = nameof(ConnectorInfoDto.name), Dock = DockStyle.Fill };
                // The type is matched to the used connector's Species ignoring case, so a used
                // "Sql" offers the organization's "SQL" connectors; when none share the type,
                // every connector is offered instead.
                var sameType = connectors.Where(c => string.Equals(c.type, used.Species, StringComparison.OrdinalIgnoreCase)).ToList();
                combo.Items.AddRange((sameType.Count > 0 ? sameType : connectors.ToList()).Cast<object>().ToArray());
                // The name must match exactly, case included; with no match nothing is selected,
                // and CanGoNext stays false until the user picks one.
                var sameName = combo.Items.Cast<ConnectorInfoDto>().FirstOrDefault(c => c.name == used.Name);
                if (sameName != null)
                    combo.SelectedItem = sameName;
                // Lets the wizard read CanGoNext again once a choice is made.
                combo.SelectedIndexChanged += (s, e) => CanGoNextChanged?.Invoke(this, EventArgs.Empty);
                combos[used.Name] = combo;
                table.Controls.Add(new Label { Text = used.Name + " (" + used.Species + ")", AutoSize = true, Anchor = AnchorStyles.Left });
                table.Controls.Add(combo);
            }
            // With no used connectors CanGoNext is true on the empty set, so Finish imports with
            // an empty mapping.
            if (combos.Count == 0)
                table.Controls.Add(new Label { Text = "The workflows use no connectors.", AutoSize = true });
            return this;
        }

        public Control Control => this;

        public string Title => "Select the connectors to use";

        public bool CanGoNext => combos.Values.All(c => c.SelectedItem is ConnectorInfoDto);

        public bool IsLast => true;

        public event EventHandler CanGoNextChanged;

        public async Task<IWizardStep> Next()
        {
            // Each used name maps to the chosen connector's name and id; the casts rely on
            // CanGoNext having held, so every selection is a ConnectorInfoDto.
            var mappings = combos.ToDictionary(
                kv => kv.Key,
                kv => (((ConnectorInfoDto)kv.Value.SelectedItem).name, ((ConnectorInfoDto)kv.Value.SelectedItem).id));
            await ArchiveImporter.Import(archive, client, organizationId, packageId, mappings);
            // No step follows, since this step is the last.
            return null;
        }
    }
}
