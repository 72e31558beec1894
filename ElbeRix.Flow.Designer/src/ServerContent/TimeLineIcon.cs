/*
 * Draws the timeline column of the version tree, giving each row a dot, line, break or blank
 * image. Group headers show a vertical line or a blank, and break rows show a break mark. Version
 * nodes show either an abandoned marker or a dot whose shape follows the node's place in the run
 * and whose colour follows its status. Every image is prepared once in the constructor through
 * MakeTransparent, and GetIcon only selects among them.
 */
using System.Drawing;

using Aga.Controls.Tree;
using Aga.Controls.Tree.NodeControls;

using ElbeRix.Flow.Designer.Model.Nodes;
using ElbeRix.Flow.Designer.Properties;

namespace ElbeRix.Flow.Designer.ServerContent
{
    public class TimeLineIcon : NodeStateIcon
    {
        private readonly Image abandonIcon;
        private readonly Image abandonTopIcon;
        private readonly Image breakIcon;
        private readonly Image lineIcon;

        private readonly Image blueSingle;
        private readonly Image blueTop;
        private readonly Image blueBottom;
        private readonly Image blueBoth;
        private readonly Image greenSingle;
        private readonly Image greenTop;
        private readonly Image greenBottom;
        private readonly Image greenBoth;
        private readonly Image greySingle;
        private readonly Image greyTop;
        private readonly Image greyBottom;
        private readonly Image greyBoth;
        private readonly Image empty;

        public TimeLineIcon()
        {
            this.abandonIcon = MakeTransparent(Resources.timeline_abandoned);
            this.abandonTopIcon = MakeTransparent(Resources.timeline_abandoned_top);
            this.breakIcon = MakeTransparent(Resources.icon_timeline_break);

            this.lineIcon = MakeTransparent(Resources.timeline_line);

            this.blueBoth = MakeTransparent(Resources.timeline_dot_blue_both);
            this.blueBottom = MakeTransparent(Resources.timeline_dot_blue_bottom);
            this.blueSingle = MakeTransparent(Resources.timeline_dot_blue_single);
            this.blueTop = MakeTransparent(Resources.timeline_dot_blue_top);

            this.greenBoth = MakeTransparent(Resources.timeline_dot_green_both);
            this.greenBottom = MakeTransparent(Resources.timeline_dot_green_bottom);
            this.greenSingle = MakeTransparent(Resources.timeline_dot_green_single);
            this.greenTop = MakeTransparent(Resources.timeline_dot_green_top);

            this.greyBoth = MakeTransparent(Resources.timeline_dot_grey_both);
            this.greyBottom = MakeTransparent(Resources.timeline_dot_grey_bottom);
            this.greySingle = MakeTransparent(Resources.timeline_dot_grey_single);
            this.greyTop = MakeTransparent(Resources.timeline_dot_grey_top);

            // The blank image is a fresh 13 by 18 bitmap. It is used for headers without a line,
            // and for rows whose tag is not a version node, including a null tag.
            this.empty = MakeTransparent(new Bitmap(13, 18));
        }

        protected override Image GetIcon(TreeNodeAdv node)
        {
            var headerNode = node.Tag as TimeLineGroupHeader;
            if (headerNode != null)
            {
                if (!headerNode.ShowVerticalLine)
                {
                    return this.empty;
                }
                else
                {
                    return this.lineIcon;
                }
            }
            
            if (node.Tag is TimeLineBreakRow)
            {
                return this.breakIcon;
            }
            
            var versionNode = node.Tag as FlowVersionNode;
            if (versionNode == null)
            {
                return this.empty;
            }

            // Abandonment is tested before any dot, so an abandoned version never shows a coloured
            // dot, whatever its active or user flags. The top abandoned version gets its own
            // marker.
            if (versionNode.IsAbandon && versionNode.IsTop)
            {
                return this.abandonTopIcon;
            }


            if (versionNode.IsAbandon)
            {
                    return this.abandonIcon;
            }


            // Position is decided first: top and bottom together give a single dot, top alone a
            // top dot, bottom alone a bottom dot, and neither a dot joined on both sides. Within
            // each position the colour is green when active, else blue when created by the user,
            // else grey, so active outranks user-created.
            if (versionNode.IsTop && versionNode.IsBottom && versionNode.IsActive)
            {
                return this.greenSingle;
            }
            else if (versionNode.IsTop && versionNode.IsBottom && versionNode.IsCreatedByUser)
            {
                return this.blueSingle;
            }
            else if (versionNode.IsTop && versionNode.IsBottom)
            {
                return this.greySingle;
            }
            else if (versionNode.IsTop && versionNode.IsActive)
            {
                return this.greenTop;
            }
            else if (versionNode.IsTop && versionNode.IsCreatedByUser)
            {
                // Reached, for example, by a version that is top but not bottom, created by the
                // user and not active. Such a version skips the three single cases and the green
                // top case.
                return this.blueTop;
            }
            else if (versionNode.IsTop)
            {
                return this.greyTop;
            }
            else if (versionNode.IsBottom && versionNode.IsActive)
            {
                return this.greenBottom;
            }
            else if (versionNode.IsBottom && versionNode.IsCreatedByUser)
            {
                return this.blueBottom;
            }
            else if (versionNode.IsBottom)
            {
                return this.greyBottom;
            }
            else if (versionNode.IsActive)
            {
                return this.greenBoth;
            }
            else if (versionNode.IsCreatedByUser)
            {
                return this.blueBoth;
            }
            else
            {
                return this.greyBoth;
            }

        }
    }
}
