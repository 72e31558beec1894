using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using ElbeRix.Controls.TypeControls.SimpleTypes;

namespace ElbeRix.Controls.TypeControls
{
    /// <summary>
    /// An editor for a value of a simple type: a drop-down when fixed values are given (or for an
    /// enum), a check box for bool, a date picker for DateTime and a text box for everything else.
    /// The editor is the only child control (Controls[0]).
    /// </summary>
    public class TypeControl : UserControl
    {
        private TypeControlValueChanged valueChanged;
        private Type type;

        public TypeControl()
        {
            BorderStyle = BorderStyle.FixedSingle;
            Height = 22;
        }

        public Control Editor => Controls.Count > 0 ? Controls[0] : null;

        /// <summary>
        /// Creates the editor for the type; valuesAndNames, if given, are the only values offered.
        /// </summary>
        public void Bind(Type type, Dictionary<object, string> valuesAndNames, TypeControlValueChanged valueChanged)
        {
            this.type = type;
            this.valueChanged = valueChanged;
            Controls.Clear();

            var underlying = Nullable.GetUnderlyingType(type) ?? type;
            Control editor;
            if (valuesAndNames != null)
                editor = new EnumControl(valuesAndNames, Report);
            else if (underlying.IsEnum)
                editor = new EnumControl(Enum.GetValues(underlying).Cast<object>().ToDictionary(v => v, v => v.ToString()), Report);
            else if (underlying == typeof(bool))
            {
                var checkBox = new CheckBox { ThreeState = false };
                checkBox.CheckedChanged += (s, e) => { if (!loading) Report(checkBox.Checked, false); };
                editor = checkBox;
            }
            else if (underlying == typeof(DateTime))
                editor = new DateTimeControl(Report);
            else
            {
                var stringControl = new StringControl(Report);
                if (underlying != typeof(string) && underlying != typeof(object))
                    stringControl.Parse = text => ParseOrNull(text, underlying);
                editor = stringControl;
            }

            editor.Dock = DockStyle.Fill;
            Controls.Add(editor);
            Height = Math.Max(editor.Height + Padding.Vertical + 2, Height);
        }

        private bool loading;

        /// <summary>
        /// Shows the value; with notify false the owner is not told (loading a stored value).
        /// </summary>
        public void SetValue(object value, bool notify = false)
        {
            switch (Editor)
            {
                case EnumControl enumControl:
                    enumControl.SetValue(value, notify);
                    break;
                case DateTimeControl dateControl:
                    dateControl.SetValue(value, notify);
                    break;
                case StringControl stringControl:
                    stringControl.SetValue(value, notify);
                    break;
                case CheckBox checkBox:
                    loading = !notify;
                    try
                    {
                        checkBox.Checked = value is bool b && b;
                    }
                    finally
                    {
                        loading = false;
                    }
                    break;
            }
        }

        private void Report(object value, bool isScript)
        {
            valueChanged?.Invoke(value, isScript);
        }

        private static object ParseOrNull(string text, Type type)
        {
            if (type == typeof(Guid))
                return Guid.TryParse(text, out var guid) ? (object)guid : null;
            if (type == typeof(TimeSpan))
                return TimeSpan.TryParse(text, CultureInfo.InvariantCulture, out var span) ? (object)span : null;
            try
            {
                return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException || ex is InvalidCastException)
            {
                return null;
            }
        }
    }
}
