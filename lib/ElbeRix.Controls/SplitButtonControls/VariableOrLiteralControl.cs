using System;
using System.Windows.Forms;
using ElbeRix.Flow.Engine.Model.Variables;

namespace ElbeRix.Controls.SplitButtonControls
{
    /// <summary>
    /// Holds either a literal text or a reference to a variable. A variable is written in
    /// braces, "{order.customer}"; anything else is a literal.
    /// </summary>
    public class VariableOrLiteralControl : UserControl
    {
        private readonly TextBox textBox;
        private IVariableSpace variableSpace;
        private bool loading;

        public VariableOrLiteralControl()
        {
            textBox = new TextBox
            {
                Dock = DockStyle.Fill,
                BorderStyle = BorderStyle.None
            };
            textBox.TextChanged += TextBox_TextChanged;
            Controls.Add(textBox);
        }

        public event EventHandler AcceptableChanged;

        public bool IsVariableUsage
        {
            get
            {
                var text = textBox.Text.Trim();
                return text.Length > 2 && text.StartsWith("{") && text.EndsWith("}");
            }
        }

        public bool IsLiteral => !IsVariableUsage;

        /// <summary>
        /// The text, when it is a literal; null otherwise.
        /// </summary>
        public string Literal => IsLiteral ? textBox.Text : null;

        /// <summary>
        /// The referenced variable, or null when the text is a literal or no valid reference.
        /// </summary>
        public VariableUsage VariableUsage
        {
            get
            {
                if (!IsVariableUsage)
                    return null;
                try
                {
                    return VariableUsage.Parse(textBox.Text);
                }
                catch (FormatException)
                {
                    return null;
                }
                catch (ArgumentException)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// A literal is always acceptable; a reference must resolve in the variable space.
        /// </summary>
        public bool IsAcceptable
        {
            get
            {
                if (IsLiteral)
                    return true;
                var usage = VariableUsage;
                return usage != null && variableSpace != null && variableSpace.CanResolve(usage);
            }
        }

        public void Bind(IVariableSpace space)
        {
            variableSpace = space;
            OnAcceptableChanged();
        }

        public void BindLiteral(IVariableSpace space, string literal)
        {
            variableSpace = space;
            Load(literal ?? string.Empty);
        }

        public void BindVariableReference(IVariableSpace space, VariableUsage usage)
        {
            variableSpace = space;
            Load(usage == null ? string.Empty : "{" + usage + "}");
        }

        private void Load(string text)
        {
            loading = true;
            try
            {
                textBox.Text = text;
            }
            finally
            {
                loading = false;
            }
            OnAcceptableChanged();
        }

        private void TextBox_TextChanged(object sender, EventArgs e)
        {
            if (!loading)
                OnAcceptableChanged();
        }

        private void OnAcceptableChanged()
        {
            AcceptableChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
