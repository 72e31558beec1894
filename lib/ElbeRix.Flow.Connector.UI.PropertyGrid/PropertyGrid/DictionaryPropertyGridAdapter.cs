using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Controls.PropertyGrid.Model;

namespace ElbeRix.Flow.Connector.UI.PropertyGrid
{
    /// <summary>
    /// One row per dictionary entry, edited in place: keys with allowed values get a drop-down,
    /// the others a text box. How a key is shown is asked of the owner through the Is... events;
    /// every edit is written into the dictionary and raises ValueChanged.
    /// </summary>
    public class DictionaryPropertyGridAdapter : PropertyGridAdapter
    {
        private readonly Dictionary<string, string> values;
        private readonly Func<string, List<string>> allowedValues;

        public DictionaryPropertyGridAdapter(Dictionary<string, string> values, Func<string, List<string>> allowedValues)
        {
            this.values = values ?? new Dictionary<string, string>();
            this.allowedValues = allowedValues ?? (key => null);
        }

        /// <summary>
        /// Row labels by key; a key without one is shown as it is.
        /// </summary>
        public Dictionary<string, string> DisplayNames { get; set; } = new Dictionary<string, string>();

        public event EventHandler<EventArgsT<string, bool>> UsePasswordChar;
        public event EventHandler<EventArgsT<string, bool>> IsHidden;
        public event EventHandler<EventArgsT<string, bool>> IsWcfGeneration;
        public event EventHandler<EventArgsT<string, bool>> IsWcfClientCredentials;
        public event EventHandler<EventArgsT<string, bool>> IsMultiLineTextBox;
        public event EventHandler<EventArgsT<string, bool>> IsRestProject;
        public event EventHandler<EventArgsT<string, bool>> IsSubSection;

        /// <summary>
        /// Asks the owner for the connector's name, which the generated web service and REST
        /// settings are named after.
        /// </summary>
        public event EventHandler<EventArgsT<string>> RequestConnectorName;

        public event EventHandler<KeyValuePair<string, string>> ValueChanged;

        public override bool IsAllItemsValid => true;

        public override IEnumerable<IPropertyGridItem> GetItems()
        {
            return values.Keys.ToList().Where(key => !Ask(IsHidden, key)).Select(CreateItem).ToList();
        }

        private bool Ask(EventHandler<EventArgsT<string, bool>> question, string key)
        {
            var args = new EventArgsT<string, bool>(key, false);
            question?.Invoke(this, args);
            return args.Value2;
        }

        private IPropertyGridItem CreateItem(string key)
        {
            string displayName;
            var item = new PropertyGridModelItem { Name = DisplayNames != null && DisplayNames.TryGetValue(key, out displayName) && !string.IsNullOrEmpty(displayName) ? displayName : key };

            // A sub section is a heading between the settings; it has no value to edit.
            if (Ask(IsSubSection, key))
            {
                return item;
            }

            if (Ask(IsWcfGeneration, key) || Ask(IsRestProject, key) || Ask(IsWcfClientCredentials, key))
            {
                var nameArgs = new EventArgsT<string>(null);
                RequestConnectorName?.Invoke(this, nameArgs);
                item.ToolTip = nameArgs.Value;
            }

            var options = allowedValues(key);
            if (options != null && options.Count > 0)
            {
                var comboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, FlatStyle = FlatStyle.Flat };
                comboBox.Items.AddRange(options.Cast<object>().ToArray());
                comboBox.SelectedItem = options.Contains(values[key]) ? values[key] : null;
                comboBox.SelectedIndexChanged += (s, e) => SetValue(item, key, comboBox.SelectedItem as string ?? string.Empty);
                item.Control = comboBox;
                return item;
            }

            var multiLine = Ask(IsMultiLineTextBox, key);
            var textBox = new TextBox
            {
                Text = values[key] ?? string.Empty,
                BorderStyle = BorderStyle.None,
                UseSystemPasswordChar = Ask(UsePasswordChar, key),
                Multiline = multiLine,
                ScrollBars = multiLine ? ScrollBars.Vertical : ScrollBars.None,
                Height = multiLine ? 80 : 20
            };
            textBox.TextChanged += (s, e) => SetValue(item, key, textBox.Text);
            item.Control = textBox;
            return item;
        }

        private void SetValue(IPropertyGridItem item, string key, string value)
        {
            values[key] = value;
            OnPropertyChanged(item, value);
            ValueChanged?.Invoke(this, new KeyValuePair<string, string>(key, value));
        }
    }
}
