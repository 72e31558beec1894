// Stand-in for Aga.Controls.Tree.NodeControls.NodeIcon (Aga.Controls is not served for net48).
using System.Drawing;

namespace Aga.Controls.Tree.NodeControls
{
    /// <summary>
    /// Draws the image that GetIcon gives for the node (by default the bound value).
    /// </summary>
    public class NodeIcon : BindableControl
    {
        public ImageScaleMode ScaleMode { get; set; }

        protected virtual Image GetIcon(TreeNodeAdv node)
        {
            return this.GetValue(node) as Image;
        }

        public override Size MeasureSize(TreeNodeAdv node, DrawContext context)
        {
            var image = this.GetIcon(node);
            return image == null ? Size.Empty : new Size(image.Width + this.LeftMargin, image.Height);
        }

        public override void Draw(TreeNodeAdv node, DrawContext context)
        {
            var image = this.GetIcon(node);
            if (image == null)
            {
                return;
            }

            var bounds = context.Bounds;
            var y = bounds.Y + (bounds.Height - image.Height) / 2;
            context.Graphics.DrawImage(image, bounds.X + this.LeftMargin, y, image.Width, image.Height);
        }
    }
}
