using System;
using System.Drawing;
using System.Windows.Forms;
using ElbeRix.Flow.Engine.Model.Variables;

namespace ElbeRix.Controls.TypeControls
{
    /// <summary>
    /// A one-line editor for a script or template text that may use the workflow variables of
    /// its variable space. The bound callback gets every change the user makes.
    /// </summary>
    public class ScriptControl : UserControl
    {
        private readonly TextBox textBox;
        private Action<object, bool> valueChanged;
        private bool loading;

        public ScriptControl()
        {
            textBox = new TextBox
            {
                Dock = DockStyle.Fill,
                BorderStyle = BorderStyle.FixedSingle
            };
            textBox.TextChanged += TextBox_TextChanged;
            Controls.Add(textBox);
            Height = textBox.PreferredHeight;
        }

        /// <summary>
        /// The variables the text may name.
        /// </summary>
        public IVariableSpace VariableSpace { get; set; }

        public string ScriptText
        {
            get { return textBox.Text; }
        }

        public override Font Font
        {
            get { return base.Font; }
            set
            {
                base.Font = value;
                if (textBox != null)
                    textBox.Font = value;
            }
        }

        /// <summary>
        /// Sets the variables and the callback; the callback gets the new text and true for a
        /// change the user made.
        /// </summary>
        public void Bind(IVariableSpace variableSpace, Action<object, bool> onValueChanged)
        {
            VariableSpace = variableSpace;
            valueChanged = onValueChanged;
        }

        /// <summary>
        /// Shows the value; with notify false the callback is not told (loading a stored value).
        /// </summary>
        public void SetValue(object value, bool notify)
        {
            loading = !notify;
            try
            {
                textBox.Text = value as string ?? value?.ToString() ?? string.Empty;
            }
            finally
            {
                loading = false;
            }
        }

        private void TextBox_TextChanged(object sender, EventArgs e)
        {
            if (!loading)
                valueChanged?.Invoke(textBox.Text, true);
            OnTextChanged(e);
        }
    }
}
