using System.Drawing;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Controls.Admin.Details
{
    /// <summary>
    /// Warning row shown above a user synchronized from Active Directory.
    /// </summary>
    public class UserAdSyncWarning : UserControl
    {
        public UserAdSyncWarning()
        {
            Height = 30;
            BackColor = Color.FromArgb(255, 244, 206);
            Controls.Add(new Label
            {
                Dock = DockStyle.Fill,
                TextAlign = ContentAlignment.MiddleLeft,
                Padding = new Padding(4, 0, 0, 0),
                Text = "This user is synchronized from Active Directory. Changes to synchronized fields are overwritten by the next synchronization."
            });
        }
    }
}
