using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Forms
{
    /// <summary>
    /// Lists all users with a tick for each that holds the role; OK returns the list as ticked.
    /// </summary>
    public class EditUsersByRoleForm : Form
    {
        private readonly ListView userListView;

        public EditUsersByRoleForm(IEnumerable<string> users, IEnumerable<string> usersOnRole)
        {
            var onRole = new HashSet<string>(usersOnRole ?? Enumerable.Empty<string>());
            Text = "Edit users";
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            ClientSize = new Size(320, 400);

            userListView = new ListView
            {
                CheckBoxes = true,
                View = View.List,
                Location = new Point(12, 12),
                Size = new Size(296, 340),
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right
            };
            foreach (var user in (users ?? Enumerable.Empty<string>()).OrderBy(u => u))
                userListView.Items.Add(new ListViewItem(user) { Checked = onRole.Contains(user) });

            var okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(152, 364), Size = new Size(75, 23) };
            var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(233, 364), Size = new Size(75, 23) };
            Controls.AddRange(new Control[] { userListView, okButton, cancelButton });
            AcceptButton = okButton;
            CancelButton = cancelButton;
        }

        /// <summary>
        /// Every user, ticked when the user should hold the role.
        /// </summary>
        public IEnumerable<ListViewItem> GetUpdatedUserList()
        {
            return userListView.Items.Cast<ListViewItem>().ToList();
        }
    }
}
