/*
 * Shows a text box for a variable name with a grey label on its left that gives the variable kind
 * in lower case, or nothing for the generic kinds. The inner box's text and TextChanged are
 * surfaced as the control's own, so callers can treat it as one text box. Setting VariableType
 * refreshes the label, and HasBorder switches the box's frame. Concealed hides both children,
 * while the control itself keeps its place and size.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ElbeRix.Flow.Engine.Model.Variables;

namespace ElbeRix.Controls.Variable
{
    /// <summary>
    /// The box where a step's target variable is named. It shows the kind of variable the step
    /// writes (text, record, table, ...) before the name, and can be concealed when the step writes
    /// no variable.
    /// </summary>
    public class VariableNameTextBox : UserControl
    {
        private readonly TextBox textBox;
        private readonly Label typeLabel;
        private WorkflowVariable.VariableType variableType;
        private bool hasBorder = true;
        private bool concealed;

        public VariableNameTextBox()
        {
            typeLabel = new Label
            {
                Dock = DockStyle.Left,
                AutoSize = true,
                ForeColor = Color.Gray,
                TextAlign = ContentAlignment.MiddleLeft,
                Padding = new Padding(0, 3, 2, 0)
            };
            textBox = new TextBox { Dock = DockStyle.Fill, BorderStyle = BorderStyle.FixedSingle };
            // Re-raises the inner box's change through this control's OnTextChanged, which fires
            // base.TextChanged and so reaches handlers added through the TextChanged event below.
            textBox.TextChanged += (s, e) => OnTextChanged(e);
            // The Fill box is added before the Left-docked label because docking lays out the
            // last-added control first: the label takes its strip and the box fills the rest.
            Controls.Add(textBox);
            Controls.Add(typeLabel);
            Size = new Size(150, 20);
            UpdateTypeLabel();
        }

        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override string Text
        {
            get => textBox.Text;
            // Null is stored as an empty string, so Text never returns null.
            set => textBox.Text = value ?? string.Empty;
        }

        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public new event EventHandler TextChanged
        {
            add => base.TextChanged += value;
            remove => base.TextChanged -= value;
        }

        public int TextLength => textBox.TextLength;

        /// <summary>
        /// The kind of variable the name stands for.
        /// </summary>
        public WorkflowVariable.VariableType VariableType
        {
            get => variableType;
            set
            {
                variableType = value;
                UpdateTypeLabel();
            }
        }

        public bool HasBorder
        {
            get => hasBorder;
            set
            {
                hasBorder = value;
                textBox.BorderStyle = value ? BorderStyle.FixedSingle : BorderStyle.None;
            }
        }

        /// <summary>
        /// When true the name box is hidden: the step writes no variable.
        /// </summary>
        public bool Concealed
        {
            get => concealed;
            set
            {
                concealed = value;
                textBox.Visible = !value;
                typeLabel.Visible = !value;
            }
        }

        public override Color BackColor
        {
            get => base.BackColor;
            set
            {
                base.BackColor = value;
                // Guards calls that run before the constructor has created textBox.
                if (textBox != null)
                    textBox.BackColor = value;
            }
        }

        public void GainFocus()
        {
            textBox.Focus();
            textBox.SelectAll();
        }

        private void UpdateTypeLabel()
        {
            // Generic kinds leave the label empty; any other kind shows its enum name in lower
            // case, so a member named Record would show "record".
            switch (variableType)
            {
                case WorkflowVariable.VariableType.Default:
                case WorkflowVariable.VariableType.Any:
                case WorkflowVariable.VariableType.Unknown:
                case WorkflowVariable.VariableType.Untyped:
                case WorkflowVariable.VariableType.Variable:
                    typeLabel.Text = string.Empty;
                    break;
                default:
                    typeLabel.Text = variableType.ToString().ToLowerInvariant();
                    break;
            }
        }
    }
}
