// Stand-in for Aga.Controls.Tree.DrawContext (Aga.Controls is not served for net48).
using System.Drawing;

namespace Aga.Controls.Tree
{
    /// <summary>
    /// What a node control needs to draw one cell: the graphics, the cell bounds and the font.
    /// </summary>
    public struct DrawContext
    {
        public Graphics Graphics { get; set; }

        public Rectangle Bounds { get; set; }

        public Font Font { get; set; }

        public bool DrawSelection { get; set; }

        public bool DrawFocus { get; set; }

        public bool Enabled { get; set; }
    }
}
