/*
 * Builds a fixed-size dialog for one column name. The OK button follows
 * WorkflowVariable.IsValidVariableName with its second argument true. It is checked on every text
 * change and once more in Bind, so its state is right before the user types. ColumnName returns
 * the text as it stands, untrimmed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ElbeRix.Flow.Engine.Model.Variables;

namespace ElbeRix.Flow.Designer.Forms {
    /// <summary>
    /// Renames one table column. OK is only possible with a valid column name (reserved words of
    /// the script language are allowed, as for every column).
    /// </summary>
    public class TableColumnEditorForm : Form {
        private readonly TextBox nameTextBox;
        private readonly Button okButton;

        public TableColumnEditorForm() {
            Text = "Column";
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = false;
            ClientSize = new Size(300, 80);

            var nameLabel = new Label { Text = "Name:", Location = new Point(10, 14), AutoSize = true };
            nameTextBox = new TextBox { Location = new Point(60, 10), Width = 230 };
            okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(130, 45), Width = 75 };
            var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(215, 45), Width = 75 };
            // Re-checked on each edit, so OK turns off as soon as the name becomes invalid.
            nameTextBox.TextChanged += (s, e) => okButton.Enabled = WorkflowVariable.IsValidVariableName(nameTextBox.Text, true);

            Controls.AddRange(new Control[] { nameLabel, nameTextBox, okButton, cancelButton });
            AcceptButton = okButton;
            CancelButton = cancelButton;
        }

        /// <summary>
        /// The name as edited.
        /// </summary>
        public string ColumnName => nameTextBox.Text;

        public void Bind(string columnName) {
            // A null name becomes empty text. Setting Text to the value it already holds, as
            // Bind(null) does on a new form, raises no TextChanged, so the next line sets the OK
            // state directly.
            nameTextBox.Text = columnName ?? string.Empty;
            okButton.Enabled = WorkflowVariable.IsValidVariableName(nameTextBox.Text, true);
        }
    }
}
