// Stand-in for Aga.Controls.Tree.NodeControls.NodeStateIcon (Aga.Controls is not served for net48).
using System.Drawing;

namespace Aga.Controls.Tree.NodeControls
{
    /// <summary>
    /// An icon chosen by the node's state: leaf, open folder or closed folder.
    /// </summary>
    public class NodeStateIcon : NodeIcon
    {
        private readonly Image leaf = MakeTransparent(new Bitmap(16, 16));
        private readonly Image opened = MakeTransparent(new Bitmap(16, 16));
        private readonly Image closed = MakeTransparent(new Bitmap(16, 16));

        protected static Image MakeTransparent(Bitmap bitmap)
        {
            bitmap.MakeTransparent(bitmap.GetPixel(0, 0));
            return bitmap;
        }

        protected override Image GetIcon(TreeNodeAdv node)
        {
            var icon = base.GetIcon(node);
            if (icon != null)
            {
                return icon;
            }

            if (node.IsLeaf)
            {
                return this.leaf;
            }

            return node.IsExpanded ? this.opened : this.closed;
        }
    }
}
