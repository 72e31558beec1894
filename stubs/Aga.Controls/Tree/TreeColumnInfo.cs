// Stand-in for Aga.Controls.Tree: the view column (node-control cell) a mouse event fell on.
using System.Drawing;
using Aga.Controls.Tree.NodeControls;

namespace Aga.Controls.Tree
{
    /// <summary>
    /// The cell of the view under the mouse: its node control (null on empty space) and its bounds
    /// relative to the view's client area.
    /// </summary>
    public class TreeColumnInfo
    {
        public TreeColumnInfo(NodeControl control, Rectangle relativeBounds)
        {
            this.Control = control;
            this.RelativeBounds = relativeBounds;
        }

        public NodeControl Control { get; }

        public Rectangle RelativeBounds { get; }
    }
}
