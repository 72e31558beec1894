/*
 * Shows a small fixed panel with the signed-in login, the server address and the server's
 * languages, plus a button that raises LogOut. Bind only sets label texts, so it can run before or
 * after the form is shown. The form closes itself after a log out and whenever another window is
 * activated.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ElbeRix.Flow.Communication.DC.Administration;

namespace ElbeRix.Flow.Designer.Forms
{
    /// <summary>
    /// The small panel under the user's name: who is signed in, to which server, the server's
    /// languages, and a button to log out. It closes when it loses focus.
    /// </summary>
    public class UserSettingsForm : Form
    {
        private readonly Label loginLabel;
        private readonly Label serverLabel;
        private readonly Label languagesLabel;

        public UserSettingsForm()
        {
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ControlBox = false;
            ShowInTaskbar = false;
            // With Manual, the form opens at whatever Location is set before it is shown.
            StartPosition = FormStartPosition.Manual;
            BackColor = Color.White;
            ClientSize = new Size(260, 124);

            // The labels have fixed widths with AutoEllipsis, so a long login or address is cut
            // off with an ellipsis instead of widening the panel.
            loginLabel = new Label { Location = new Point(10, 10), Size = new Size(240, 18), AutoEllipsis = true, Font = new Font(Font, FontStyle.Bold) };
            serverLabel = new Label { Location = new Point(10, 32), Size = new Size(240, 18), AutoEllipsis = true };
            languagesLabel = new Label { Location = new Point(10, 54), Size = new Size(240, 32), AutoEllipsis = true };
            var logOutButton = new Button { Text = "Log out", Location = new Point(175, 92), Size = new Size(75, 23) };
            logOutButton.Click += (s, e) =>
            {
                // LogOut is raised before Close, so subscribers run while the form is still open;
                // with no subscribers, only the form closes.
                LogOut?.Invoke(this, EventArgs.Empty);
                Close();
            };
            Controls.AddRange(new Control[] { loginLabel, serverLabel, languagesLabel, logOutButton });
            // Deactivate fires when focus moves to another window, so clicking anywhere else
            // dismisses the panel.
            Deactivate += (s, e) => Close();
        }

        public event EventHandler LogOut;

        public void Bind(string login, string serverAddress, IEnumerable<SharedLanguage> languages)
        {
            loginLabel.Text = login;
            serverLabel.Text = serverAddress;
            // A null sequence yields just the prefix. Each language shows its Name, or its Code
            // when the name is null; for example, English plus a nameless language with code fr
            // gives "Languages: English, fr".
            languagesLabel.Text = "Languages: " + string.Join(", ", (languages ?? Enumerable.Empty<SharedLanguage>()).Select(l => l.Name ?? l.Code));
        }
    }
}
