using System.Drawing;
using System.Windows.Forms;

namespace ElbeRix.Controls.PropertyGrid.Model
{
    /// <summary>
    /// A grid row put together by hand: a name and a ready-made editor or nested adapter.
    /// </summary>
    public class PropertyGridModelItem : IPropertyGridItem
    {
        public string Name { get; set; }

        public string Category { get; set; }

        public string ToolTip { get; set; }

        public Image Image { get; set; }

        public Control Control { get; set; }

        public IAmazingPropertyGridAdapter SubAdapter { get; set; }

        public bool IsValid { get; set; } = true;
    }
}
