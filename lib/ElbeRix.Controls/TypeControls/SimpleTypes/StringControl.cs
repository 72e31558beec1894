using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace ElbeRix.Controls.TypeControls.SimpleTypes
{
    /// <summary>
    /// A one-line text editor. Text that does not match <see cref="StringPattern"/> is shown in red
    /// and not reported.
    /// </summary>
    public class StringControl : TextBox
    {
        private readonly TypeControlValueChanged valueChanged;
        private bool loading;

        public StringControl(TypeControlValueChanged valueChanged)
            : this(valueChanged, null)
        {
        }

        public StringControl(TypeControlValueChanged valueChanged, IEnumerable<string> suggestions)
        {
            this.valueChanged = valueChanged;
            BorderStyle = BorderStyle.None;
            if (suggestions != null)
            {
                var source = new AutoCompleteStringCollection();
                source.AddRange(suggestions.ToArray());
                AutoCompleteCustomSource = source;
                AutoCompleteSource = AutoCompleteSource.CustomSource;
                AutoCompleteMode = AutoCompleteMode.SuggestAppend;
            }
        }

        public Regex StringPattern { get; set; }

        /// <summary>Converts the text to the value reported; null means the text is not valid.</summary>
        public Func<string, object> Parse { get; set; }

        public void SetValue(object value, bool notify)
        {
            // Setting Text raises OnTextChanged before the setter returns, so this flag must be
            // set first to keep the change from being reported when notify is false. It is reset
            // in finally so that a throwing setter does not leave later edits unreported.
            loading = !notify;
            try
            {
                Text = value?.ToString() ?? string.Empty;
            }
            finally
            {
                loading = false;
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            // The pattern is checked before Parse runs. A Parse result of null counts as invalid,
            // the same as text that does not match the pattern.
            var value = StringPattern == null || StringPattern.IsMatch(Text)
                ? (Parse == null ? Text : Parse(Text))
                : null;
            ForeColor = value == null ? Color.Red : SystemColors.WindowText;
            // Invalid text is still shown, but it is never reported. The second argument is always
            // false here.
            if (!loading && value != null)
                valueChanged?.Invoke(value, false);
        }
    }
}
