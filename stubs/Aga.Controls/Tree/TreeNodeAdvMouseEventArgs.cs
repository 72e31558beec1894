// Stand-in for Aga.Controls.Tree.TreeNodeAdvMouseEventArgs (Aga.Controls is not served for net48).
using System.Drawing;
using System.Windows.Forms;
using Aga.Controls.Tree.NodeControls;

namespace Aga.Controls.Tree
{
    public class TreeNodeAdvMouseEventArgs : MouseEventArgs
    {
        public TreeNodeAdvMouseEventArgs(MouseEventArgs args)
            : base(args.Button, args.Clicks, args.X, args.Y, args.Delta)
        {
        }

        public TreeNodeAdv Node { get; internal set; }

        public NodeControl Control { get; internal set; }

        public Point ViewLocation { get; internal set; }

        public Keys ModifierKeys { get; internal set; }

        public bool Handled { get; set; }

        public Rectangle ControlBounds { get; internal set; }

        /// <summary>The cell under the mouse; on empty space a zero-size cell at the mouse.</summary>
        public TreeColumnInfo ViewColumn => new TreeColumnInfo(this.Control, this.Control != null ? this.ControlBounds : new Rectangle(this.Location, Size.Empty));
    }
}
