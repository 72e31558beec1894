namespace ElbeRix.Flow.Designer.Forms
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using ElbeRix.Flow.Communication.DC;

    /// <summary>
    /// Lets the user pick one of the configured connectors from a list; OK is only possible with a
    /// connector selected, and a double-click on one confirms it.
    /// </summary>
    public class SelectConnectorForm : Form
    {
        private readonly ListBox connectorList;
        private readonly Button okButton;

        public SelectConnectorForm()
        {
            Text = "Select connector";
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            ClientSize = new System.Drawing.Size(320, 360);

            connectorList = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false, DisplayMember = nameof(SharedDesignerConnector.Name) };
            okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Enabled = false, Width = 80 };
            var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Width = 80 };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.Add(cancelButton);
            buttons.Controls.Add(okButton);

            connectorList.SelectedIndexChanged += (s, e) => okButton.Enabled = SelectedConnector != null;
            connectorList.DoubleClick += (s, e) =>
            {
                if (SelectedConnector != null)
                {
                    DialogResult = DialogResult.OK;
                }
            };

            Controls.Add(connectorList);
            Controls.Add(buttons);
            AcceptButton = okButton;
            CancelButton = cancelButton;
        }

        /// <summary>
        /// The connector chosen in the list, or null.
        /// </summary>
        public SharedDesignerConnector SelectedConnector => connectorList.SelectedItem as SharedDesignerConnector;

        /// <summary>
        /// Shows the connectors sorted by name.
        /// </summary>
        public void Bind(IEnumerable<SharedDesignerConnector> connectors)
        {
            connectorList.Items.Clear();
            connectorList.Items.AddRange(connectors.OrderBy(c => c.Name).Cast<object>().ToArray());
        }
    }
}
