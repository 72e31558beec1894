using System.Drawing;
using System.Windows.Forms;

namespace ElbeRix.Controls.PropertyGrid
{
    /// <summary>
    /// One row of an <see cref="AmazingPropertyGrid"/>: a label and its editor, or a label that
    /// opens a nested adapter.
    /// </summary>
    public interface IPropertyGridItem
    {
        string Name { get; }

        /// <summary>Rows with the same category are shown together under its heading.</summary>
        string Category { get; }

        string ToolTip { get; }

        Image Image { get; }

        /// <summary>The editor shown beside the label; null for a heading-only row.</summary>
        Control Control { get; }

        /// <summary>Rows shown below this one, indented, while expanded.</summary>
        IAmazingPropertyGridAdapter SubAdapter { get; }

        bool IsValid { get; }
    }
}
