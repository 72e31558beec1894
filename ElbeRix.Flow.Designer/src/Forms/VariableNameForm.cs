/*
 * Builds a fixed dialog that asks for a variable name, with a label above the box naming the kind
 * of variable. OK starts disabled and is enabled while the text holds any non-whitespace
 * character. VariableName returns that text trimmed. Setting VariableType stores the kind and
 * rewrites the label.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ElbeRix.Flow.Engine.Model.Variables;

namespace ElbeRix.Flow.Designer.Forms
{
    /// <summary>
    /// Asks for the name a playground result is saved under; the result's kind of variable is shown
    /// beside it. OK is enabled once a name is typed.
    /// </summary>
    public class VariableNameForm : Form
    {
        private readonly TextBox nameTextBox = new TextBox { Location = new Point(12, 30), Width = 300 };
        private readonly Label typeLabel = new Label { Location = new Point(12, 8), AutoSize = true };
        private readonly Button okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(156, 64), Enabled = false };
        private readonly Button cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(237, 64) };
        private WorkflowVariable.VariableType variableType;

        public VariableNameForm()
        {
            Text = "Save Variable";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(324, 99);
            Controls.AddRange(new Control[] { typeLabel, nameTextBox, okButton, cancelButton });
            AcceptButton = okButton;
            CancelButton = cancelButton;
            // Whitespace alone does not count as a name, so "   " keeps OK disabled.
            nameTextBox.TextChanged += (sender, e) => okButton.Enabled = !string.IsNullOrWhiteSpace(nameTextBox.Text);
            // Set through the property rather than the field, so the label gets its text before
            // the form is first shown; the default kind is Variable.
            VariableType = WorkflowVariable.VariableType.Variable;
        }

        public WorkflowVariable.VariableType VariableType
        {
            get => variableType;
            set
            {
                variableType = value;
                // The label is built from the enum member's name in lower case: Variable gives
                // "Name of the variable:".
                typeLabel.Text = "Name of the " + value.ToString().ToLowerInvariant() + ":";
            }
        }

        /// <summary>
        /// Trimmed, so "  total " is returned as "total", matching the whitespace rule the OK
        /// button uses.
        /// </summary>
        public string VariableName => nameTextBox.Text.Trim();
    }
}
