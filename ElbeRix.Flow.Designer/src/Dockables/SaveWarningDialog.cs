/*
 * Shows a fixed message with Discard and Cancel buttons and closes with the pressed button's
 * result: OK for Discard, Cancel for Cancel.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Forms
{
    /// <summary>
    /// Asks before a tab with unsaved changes closes; the caption names the app. Discard closes
    /// with OK, Cancel keeps the tab open.
    /// </summary>
    public class SaveWarningDialog : Form
    {
        public SaveWarningDialog()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(380, 120);
            Font = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point);

            var messageLabel = new Label
            {
                Text = "This app has unsaved changes. Close it and discard them?",
                Location = new Point(12, 16),
                Size = new Size(356, 44)
            };
            var discardButton = new Button { Text = "Discard", DialogResult = DialogResult.OK, Location = new Point(188, 76), Size = new Size(86, 30) };
            var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(282, 76), Size = new Size(86, 30) };

            // Enter and Escape both map to Cancel, and closing the window also yields Cancel, so
            // only a click on Discard drops the changes.
            AcceptButton = cancelButton;
            CancelButton = cancelButton;
            Controls.Add(messageLabel);
            Controls.Add(discardButton);
            Controls.Add(cancelButton);
        }
    }
}
