/*
 * Draws a small share marker beside version nodes in the tree. The latest shared version gets a
 * dark marker, older shared versions get a lighter one, and versions that are not shared get
 * nothing.
 */
using System.Drawing;

using Aga.Controls.Tree;
using Aga.Controls.Tree.NodeControls;

using ElbeRix.Flow.Designer.Model.Nodes;
using ElbeRix.Flow.Designer.Properties;

namespace ElbeRix.Flow.Designer.ServerContent
{
    public class SharedVersionIcon : NodeIcon
    {
        private readonly Image sharedVersionIconDark;
        private readonly Image sharedVersionIconLight;

        public SharedVersionIcon()
        {
            // Both resource images are scaled to 10 by 10 pixels, once, at construction.
            this.sharedVersionIconDark = new Bitmap(Resources.share, new Size(10, 10));
            this.sharedVersionIconLight = new Bitmap(Resources.sharedVersion_light_gray, new Size(10, 10));
        }

        protected override Image GetIcon(TreeNodeAdv node)
        {
            var flowVersionNode = node.Tag as FlowVersionNode;
            if (flowVersionNode != null && flowVersionNode.IsShared && flowVersionNode.IsLatestShared)
            {
                return this.sharedVersionIconDark;
            }
            else if (flowVersionNode != null && flowVersionNode.IsShared)
            {
                return this.sharedVersionIconLight;
            }
            else
            {
                // Null means no icon is drawn, which also covers tags that are not version nodes.
                return null;
            }
        }
    }
}
