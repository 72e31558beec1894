/*
 * Builds a fixed-size dialog entirely in code, with one drop-down listing every Installation enum
 * value plus OK and Cancel buttons. The Installation property reads and writes the drop-down's
 * selection directly.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Hub
{
    /// <summary>
    /// Asks which installation the designer connects to. Installation is the preselected choice
    /// before showing and the chosen one after OK.
    /// </summary>
    public class ChooseInstallationForm : Form
    {
        private readonly ComboBox installationCombo;

        public ChooseInstallationForm()
        {
            Text = "Change installation";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(280, 100);

            var label = new Label { Text = "Installation:", AutoSize = true, Location = new Point(12, 18) };
            installationCombo = new ComboBox
            {
                DropDownStyle = ComboBoxStyle.DropDownList,
                Location = new Point(100, 14),
                Size = new Size(168, 21)
            };
            // The items are the boxed enum values, so the property can cast SelectedItem straight
            // back, and setting a value selects the equal item.
            installationCombo.Items.AddRange(Enum.GetValues(typeof(Installation)).Cast<object>().ToArray());
            installationCombo.SelectedItem = Installation.Trunk;

            // Their DialogResult values close the form with that result. AcceptButton and
            // CancelButton map Enter and Escape to them.
            var okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(112, 65), Size = new Size(75, 23) };
            var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(193, 65), Size = new Size(75, 23) };
            Controls.Add(label);
            Controls.Add(installationCombo);
            Controls.Add(okButton);
            Controls.Add(cancelButton);
            AcceptButton = okButton;
            CancelButton = cancelButton;
        }

        public Installation Installation
        {
            // The cast needs a selected item. The constructor selects Trunk, and DropDownList
            // gives the user no way to clear the selection.
            get => (Installation)installationCombo.SelectedItem;
            set => installationCombo.SelectedItem = value;
        }
    }
}
