/*
 * A dialog that edits a role's id and display name under a given parent path and shows the
 * resulting full path as the user types. UpdateState recomputes the path label and whether OK is
 * enabled. It runs at construction, on each id edit and whenever ParentPath is set, so callers may
 * set ParentPath, RoleId and DisplayName in any order. OK and Cancel close the dialog through
 * their DialogResult values, and Enter and Escape map to them.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Forms
{
    /// <summary>
    /// Asks for a role's id and display name below a parent path; the full path is
    /// "parent/id" (the id alone when there is no parent).
    /// </summary>
    public class AddOrEditRoleNodeForm : Form
    {
        private readonly Label parentPathLabel;
        private readonly TextBox roleIdBox;
        private readonly TextBox displayNameBox;
        private readonly Button okButton;
        private string parentPath = string.Empty;

        public AddOrEditRoleNodeForm()
        {
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            ClientSize = new Size(360, 150);

            parentPathLabel = new Label { Location = new Point(12, 12), Size = new Size(336, 18), AutoEllipsis = true };
            var idLabel = new Label { Text = "Role id", Location = new Point(12, 42), Size = new Size(90, 18) };
            roleIdBox = new TextBox { Location = new Point(108, 39), Size = new Size(240, 20) };
            var nameLabel = new Label { Text = "Display name", Location = new Point(12, 72), Size = new Size(90, 18) };
            displayNameBox = new TextBox { Location = new Point(108, 69), Size = new Size(240, 20) };
            okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(192, 114), Size = new Size(75, 23) };
            var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(273, 114), Size = new Size(75, 23) };
            // Only the id affects the path and validity, so display name edits do not re-run
            // UpdateState.
            roleIdBox.TextChanged += (s, e) => UpdateState();
            Controls.AddRange(new Control[] { parentPathLabel, idLabel, roleIdBox, nameLabel, displayNameBox, okButton, cancelButton });
            AcceptButton = okButton;
            CancelButton = cancelButton;
            // Running once here means an empty id starts with OK disabled.
            UpdateState();
        }

        public string Caption
        {
            get => Text;
            set => Text = value;
        }

        public string ParentPath
        {
            get => parentPath;
            set
            {
                // Null counts as no parent, so FullPath is then the bare id.
                parentPath = value ?? string.Empty;
                UpdateState();
            }
        }

        public string RoleId
        {
            // The id is trimmed on read, so " sales " becomes "sales", and spaces alone count as
            // empty and disable OK.
            get => roleIdBox.Text.Trim();
            set => roleIdBox.Text = value ?? string.Empty;
        }

        public string DisplayName
        {
            get => displayNameBox.Text;
            set => displayNameBox.Text = value ?? string.Empty;
        }

        /// <summary>
        /// For example, parent "org/hr" with id "lead" gives "org/hr/lead", and an empty parent
        /// gives "lead".
        /// </summary>
        public string FullPath => string.IsNullOrEmpty(parentPath) ? RoleId : parentPath + "/" + RoleId;

        private void UpdateState()
        {
            parentPathLabel.Text = "Path: " + FullPath;
            // A role id is one path segment: it may not be empty or hold the separator.
            okButton.Enabled = RoleId.Length > 0 && RoleId.IndexOf('/') < 0;
        }
    }
}
