/*
 * Turns a sequence of elements into grid rows, one per element, with the editor made by the create
 * function and the label, category and tooltip from the properties function. Each call to GetItems
 * builds new items and new editor controls. Rows are always reported as valid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ElbeRix.Controls.PropertyGrid.Model;

namespace ElbeRix.Controls.PropertyGrid
{
    /// <summary>
    /// One row per element, with the editor the owner makes for it and the row's name and
    /// category from the properties function.
    /// </summary>
    public class ControlAdapter<T> : PropertyGridAdapter
    {
        private readonly IEnumerable<T> elements;
        private readonly Func<T, Control> createControl;
        private readonly Func<T, ControlItemProperties> properties;

        public ControlAdapter(IEnumerable<T> elements, Func<T, Control> createControl, Func<T, ControlItemProperties> properties)
        {
            // A null sequence gives an adapter with no rows.
            this.elements = elements ?? Enumerable.Empty<T>();
            this.createControl = createControl;
            this.properties = properties;
        }

        public override bool IsAllItemsValid => true;

        public override IEnumerable<IPropertyGridItem> GetItems()
        {
            // ToList builds all items and controls here, once per call, so enumerating the result
            // again does not create new editors.
            return elements.Select(element =>
            {
                // With no properties function, or one that returns null, the row gets empty
                // properties, so its name, category and tooltip stay null.
                var props = properties?.Invoke(element) ?? new ControlItemProperties();
                return (IPropertyGridItem)new PropertyGridModelItem
                {
                    Name = props.Name,
                    Category = props.Category,
                    ToolTip = props.ToolTip,
                    Control = createControl(element)
                };
            }).ToList();
        }

        /// <summary>How an element's row is labelled.</summary>
        public class ControlItemProperties
        {
            public string Name { get; set; }

            public string Category { get; set; }

            public string ToolTip { get; set; }
        }
    }
}
