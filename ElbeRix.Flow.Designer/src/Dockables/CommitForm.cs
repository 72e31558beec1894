/*
 * A tool-window popup with a multiline message box and a Commit button. The button's enabled state
 * is recomputed on load and on each text change. Clicking it trims the message, closes the popup
 * with OK and then raises Commit. Escape or a loss of focus closes the popup without raising
 * Commit.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Forms
{
    /// <summary>
    /// A small borderless popup asking for the message of a commit, opened with its top centre
    /// at AnchorPoint. Commit is raised with the message; with ForceCommitMessage an empty message
    /// is refused. It closes when it loses focus.
    /// </summary>
    public class CommitForm : Form
    {
        private readonly TextBox messageTextBox;
        private readonly Button commitButton;

        public event EventHandler<string> Commit;

        public Point AnchorPoint { get; set; }

        /// <summary>
        /// Read on each update of the button, so it should be set before the form loads.
        /// </summary>
        public bool ForceCommitMessage { get; set; }

        public CommitForm()
        {
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            KeyPreview = true;
            Text = "Commit";
            ClientSize = new Size(320, 120);
            Font = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point);

            messageTextBox = new TextBox { Location = new Point(8, 8), Size = new Size(304, 66), Multiline = true };
            commitButton = new Button { Text = "Commit", Location = new Point(226, 82), Size = new Size(86, 30) };
            messageTextBox.TextChanged += (s, e) => UpdateCommitButton();
            commitButton.Click += (s, e) => OnCommit();

            Controls.Add(messageTextBox);
            Controls.Add(commitButton);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Half the width is subtracted so that the anchor sits at the top centre: with
            // AnchorPoint (500, 300) and a Width of 340, the form's top-left is (330, 300).
            Location = new Point(AnchorPoint.X - Width / 2, AnchorPoint.Y);
            UpdateCommitButton();
        }

        protected override void OnDeactivate(EventArgs e)
        {
            base.OnDeactivate(e);
            // Only a popup opened with Show closes on deactivation; a modal one stays open until
            // it is closed.
            if (!Modal)
            {
                Close();
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                DialogResult = DialogResult.Cancel;
                Close();
                return;
            }

            base.OnKeyDown(e);
        }

        private void UpdateCommitButton()
        {
            // Without ForceCommitMessage the button is always on; with it, an empty or
            // whitespace-only message keeps it off.
            commitButton.Enabled = !ForceCommitMessage || !string.IsNullOrWhiteSpace(messageTextBox.Text);
        }

        private void OnCommit()
        {
            // The message is trimmed, so "  done  " reaches handlers as "done".
            var message = messageTextBox.Text.Trim();
            DialogResult = DialogResult.OK;
            Close();
            // Raised after Close, so handlers run with the popup already closed.
            Commit?.Invoke(this, message);
        }
    }
}
