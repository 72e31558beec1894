using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace ElbeRix.Controls.TypeControls.SimpleTypes
{
    /// <summary>
    /// A drop-down of fixed values, each shown by its name.
    /// </summary>
    public class EnumControl : ComboBox
    {
        private readonly TypeControlValueChanged valueChanged;
        private bool loading;

        public EnumControl(IDictionary<object, string> valuesAndNames, TypeControlValueChanged valueChanged)
        {
            this.valueChanged = valueChanged;
            DropDownStyle = ComboBoxStyle.DropDownList;
            FlatStyle = FlatStyle.Flat;
            Items.AddRange(valuesAndNames.Select(kv => (object)new Entry(kv.Key, kv.Value)).ToArray());
        }

        public object Value => (SelectedItem as Entry)?.Value;

        public void SetValue(object value, bool notify)
        {
            loading = !notify;
            try
            {
                SelectedItem = Items.Cast<Entry>().FirstOrDefault(i => Equals(i.Value, value));
            }
            finally
            {
                loading = false;
            }
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            if (!loading && SelectedItem is Entry entry)
                valueChanged?.Invoke(entry.Value, false);
            base.OnSelectedIndexChanged(e);
        }

        private class Entry
        {
            public Entry(object value, string name)
            {
                Value = value;
                Name = name;
            }

            public object Value { get; }

            public string Name { get; }

            public override string ToString() => Name;
        }
    }
}
