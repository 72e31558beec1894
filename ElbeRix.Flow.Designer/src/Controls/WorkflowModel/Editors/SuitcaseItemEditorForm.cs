/*
 * Lays a component picker and an Open button above the base property grid. Bind keeps the given
 * configuration, or a new one when none was given, and preselects its component. Choosing another
 * component copies that component's id, name and latest committed version into the configuration
 * and refreshes the grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ElbeRix.Flow.Designer.Cloud;
using ElbeRix.Flow.Designer.StepConfiguration;

namespace ElbeRix.Flow.Designer.Forms
{
    /// <summary>
    /// Edits a suitcase step: which component fills the suitcase and how long its data stays
    /// valid. Open raises OpenVersion with the chosen component's committed version.
    /// </summary>
    public class SuitcaseItemEditorForm : ConfigurationGridForm
    {
        private readonly ComboBox componentCombo;
        private readonly Button openButton;
        private List<Asset> components = new List<Asset>();

        public SuitcaseItemEditorForm()
        {
            componentCombo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Fill, DisplayMember = nameof(Asset.Name) };
            openButton = new Button { Text = "Open", Dock = DockStyle.Right, Width = 75 };
            var top = new Panel { Dock = DockStyle.Top, Height = 26 };
            top.Controls.Add(componentCombo);
            top.Controls.Add(openButton);
            Controls.Add(top);
            // Brought to the front, the grid is docked after the top panel and fills the space
            // left below it.
            propertyGrid.BringToFront();

            componentCombo.SelectedIndexChanged += (s, e) => OnComponentChosen();
            openButton.Click += (s, e) =>
            {
                // A component with no committed version leaves VersionIdentifier empty, so Open
                // then does nothing.
                if (Configuration != null && Configuration.VersionIdentifier != Guid.Empty)
                    OpenVersion?.Invoke(this, Configuration.VersionIdentifier);
            };
        }

        public event EventHandler<Guid> OpenVersion;

        public Guid ObjectIdentifier { get; set; }

        public SuitcaseConfiguration Configuration { get; private set; }

        public void Bind(SuitcaseConfiguration configOrNull, List<Asset> components)
        {
            this.components = components;
            // Configuration is set before the combo is filled because setting SelectedItem raises
            // SelectedIndexChanged, and OnComponentChosen reads Configuration.
            Configuration = configOrNull ?? new SuitcaseConfiguration();
            componentCombo.Items.Clear();
            componentCombo.Items.AddRange(components.Cast<object>().ToArray());
            componentCombo.SelectedItem = components.FirstOrDefault(c => c.Id == Configuration.ComponentId);
            ShowConfiguration(Configuration);
        }

        private void OnComponentChosen()
        {
            // The id check makes the preselection in Bind a no-op, so binding never overwrites the
            // stored name or version; only a different component rewrites them.
            if (!(componentCombo.SelectedItem is Asset component) || Configuration == null || component.Id == Configuration.ComponentId)
                return;

            Configuration.ComponentId = component.Id;
            Configuration.Name = component.Name;
            Configuration.VersionIdentifier = component.LatestCommittedVersionId ?? Guid.Empty;
            Configuration.VersionNumber = component.LatestCommittedVersionNumber;
            propertyGrid.Refresh();
        }

        public override void SetEditable(bool isEditable)
        {
            // The combo follows the same editable state that the base applies to the dialog.
            base.SetEditable(isEditable);
            componentCombo.Enabled = isEditable;
        }
    }
}
