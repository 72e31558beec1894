/*
 * Builds a small dialog that edits an external provider's scope names as the lines of a multiline
 * text box. The lines are filled from provider.Scopes when the form is shown. Only a click on OK
 * writes them back, replacing the whole Scopes list with one new SharedScope per distinct
 * non-blank trimmed line.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ElbeRix.Flow.Communication.DC.Administration;

namespace ElbeRix.Flow.Designer.Forms
{
    /// <summary>
    /// Edits the scopes an external provider asks for, one scope per line. OK writes them into the
    /// provider's Scopes; Cancel leaves the provider untouched.
    /// </summary>
    public class ScopesEditorForm : Form
    {
        private readonly SharedExternalProvider provider;
        private readonly TextBox scopesTextBox;
        public readonly Button _OkButton;
        private readonly Button cancelButton;

        /// <summary>
        /// A null provider is replaced with a new one, and because the parameter is passed by ref,
        /// the caller's variable then holds that same object and sees what OK writes.
        /// </summary>
        public ScopesEditorForm(ref SharedExternalProvider externalProvider)
        {
            if (externalProvider == null)
            {
                externalProvider = new SharedExternalProvider();
            }
            provider = externalProvider;

            ClientSize = new Size(360, 280);
            MinimizeBox = MaximizeBox = false;
            ShowInTaskbar = false;

            scopesTextBox = new TextBox { Multiline = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill, AcceptsReturn = true };
            _OkButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Size = new Size(75, 23) };
            cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Size = new Size(75, 23) };
            var buttonPanel = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 33, Padding = new Padding(4) };
            buttonPanel.Controls.Add(cancelButton);
            buttonPanel.Controls.Add(_OkButton);
            Controls.Add(scopesTextBox);
            Controls.Add(buttonPanel);
            CancelButton = cancelButton;

            _OkButton.Click += (s, e) => ApplyScopes();
            // Filled on Shown rather than in the constructor; a null Scopes list shows an empty
            // box.
            Shown += (s, e) => scopesTextBox.Lines = (provider.Scopes ?? Enumerable.Empty<SharedScope>()).Select(sc => sc.Name).ToArray();
        }

        /// <summary>
        /// Blank lines are dropped and a scope named twice is kept once.
        /// </summary>
        private void ApplyScopes()
        {
            // Example: the lines " read", "", "write", "read" become the scopes read and write, in
            // order of first appearance. The comparison is ordinal, so "Read" and "read" are both
            // kept.
            provider.Scopes = scopesTextBox.Lines
                .Select(l => l.Trim())
                .Where(l => l.Length > 0)
                .Distinct(StringComparer.Ordinal)
                .Select(l => new SharedScope { Name = l })
                .ToList();
        }
    }
}
