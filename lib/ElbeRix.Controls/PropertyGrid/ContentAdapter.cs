using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ElbeRix.Controls.PropertyGrid
{
    /// <summary>
    /// Shows one ready-made control as the only row, by default across the whole grid width.
    /// </summary>
    public class ContentAdapter : PropertyGridAdapter
    {
        private readonly Model.PropertyGridModelItem item;

        public ContentAdapter(Control content)
        {
            Content = content;
            item = new Model.PropertyGridModelItem { Control = content };
        }

        public Control Content { get; }

        public override bool IsAllItemsValid => true;

        public override IEnumerable<IPropertyGridItem> GetItems()
        {
            return new IPropertyGridItem[] { item };
        }
    }
}
