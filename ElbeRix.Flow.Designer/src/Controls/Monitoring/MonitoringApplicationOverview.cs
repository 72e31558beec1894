using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Controls.Monitoring
{
    /// <summary>
    /// The overview tab of a monitored application. MonitoringApplicationDetail keeps a slot for
    /// it but shows none yet, so it has no content of its own.
    /// </summary>
    public class MonitoringApplicationOverview : UserControl
    {
    }
}
