/*
 * Small 16-unit image badge placed at a corner of a bounded item, used for loop, write and read
 * markers. The factories pick the corner and the image. Render and RenderAsPdf first place the
 * badge with SetLocation from the item and the base-size image, then draw it. On the canvas the
 * badge is drawn at half alpha when disabled.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using ElbeRix.Flow.Designer.Canvas;
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.Properties;
using ElbeRix.Flow.Designer.Util;
using PdfSharp.Drawing;

namespace ElbeRix.Flow.Designer.CanvasItems
{
    public class WorkflowItemAdornment : BoundedItemAdornment
    {
        /// <summary>
        /// Same half-alpha colour matrix as ImageItem uses, held separately for badges.
        /// </summary>
        static readonly ImageAttributes DisabledImageAttrs;
        
        static WorkflowItemAdornment()
        {
            var colorMatrix = new ColorMatrix { Matrix33 = 0.5f };

            DisabledImageAttrs = new ImageAttributes();
            DisabledImageAttrs.SetColorMatrix(colorMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
        }

        public MultiScaleImage Image { get; private set; }

        /// <summary>
        /// The loop badge goes in the lower right corner; the write and read badges use the lower
        /// left.
        /// </summary>
        public static BoundedItemAdornment CreateLoopAdornment()
        {
            return new WorkflowItemAdornment
                       {
                           Placement = AdornmentLocation.LowerRight,
                           Image =
                               new MultiScaleImage(
                               ImageManager.GetAllImages(Resources.Loop_adornment),
                               16)
                       };
        }

        public static BoundedItemAdornment CreateWriteAdornment()
        {
            return new WorkflowItemAdornment
                       {
                           Placement = AdornmentLocation.LowerLeft,
                           Image =
                               new MultiScaleImage(
                               ImageManager.GetAllImages(Resources.Pencil_adornment),
                               16)
                       };
        }

        public static BoundedItemAdornment CreateReadAdornment()
        {
            return new WorkflowItemAdornment
            {
                Placement = AdornmentLocation.LowerLeft,
                Image = new MultiScaleImage(ImageManager.GetAllImages(Resources.Document_adornment), 16)
            };
        }

        /// <summary>
        /// This is the location offset by half the image size, so the point lies at the
        /// image's center.
        /// </summary>
        public PointF Center
        {
            get
            {
                // Uses the image's width and height, halved as floats so odd sizes keep their half
                // unit.
                return new PointF(
                    Location.X + Image.Width / 2f,
                    Location.Y + Image.Height / 2f);
            }
        }

        public override void Render(BoundedItem item, Graphics g, CanvasItem.RenderState state)
        {
            // The location is recomputed from the item on every render, so the badge follows the
            // item when it moves.
            SetLocation(item, Image.BaseSizeImage);

            // Adornment outline may be null
            if (Outline != null
                && OutlinePen != null)
            {
                g.DrawPath(OutlinePen, Outline);
            }

            if (Image == null)
                return;

            var scale = item.Canvas.ViewScale;
            var image = Image.GetImage(scale);

            PointF loc = Location;
            // Only the rectangle's top-left corner is used for drawing.
            var r = new Rectangle(new Point((int)loc.X, (int)loc.Y), Image.Size);

            // Disabled state draws the badge at half alpha through the shared attributes.
            if (state == CanvasItem.RenderState.Disabled)
            {
                g.DrawImageNoScaleTransform(image, r.Left, r.Top, DisabledImageAttrs);
            }
            else
            {
                g.DrawImageNoScaleTransform(image, r.Left, r.Top);
            }


        }

        /// <summary>
        /// Draws the base-size image at the adornment's place into the PDF.
        /// </summary>
        public void RenderAsPdf(BoundedItem item, XGraphics g)
        {
            if (Image == null)
                return;

            SetLocation(item, Image.BaseSizeImage);
            // The PDF gets the base-size image at Location, without applying view scale.
            g.DrawImage(Image.BaseSizeImage, Location.X, Location.Y);
        }
    }
}
