using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ElbeRix.Flow.Client.Admin;

namespace ElbeRix.Flow.Designer.Debugging
{
    /// <summary>
    /// Asks which user a test run continues as when it hands over to another swimlane: one of the
    /// sessions the debug session already holds (OK, Session), the debugger's own (Ignore), or no
    /// one, which stops the debug session (Abort). Without impersonation nothing is asked and the
    /// debugger's own session goes on.
    /// </summary>
    class DebugLoginForm : Form
    {
        private readonly Guid debugSessionId;
        private readonly Action<bool> endDebugSession;
        private readonly ComboBox sessionsComboBox;
        private readonly Label promptLabel;
        private List<AdminSession> sessions = new List<AdminSession>();

        public DebugLoginForm(Guid debugSessionId, Action<bool> endDebugSession)
        {
            this.debugSessionId = debugSessionId;
            this.endDebugSession = endDebugSession;

            Text = "Continue test run as";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new Size(380, 130);

            promptLabel = new Label { Location = new Point(12, 12), Size = new Size(356, 32) };
            sessionsComboBox = new ComboBox { Location = new Point(12, 50), Width = 356, DropDownStyle = ComboBoxStyle.DropDownList };
            var useButton = new Button { Text = "Use selected", Location = new Point(12, 90), Width = 110, DialogResult = DialogResult.OK };
            var ownButton = new Button { Text = "Continue as me", Location = new Point(135, 90), Width = 110, DialogResult = DialogResult.Ignore };
            var stopButton = new Button { Text = "Stop debugging", Location = new Point(258, 90), Width = 110, DialogResult = DialogResult.Abort };
            Controls.AddRange(new Control[] { promptLabel, sessionsComboBox, useButton, ownButton, stopButton });
            AcceptButton = useButton;
        }

        /// <summary>
        /// The session chosen with OK.
        /// </summary>
        public AdminSession Session { get; private set; }

        public DialogResult Show(bool impersonate, string swimlaneName, AdminSession ownSession, IDictionary<string, AdminSession> knownSessions)
        {
            if (!impersonate)
                return DialogResult.Ignore;

            sessions = knownSessions.Values.ToList();
            promptLabel.Text = $"The test run continues in swimlane '{swimlaneName}'. Choose the user it continues as.";
            sessionsComboBox.Items.AddRange(sessions.Select(s => (object)s.FlowSession.Login).ToArray());
            sessionsComboBox.SelectedIndex = Math.Max(0, sessions.IndexOf(ownSession));

            var result = ShowDialog();
            if (result == DialogResult.OK)
                Session = sessions[sessionsComboBox.SelectedIndex];
            else if (result == DialogResult.Abort)
                endDebugSession(false);
            else if (result != DialogResult.Ignore)
                result = DialogResult.Ignore;
            return result;
        }
    }
}
