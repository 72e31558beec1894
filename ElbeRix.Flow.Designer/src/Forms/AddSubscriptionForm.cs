/*
 * Asks for a subscription link in a fixed dialog. The OK button's enabled state follows the text
 * box, and SubscriptionLink returns the trimmed text.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Forms
{
    /// <summary>
    /// Asks for the subscription link of a distributed folder on another server. OK is enabled once
    /// a link is typed; the caller checks the link itself.
    /// </summary>
    public class AddSubscriptionForm : Form
    {
        private readonly Label linkLabel = new Label { Text = "Subscription link:", Location = new Point(12, 8), AutoSize = true };
        private readonly TextBox linkTextBox = new TextBox { Location = new Point(12, 30), Width = 460 };
        private readonly Button okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(316, 64), Enabled = false };
        private readonly Button cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(397, 64) };

        public AddSubscriptionForm()
        {
            Text = "Add Subscription";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(484, 99);
            Controls.AddRange(new Control[] { linkLabel, linkTextBox, okButton, cancelButton });
            // Enter acts as OK and Escape as Cancel. The buttons' DialogResult values close the
            // dialog.
            AcceptButton = okButton;
            CancelButton = cancelButton;
            // Text made only of whitespace keeps OK disabled, so an accepted link has at least one
            // visible character.
            linkTextBox.TextChanged += (sender, e) => okButton.Enabled = !string.IsNullOrWhiteSpace(linkTextBox.Text);
        }

        /// <summary>
        /// The value is read straight from the box, whatever the dialog result was.
        /// </summary>
        public string SubscriptionLink => linkTextBox.Text.Trim();
    }
}
