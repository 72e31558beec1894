using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ElbeRix.Flow.Communication.DC;
using ElbeRix.Flow.Connector.Designer;

namespace ElbeRix.Flow.Designer.Forms.ConnectorsMapping
{
    /// <summary>
    /// One row of a connector mapping dialog: the connector the steps use now, and the connector of
    /// the same species they are to use instead. A row is acceptable when a target is chosen or
    /// when the connector in use still exists.
    /// </summary>
    public class ConnectorMappingControl : UserControl
    {
        private readonly Label fromLabel;
        private readonly ComboBox targetCombo;
        private bool sourceExists;

        public ConnectorMappingControl()
        {
            Size = new Size(520, 28);
            fromLabel = new Label { Location = new Point(3, 6), Size = new Size(250, 18), AutoEllipsis = true };
            targetCombo = new ComboBox { Location = new Point(260, 3), Size = new Size(255, 21), DropDownStyle = ComboBoxStyle.DropDownList };
            targetCombo.SelectedIndexChanged += (s, e) => MappingChanged?.Invoke(this, EventArgs.Empty);
            Controls.Add(fromLabel);
            Controls.Add(targetCombo);
        }

        public event EventHandler MappingChanged;

        public string FromConnectorInstanceName { get; private set; }

        public SharedDesignerConnector SelectedTargetConnector => targetCombo.SelectedItem as SharedDesignerConnector;

        public bool IsMappingOk => sourceExists || SelectedTargetConnector != null;

        public void Bind(Guid? connectorId, string instanceName, string typeName, IConnectorProvider connectorProvider)
        {
            FromConnectorInstanceName = instanceName;
            sourceExists = connectorId.HasValue && connectorProvider.GetConnectorByIdOrNull(connectorId.Value) != null;
            fromLabel.Text = sourceExists ? instanceName : instanceName + " (missing)";

            targetCombo.Items.Clear();
            targetCombo.Items.AddRange(connectorProvider.Configurations
                .Where(c => c.Species == typeName)
                .Cast<object>()
                .ToArray());
        }
    }
}
