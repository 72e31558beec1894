/*
 * A modal dialog with two check boxes preset from a SharedFlowMenuConfiguration. ShowInPortal and
 * ShowInClient read them back as positive flags, the inverse sense of the menu's DontShowInPortal
 * and DontShowInClient fields.
 */
using System.Drawing;
using System.Windows.Forms;
using ElbeRix.Flow.Communication.DC.MenuConfiguration;

namespace ElbeRix.Flow.Designer.Forms
{
    /// <summary>
    /// Chooses in which clients a menu is offered: the web portal, the client app, or both.
    /// </summary>
    public class ClientAccessForm : Form
    {
        private readonly CheckBox portalCheckBox;
        private readonly CheckBox clientCheckBox;

        public ClientAccessForm(SharedFlowMenuConfiguration menu)
        {
            Text = "Client access";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(300, 120);
            Font = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point);

            // With no menu the null checks fall back to false, so both boxes start checked: a null
            // menu gives !(false), which is true.
            portalCheckBox = new CheckBox { Text = "Show in portal", Location = new Point(12, 12), AutoSize = true, Checked = !(menu?.DontShowInPortal ?? false) };
            clientCheckBox = new CheckBox { Text = "Show in client", Location = new Point(12, 40), AutoSize = true, Checked = !(menu?.DontShowInClient ?? false) };
            var okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(108, 80), Size = new Size(86, 30) };
            var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(202, 80), Size = new Size(86, 30) };
            // Enter and Escape press OK and Cancel, and each button's DialogResult closes the
            // modal dialog with that result.
            AcceptButton = okButton;
            CancelButton = cancelButton;

            Controls.AddRange(new Control[] { portalCheckBox, clientCheckBox, okButton, cancelButton });
        }

        /// <summary>
        /// Reads the check box directly; nothing is written back to the menu here.
        /// </summary>
        public bool ShowInPortal => portalCheckBox.Checked;

        public bool ShowInClient => clientCheckBox.Checked;
    }
}
