using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Controls
{
    /// <summary>
    /// One mapping row: the name to map ("Role: Sales") and a drop-down of the targets it can be
    /// mapped onto. Acceptable once a target is chosen.
    /// </summary>
    public class MappingControl : UserControl
    {
        private readonly Label sourceLabel = new Label { Dock = DockStyle.Left, Width = 220, TextAlign = System.Drawing.ContentAlignment.MiddleLeft, AutoEllipsis = true };
        private readonly ComboBox targetComboBox = new ComboBox { Dock = DockStyle.Fill, DropDownStyle = ComboBoxStyle.DropDownList };
        private string source;

        public MappingControl()
        {
            Height = 27;
            Width = 480;
            Controls.Add(targetComboBox);
            Controls.Add(sourceLabel);
            targetComboBox.SelectedIndexChanged += (s, e) => MappingChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler MappingChanged;

        public bool IsAcceptable => targetComboBox.SelectedItem != null;

        /// <param name="source">The name being mapped.</param>
        /// <param name="targets">What it can be mapped onto.</param>
        /// <param name="kind">Shown before the name, e.g. "Role".</param>
        /// <param name="toText">How a target is shown in the drop-down.</param>
        public void Bind<T>(string source, IEnumerable<T> targets, string kind, Func<T, string> toText)
        {
            this.source = source;
            sourceLabel.Text = kind + ": " + source;
            targetComboBox.Items.Clear();
            foreach (var target in targets)
            {
                targetComboBox.Items.Add(new Item<T>(target, toText(target)));
            }
        }

        /// <summary>
        /// The mapped name and the chosen target; null while nothing is chosen.
        /// </summary>
        public Tuple<string, T> Result<T>()
        {
            return targetComboBox.SelectedItem is Item<T> item ? Tuple.Create(source, item.Value) : null;
        }

        private class Item<T>
        {
            private readonly string text;

            public Item(T value, string text)
            {
                Value = value;
                this.text = text;
            }

            public T Value { get; }

            public override string ToString() => text;
        }
    }
}
