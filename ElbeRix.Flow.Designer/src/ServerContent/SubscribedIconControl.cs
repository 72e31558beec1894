/*
 * Flags subscription nodes that are not at their latest version with an update icon and an "Update
 * Available" tooltip. Every other node gets no icon and the base tooltip.
 */
using System.Drawing;

using Aga.Controls.Tree;

using ElbeRix.Flow.Designer.Model.Nodes;
using ElbeRix.Flow.Designer.Properties;

namespace ElbeRix.Flow.Designer.ServerContent
{
    public class SubscribedIconControl : Aga.Controls.Tree.NodeControls.NodeStateIcon
    {
        /// <summary>
        /// The update image is static, so every instance of the control shares one reference.
        /// </summary>
        private static readonly Image updateIcon = Resources.update;

        protected override Image GetIcon(TreeNodeAdv node)
        {
            var subsNode = node.Tag as SubscriptionTreeNode;

            // Nothing if latest version
            if (subsNode != null && subsNode.IsLatestVersion)
            {
                return null;
            }

            // Update icon if not latest version
            if (subsNode != null && !subsNode.IsLatestVersion)
            {
                return updateIcon;
            }
            else
            {
                return null;
            }
        }

        public override string GetToolTip(TreeNodeAdv node)
        {
            var subsNode = node.Tag as SubscriptionTreeNode;
            if (subsNode != null && !subsNode.IsLatestVersion)
            {
                return "Update Available";
            }
            // Nodes other than out-of-date subscriptions keep whatever tooltip the base control
            // supplies.
            return base.GetToolTip(node);
        }
    }
}
