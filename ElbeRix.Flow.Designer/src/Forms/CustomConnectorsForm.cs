using System.Drawing;
using System.Windows.Forms;
using ElbeRix.Flow.Designer.Controls.CustomConnector;

namespace ElbeRix.Flow.Designer.Forms
{
    /// <summary>
    /// The custom connector manager: a window around the connector list and its details editor.
    /// </summary>
    public class CustomConnectorsForm : Form
    {
        public CustomConnectorsForm()
        {
            Text = "Custom Connector Manager";
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            MinimizeBox = false;
            ClientSize = new Size(900, 600);
            Controls.Add(new CustomConnectorsControl { Dock = DockStyle.Fill });
        }
    }
}
