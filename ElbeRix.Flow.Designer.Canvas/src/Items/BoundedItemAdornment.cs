using System.Drawing;
using PdfSharp.Drawing;
using System.Drawing.Drawing2D;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Designer.Canvas.Items
{
    public class BoundedItemAdornment
    {
        public enum AdornmentLocation
        {
            UpperRight, UpperCenter, UpperLeft, LowerRight,
            LowerCenter, LowerLeft, Center, CenterRight, CenterLeft,
            Point
        }

        public AdornmentLocation Placement { get; set; }
        public PointF Location { get; private set; }
        public PointF Offset { get; set; }
        public virtual Image Image { get; set; }
        public GraphicsPath Outline { get; set; }
        public Pen OutlinePen { get; set; }
        /// <summary>
        /// Location is recomputed from the item bounds on every render, so it follows moves and
        /// resizes.
        /// </summary>
        protected void SetLocation(BoundedItem item, Image image)
        {
            var newLoc = item.Location;
            var imageSize = image != null ? image.Size : Size.Empty;
            // Point placement uses only Offset from the item's top-left and ignores the image
            // size.
            if (this.Placement == AdornmentLocation.Point)
            {
                newLoc.X += this.Offset.X;
                newLoc.Y += this.Offset.Y;
            }
            else
            {
                // if "Center" has anything in it, move the location down by half the height
                if (this.Placement.In(AdornmentLocation.Center, AdornmentLocation.CenterRight, AdornmentLocation.CenterLeft))
                    newLoc.Y += (item.Bounds.Height / 2f - imageSize.Height / 2);

                // if any of the "Lower", move the location down by the full height
                if (this.Placement.In(AdornmentLocation.LowerCenter, AdornmentLocation.LowerLeft, AdornmentLocation.LowerRight))
                    newLoc.Y += item.Bounds.Height - imageSize.Height;

                // if "Center" has anything in it, move the location to the right by half the width
                if (this.Placement.In(AdornmentLocation.Center, AdornmentLocation.LowerCenter, AdornmentLocation.UpperCenter))
                    newLoc.X += (item.Bounds.Width / 2f - imageSize.Width / 2);

                // if any of the "Right", move the location to the right by the full width
                if (this.Placement.In(AdornmentLocation.CenterRight, AdornmentLocation.LowerRight, AdornmentLocation.UpperRight))
                    newLoc.X += item.Bounds.Width - imageSize.Width;
            }

            Location = newLoc;
        }

        // Draw an adornment
        //
        // state: For things like decision items, the adornment is an icon for the item. In certain
        // states, the background may change (gray for default, blue for hover, etc.). We just pass
        // the CanvasItem.RenderState value in so our adornment can use as much or little as it wants.
        public virtual void Render(BoundedItem item, Graphics g, CanvasItem.RenderState state)
        {
            SetLocation(item, Image);

            // Outline is drawn as stored, not moved with Location, so it must already be in canvas
            // coordinates.
            if (Outline != null && OutlinePen != null)
            {
                g.DrawPath(OutlinePen, Outline);
            }
            if (Image != null)
            {
                g.DrawImage(Image, Location);
            }
        }
    }
}
