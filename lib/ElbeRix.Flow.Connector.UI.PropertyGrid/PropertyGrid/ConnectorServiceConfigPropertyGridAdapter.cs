/*
 * Builds property grid rows for a connector service's configuration keys and writes each edit
 * straight back into the dictionary it was given. GetItems turns every visible key into a row. A
 * key with a list of allowed values gets a drop-down, and any other key gets a text box. Each
 * control's change handler goes through SetValue, which stores the value under the key's id
 * string, tells the grid and raises ValueChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Controls.PropertyGrid.Model;
using ElbeRix.Flow.Communication.DC.Administration;

namespace ElbeRix.Flow.Connector.UI.PropertyGrid
{
    /// <summary>
    /// The settings of a connector service configuration, one row per key in key order. Values
    /// are stored in the dictionary under the key's id in string form; every edit raises
    /// ValueChanged with the key.
    /// </summary>
    public class ConnectorServiceConfigPropertyGridAdapter : PropertyGridAdapter
    {
        private readonly List<SharedConnectorConfigurationKey> keys;
        private readonly Dictionary<string, string> values;

        public ConnectorServiceConfigPropertyGridAdapter(List<SharedConnectorConfigurationKey> keys, Dictionary<string, string> values)
        {
            // Null arguments become empty collections. A non-null dictionary is kept by reference,
            // so the caller sees every edit in it.
            this.keys = keys ?? new List<SharedConnectorConfigurationKey>();
            this.values = values ?? new Dictionary<string, string>();
        }

        public event EventHandler<SharedConnectorConfigurationKey> ValueChanged;

        public override bool IsAllItemsValid => true;

        public override IEnumerable<IPropertyGridItem> GetItems()
        {
            // Keys whose Type contains Hidden get no row. OrderBy is stable, so keys with equal
            // Order keep their list order. Each call builds new controls.
            return keys.Where(k => !Is(k, "Hidden")).OrderBy(k => k.Order).Select(CreateItem).ToList();
        }

        private static bool Is(SharedConnectorConfigurationKey key, string type)
        {
            return key.Type != null && key.Type.Contains(type);
        }

        private IPropertyGridItem CreateItem(SharedConnectorConfigurationKey key)
        {
            // Values are looked up by the key's id string, not by its Key, and with no entry value
            // stays null.
            var id = key.Id.ToString();
            string value;
            values.TryGetValue(id, out value);
            var item = new PropertyGridModelItem { Name = string.IsNullOrEmpty(key.DisplayName) ? key.Key : key.DisplayName };

            if (key.Values != null && key.Values.Count > 0)
            {
                var comboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, FlatStyle = FlatStyle.Flat };
                comboBox.Items.AddRange(key.Values.Cast<object>().ToArray());
                // The selection is set before the handler is attached, so loading writes nothing
                // back. A stored value missing from the list leaves nothing selected, and a
                // cleared selection is stored as an empty string.
                comboBox.SelectedItem = key.Values.Contains(value) ? value : null;
                comboBox.SelectedIndexChanged += (s, e) => SetValue(item, key, comboBox.SelectedItem as string ?? string.Empty);
                item.Control = comboBox;
                return item;
            }

            var multiLine = Is(key, "MultiLineText");
            var textBox = new TextBox
            {
                Text = value ?? string.Empty,
                BorderStyle = BorderStyle.None,
                UseSystemPasswordChar = Is(key, "Password"),
                Multiline = multiLine,
                ScrollBars = multiLine ? ScrollBars.Vertical : ScrollBars.None,
                Height = multiLine ? 80 : 20
            };
            textBox.TextChanged += (s, e) => SetValue(item, key, textBox.Text);
            item.Control = textBox;
            return item;
        }

        private void SetValue(IPropertyGridItem item, SharedConnectorConfigurationKey key, string value)
        {
            // The dictionary is updated before ValueChanged is raised, so a handler that reads the
            // dictionary sees the new value.
            values[key.Id.ToString()] = value;
            OnPropertyChanged(item, value);
            ValueChanged?.Invoke(this, key);
        }
    }
}
