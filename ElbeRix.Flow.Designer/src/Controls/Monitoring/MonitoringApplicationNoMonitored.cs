using System.Drawing;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Controls.Monitoring
{
    /// <summary>
    /// The overlay shown over the application monitoring view when there is no monitored
    /// application to show, or loading them failed.
    /// </summary>
    public class MonitoringApplicationNoMonitored : UserControl
    {
        public MonitoringApplicationNoMonitored()
        {
            BackColor = Color.White;
            Controls.Add(new Label
            {
                Dock = DockStyle.Fill,
                TextAlign = ContentAlignment.MiddleCenter,
                Font = new Font("Segoe UI", 11.25f),
                ForeColor = Color.Gray,
                Text = "There are no monitored applications.\r\nMark a workflow as monitored in its meta data settings to follow its runs here.",
            });
        }
    }
}
