// Stand-in for Aga.Controls.Tree.TreeViewRowDrawEventArgs (Aga.Controls is not served for net48).
using System.Drawing;
using System.Windows.Forms;

namespace Aga.Controls.Tree
{
    /// <summary>
    /// Paint arguments also carrying a row's node, context, index and bounds.
    /// </summary>
    public class TreeViewRowDrawEventArgs : PaintEventArgs
    {
        public TreeViewRowDrawEventArgs(Graphics graphics, Rectangle clipRectangle, TreeNodeAdv node, DrawContext context, int row, Rectangle rowRect)
            : base(graphics, clipRectangle)
        {
            this.Node = node;
            this.Context = context;
            this.Row = row;
            this.RowRect = rowRect;
        }

        public TreeNodeAdv Node { get; }

        public DrawContext Context { get; }

        public int Row { get; }

        public Rectangle RowRect { get; }
    }
}
