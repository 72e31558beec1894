/*
 * Base for canvas items that show a centred, scaled image on a rounded outline. Render draws in
 * layers: optional back colour, state shading and outline, the image, adornments, a coloured
 * monitoring bar under the item, and finally a breakpoint mark. PDF export draws the vector image
 * when the image manager has one and otherwise defers to the base. The static brushes, pens and
 * image attributes are built once in the static constructor and shared by every instance. The
 * extension class reads step configuration from Tag.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using ElbeRix.Flow.Designer.Canvas;
using ElbeRix.Flow.Designer.Canvas.Extensions;
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.Canvas.Monitoring;
using ElbeRix.Flow.Designer.Services.Breakpoints;
using ElbeRix.Flow.Designer.Util;

namespace ElbeRix.Flow.Designer.CanvasItems
{
    using System.ComponentModel;
    using ElbeRix.Flow.Designer.StepConfiguration;

    using Svg;

    using PdfSharp.Drawing;

public abstract class ImageItem : ConnectableItem
    {
        /// <summary>
        /// Colour of the monitoring bar drawn under the item; None draws no bar.
        /// </summary>
        public enum ImageItemColor
        {
            None,
            Red,
            Green,
            Blue,
            Yellow
        }

        /// <summary>
        /// Backing store for ItemColor, wrapped in a MonitoredProperty bound to this item.
        /// </summary>
        private readonly MonitoredProperty<ImageItemColor> _monitoredItemColor;
        private static readonly SolidBrush SelectedBackgroundBrush;
        private static readonly Pen TargetedPen;
        private static readonly SolidBrush UntargetedBrush;
        private static readonly Pen UntargetedPen;
        static readonly ImageAttributes DisabledImageAttrs;

        static ImageItem()
        {
            SelectedBackgroundBrush = new SolidBrush(Color.FromArgb(40, Color.Black));
            TargetedPen = new Pen(new SolidBrush(Color.FromArgb(150, Color.Green)), 2);
            UntargetedBrush = new SolidBrush(Color.FromArgb(150, Color.White));
            UntargetedPen = new Pen(UntargetedBrush, 2);

            // Matrix33 scales alpha, so 0.5 halves image opacity when an item is drawn disabled.
            var colorMatrix = new ColorMatrix { Matrix33 = 0.5f };

            DisabledImageAttrs = new ImageAttributes();
            DisabledImageAttrs.SetColorMatrix(colorMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
        }

        /// <summary>
        /// Assigned a fresh Guid in the constructor, so each item starts with its own key.
        /// </summary>
        public Guid Key { get; set; }

        public bool IsKeySerialized { get; set; }

        protected ImageItem()
        {
            _monitoredItemColor = new MonitoredProperty<ImageItemColor>(this);
            // Every item uses the shared breakpoint service instance.
            BreakpointsService = BreakpointService.Instance;
            Key = Guid.NewGuid();
        }

        IBreakpointService BreakpointsService { get; }

        public virtual MultiScaleImage Image { get; set; }

        public virtual MultiScaleImage HoverImage { get; set; }

        public ImageItemColor ItemColor
        {
            get { return _monitoredItemColor.Value; }
            set { _monitoredItemColor.Value = value; }
        }

        public bool ContainsBreakpoint
        {
            // Queries the service on every read; the result is not cached.
            get { return BreakpointsService.ContainsBreakpoint(this); }
        }

        public Color? ItemBackColor { get; set; }

        public Color? NoHighlightedBackColor { get; set; }

        public bool IsHighlighted { get; set; }

        public virtual bool IsIterating
        {
            get { return false; }
        }

        public virtual bool CanIterate
        {
            get { return false; }
        }

        /// <summary>
        /// Null means reversibility is not stated; subclasses override this with true or false.
        /// </summary>
        public virtual bool? IsReversible
        {
            get { return null; }
        }


        /// <summary>
        /// None has no case and would reach the throw; Render calls this only when ItemColor is not
        /// None.
        /// </summary>
        private static Color ImageItemColorToColor(ImageItemColor c)
        {
            switch (c)
            {
                case ImageItemColor.Red:
                    return Color.DarkRed;
                case ImageItemColor.Green:
                    return Color.DarkGreen;
                case ImageItemColor.Blue:
                    return Color.DarkBlue;
                case ImageItemColor.Yellow:
                    return Color.Yellow;
                default:
                    throw new ArgumentException("Unknown ImageItemColor.");
            }
        }

        public override string ToString()
        {
            return "Text = " + TextLabelItemText + ", Identity = " + Identity;
        }

        /// <summary>
        /// Disabled items are left out of PDF output entirely.
        /// </summary>
        public override void RenderAsPdf(XGraphics g, CanvasItem.RenderState state, bool printFriendly)
        {
            if (state == CanvasItem.RenderState.Disabled)
                return;

            var pen = new XPen(XColors.Black)
            {
                DashStyle = XDashStyle.Solid
            };

            g.DrawLine(pen, 0.0, 0.0, 0.0, 0.0);

            // Only WorkflowItemAdornment entries are drawn into the PDF; other adornment types are
            // skipped.
            if (Adornments != null)
                foreach (var adornment in System.Linq.Enumerable.OfType<WorkflowItemAdornment>(Adornments))
                    adornment.RenderAsPdf(this, g);

            // The vector image is looked up by the Image's name, so Image must be set here.
            var image = ImageManager.GetVectorImage(Image.Name);

            if (image != null)
            {
                var r = new System.Drawing.Rectangle
                {
                    X = (int)Center.X - (Image.Size.Width / 2),
                    Y = (int)Center.Y - (Image.Size.Height / 2),
                    Width = Image.Size.Width,
                    Height = Image.Size.Height
                };

                // printFriendly switches the SVG to wireframe drawing.
                g.DrawSvg(image, r, printFriendly ? XGraphicsExtensions.SvgOptions.Wireframe : XGraphicsExtensions.SvgOptions.None);
            }
            else
                base.RenderAsPdf(g, state, printFriendly);
        }

        public override void Render(Graphics g, CanvasItem.RenderState state, bool renderAsImage)
        {
            // Disabled items are omitted only when rendering to an image; on the canvas they are
            // drawn faded instead.
            if (renderAsImage && Disabled) // dont draw anything that is disabled
                return;

            // Culling needs the item to be outside the clip horizontally and also to meet the
            // vertical test below.
            if (Bounds.Right < g.ClipBounds.Left || Bounds.Left > g.ClipBounds.Right)
            {
                //Actually we want to check top and bottom reversed because our y axis is flipped
                if (Bounds.Top < g.ClipBounds.Bottom || Bounds.Bottom > g.ClipBounds.Top)
                {
                    return;
                }
            }

            if (!renderAsImage)
            {
                //Handled fill of background color
                if (ItemBackColor != null)
                {
                    var backColor = ItemBackColor.Value;
                    if (state == CanvasItem.RenderState.Selected)
                    {
                        // When selected the back colour drops to alpha 80 so the selection shading
                        // below still shows.
                        backColor = Color.FromArgb(80, backColor);
                    }
                    using (var backColorBrush = new SolidBrush(backColor))
                    {
                        g.FillPath(backColorBrush, Outline);
                    }
                }
            }
            
            //Handle the most common selected state
            if (state != CanvasItem.RenderState.Default && state != CanvasItem.RenderState.Disabled && state != CanvasItem.RenderState.Hidden )
            {
                if (state == CanvasItem.RenderState.Selected)
                {
                    g.FillPath(SelectedBackgroundBrush, Outline);
                }

                bool isTargeted = state == CanvasItem.RenderState.Targeted;
                g.DrawPath(isTargeted ? TargetedPen : UntargetedPen, Outline);
            }

            // Without an image, shading and outline still appear, but adornments, the colour bar
            // and the breakpoint are skipped.
            if (Image == null)
                return;

		    // The hover image is used while the mouse is over the item.
		    var image = HoverImage != null && state == CanvasItem.RenderState.Hover ? HoverImage.GetImage(Canvas.ViewScale) : Image.GetImage(Canvas.ViewScale);
            // Center
            var r = new Rectangle
            {
                X = (int) Center.X - (Image.Size.Width/2),
                Y = (int) Center.Y - (Image.Size.Height/2),
                Width = Image.Size.Width,
                Height = Image.Size.Height
            };

            // The image is placed in a rectangle sized from Image even when the hover image is
            // shown. The faded look applies unless AlwaysActive, and in that case adornments also
            // render as Disabled.
            if(state == CanvasItem.RenderState.Disabled && !AlwaysActive)
            {
                g.DrawImageNoScaleTransform(image, r.Left, r.Top, DisabledImageAttrs);

                if (Adornments != null)
                foreach (var adornment in Adornments)
                    adornment.Render(this, g, CanvasItem.RenderState.Disabled);
            }
            else
            {
                g.DrawImageNoScaleTransform(image, r.Left, r.Top);

                if (Adornments != null)
                foreach (var adornment in Adornments)
                    adornment.Render(this, g, state);
            }
            
            if (ItemColor != ImageItemColor.None )
            {
                // Remember state
                var smoothingMode = g.SmoothingMode;
                // Smoothing is turned off for the bar and restored afterwards, so later drawing
                // keeps the caller's mode.
                g.SmoothingMode = SmoothingMode.None;

                // Monitoring Label
                Color color = ImageItemColorToColor(ItemColor);
                int opacity = 255;
                // Disabled items draw the bar at alpha 50 instead of 255.
                if (state == CanvasItem.RenderState.Disabled)
                    opacity = 50;
                
                using (var b = new SolidBrush(Color.FromArgb(opacity, color)))
                {
                    // The bar is 3 units tall, spans the full item width and sits 2 units below
                    // the bottom edge.
                    var colorRect = new RectangleF(
                        Location.X, Location.Y + Size.Height + 2, 
                        Size.Width, 3);
                    g.FillRectangle(b, colorRect);
                }

                //Restore smoothing mode
                g.SmoothingMode = smoothingMode;
            }
            
            // The breakpoint marker is drawn last, so it lies on top of everything else.
            if (ContainsBreakpoint)
                BreakpointsService.RenderBreakpoint(this, g, state);
        }

        /// <summary>
        /// Subclasses return true to keep the normal image even in the Disabled state.
        /// </summary>
        public virtual bool AlwaysActive
        {
            get { return false; }
        }

        public override void CreateOutline()
        {
            // Rounded rectangle over the item's location and size, with a corner radius of 8.
            var path = new GraphicsPath();
            path.AddRoundRectangle(Location, Size, 8f);
            Outline = path;
        }
    }

    internal static class ImageItemExtensions
    {
        /// <summary>
        /// True exactly when Tag implements IStepConfiguration.
        /// </summary>
        public static bool HasStepConfiguration(this ImageItem item)
        {
            var s = item.Tag as IStepConfiguration;
            return s != null;
        }

        public static IStepConfiguration GetStepConfigurationOrNull(this ImageItem item)
        {
            return item.Tag as IStepConfiguration;
        }
    }
}
