using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Forms.ConnectorsMapping
{
    /// <summary>
    /// Base of the connector mapping dialogs: one mapping row per connector in use, listed in
    /// mappingLayoutPanel. OK is available only while every row is acceptable.
    /// </summary>
    public class ConnectorsMappingForm : Form
    {
        protected readonly FlowLayoutPanel mappingLayoutPanel;
        protected readonly Button okButton;
        protected readonly Button cancelButton;

        public ConnectorsMappingForm()
        {
            Text = "Connector mappings";
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            MinimizeBox = false;
            MaximizeBox = false;
            ClientSize = new Size(560, 360);

            mappingLayoutPanel = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true, FlowDirection = FlowDirection.TopDown, WrapContents = false };
            okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Size = new Size(75, 23) };
            cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Size = new Size(75, 23) };
            var buttonPanel = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 33, Padding = new Padding(4) };
            buttonPanel.Controls.Add(cancelButton);
            buttonPanel.Controls.Add(okButton);

            AcceptButton = okButton;
            CancelButton = cancelButton;
            Controls.Add(mappingLayoutPanel);
            Controls.Add(buttonPanel);
        }

        /// <summary>
        /// True when every mapping row is acceptable; a dialog without rows is acceptable.
        /// </summary>
        protected bool AllMappingsOk => mappingLayoutPanel.Controls.OfType<ConnectorMappingControl>().All(c => c.IsMappingOk);

        public void SetCancelText(string text) => cancelButton.Text = text;

        protected void UpdateButtonEnabledness()
        {
            okButton.Enabled = AllMappingsOk;
        }
    }
}
