/*
 * Builds a 30-pixel warning strip: a label filling the width and an Unlock button on the right
 * whose click only raises the Unlock event, leaving the unlocking itself to whoever handles it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Controls.Admin.Details
{
    /// <summary>
    /// Warning row shown above a locked-out user, with a button that asks to unlock the user.
    /// </summary>
    public class UserLockedOutMessage : UserControl
    {
        public UserLockedOutMessage()
        {
            Height = 30;
            BackColor = Color.FromArgb(255, 228, 225);
            var unlockButton = new Button { Text = "Unlock", Dock = DockStyle.Right, Width = 75 };
            unlockButton.Click += (s, e) => Unlock?.Invoke(this, EventArgs.Empty);
            Controls.Add(new Label
            {
                Dock = DockStyle.Fill,
                TextAlign = ContentAlignment.MiddleLeft,
                Padding = new Padding(4, 0, 0, 0),
                Text = "This user is locked out after too many failed sign-ins."
            });
            // The label is added first so that docking places the right-docked button before the
            // filled label takes the remaining width.
            Controls.Add(unlockButton);
        }

        public event EventHandler Unlock;
    }
}
