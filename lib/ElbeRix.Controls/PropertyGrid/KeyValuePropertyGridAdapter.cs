/*
 * Builds one text-box row per element: the key function gives the label and the value function
 * gives the starting text. With a setter, every text change is written back to the element and
 * then raised through the adapter's PropertyChanged with the row item and the new text. Without
 * one, the boxes are read-only. Each call to GetItems makes new items and text boxes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ElbeRix.Controls.PropertyGrid.Model;

namespace ElbeRix.Controls.PropertyGrid
{
    /// <summary>
    /// One text row per element: the key function gives the row's name, the value function its
    /// text. Without a setter the texts are read-only; with one, every edit is written back.
    /// </summary>
    public class KeyValuePropertyGridAdapter<T> : PropertyGridAdapter
    {
        private readonly IEnumerable<T> elements;
        private readonly Func<T, string> key;
        private readonly Func<T, string> value;
        private readonly Action<T, string> setValue;

        public KeyValuePropertyGridAdapter(IEnumerable<T> elements, Func<T, string> key, Func<T, string> value, Action<T, string> setValue = null)
        {
            // A null sequence gives an adapter with no rows.
            this.elements = elements ?? Enumerable.Empty<T>();
            this.key = key;
            this.value = value;
            this.setValue = setValue;
        }

        public override bool IsAllItemsValid => true;

        public override IEnumerable<IPropertyGridItem> GetItems()
        {
            return elements.Select(CreateItem).ToList();
        }

        private IPropertyGridItem CreateItem(T element)
        {
            var item = new PropertyGridModelItem { Name = key(element) };
            // A null from the value function is shown as empty text.
            var textBox = new TextBox
            {
                Text = value(element) ?? string.Empty,
                BorderStyle = BorderStyle.None,
                ReadOnly = setValue == null
            };
            // The handler is attached after Text was set in the initializer, so the starting text
            // is neither written back nor reported.
            if (setValue != null)
            {
                // TextChanged fires on each keystroke, so each intermediate text is stored. The
                // captured element and item tie every box to the element it was made for.
                textBox.TextChanged += (s, e) =>
                {
                    // The element is updated before the event is raised, so listeners already read
                    // the new value from it.
                    setValue(element, textBox.Text);
                    OnPropertyChanged(item, textBox.Text);
                };
            }
            item.Control = textBox;
            return item;
        }
    }
}
