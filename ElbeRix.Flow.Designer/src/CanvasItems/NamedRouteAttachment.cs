using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ElbeRix.Flow.Designer.Canvas;
using ElbeRix.Flow.Designer.Canvas.Extensions;
using ElbeRix.Flow.Designer.Canvas.Swimlanes;
using ElbeRix.Flow.Designer.Canvas.Items;
using PdfSharp.Drawing;

namespace ElbeRix.Flow.Designer.CanvasItems
{
    /// <summary>
    /// A smaller size label that is attached to a non-vertical arrow.
    /// </summary>
    class NamedRouteAttachment : ArrowAttachmentItem
    {
        /// <summary>
        /// Padding, in world units, on each side of the icon and text.
        /// </summary>
        const int MARGIN = 4;

        static readonly MultiScaleImage settingsImage = new MultiScaleImage("icon-lane-settings", 12);


        public NamedRouteAttachment(SequenceArrow arrow) : base(arrow)
        {
        }

        protected override SizeF Size
        {
            get
            {
                //we need to check how long the arrow is, horizontally, and make the label small enough so that it fits
                //but only if the arrow is pretty horizontal

                double maxMeasuredWidth = double.MaxValue;
                // Only a straight two-point arrow is measured; bent arrows leave the width
                // unlimited.
                if (Arrow.Points.Count == 2)
                {
                    var deltaY = Arrow.Points.Last().Y - Arrow.Points.First().Y;
                    var deltaX = Arrow.Points.Last().X - Arrow.Points.First().X;
                    // Within 45 units of vertical rise counts as horizontal enough to limit the
                    // width. Example: deltaX 200 gives 200 - 2·12 - 2·4 = 168 when the icon is 12
                    // wide.
                    if (deltaY >= -45 && deltaY <= 45) //only break the label if the arrow is pretty horizontal
                    {
                        maxMeasuredWidth = Math.Max(Math.Abs(deltaX), Math.Abs(deltaY)) - settingsImage.Width * 2 - MARGIN * 2;
                    }
                }

                var measuredSize = TextRenderer.MeasureText(Arrow.Text, TextLabelItem.DefaultFont);
                // Natural width is icon + text + two margins, clamped to the space the arrow
                // leaves.
                var width = (float)Math.Min(settingsImage.Width + measuredSize.Width + MARGIN * 2, maxMeasuredWidth);
                var height = Math.Max(measuredSize.Height, settingsImage.Height) + MARGIN * 2;
                return new SizeF(width, height);
            }
        }

        public Color BackColor
        {
            get
            {
                // No sink item or swimlane means a neutral grey.
                if (SwimlaneOrNull == null) return Color.Gainsboro;
                if (SwimlaneOrNull.IsMachineSwimlane()) return Swimlane.MachineItemBackgroundColor;
                return SwimlaneOrNull.BackColor;
            }
        }

        public Swimlane SwimlaneOrNull => Arrow?.SinkItem?.ParentSwimlane;

        public override void Render(Graphics g, RenderState state, bool renderAsImage)
        {
            var image = settingsImage.GetImage(Arrow.Canvas.ViewScale);
            // Never narrower than the icon plus margins, even if Size clamped below that.
            var bounds = new RectangleF(Bounds.X, Bounds.Y, Math.Max(settingsImage.Width + MARGIN * 2, Bounds.Width), Bounds.Height);

            var text = Arrow.Text;
            var textFont = TextLabelItem.DefaultFont;

            var textColor = GetTextColor(state);

            using (var b = new SolidBrush(GetBackgroundColor(state)))
            {
                g.FillRoundRectangle(b, bounds, 8);
            }

            if (state == RenderState.Hover)
            {
                using var p = new Pen(Color.White);
                g.DrawRoundRectangle(p, bounds.X, bounds.Y, bounds.Width, bounds.Height, 8);
            }


            // The icon sits in a square of the label's height at its left edge, centred
            // vertically.
            g.DrawImageNoScaleTransform(image, bounds.Left + (bounds.Height - settingsImage.Width) / 2f, bounds.Top + (bounds.Height - settingsImage.Height) / 2f);

            //transform the bounds from world coordinates into device coordinates
            var textBounds = new[] { new Point((int)bounds.Left, (int)bounds.Top) };
            // The text is drawn in device pixels, so the world origin is converted here.
            g.TransformPoints(System.Drawing.Drawing2D.CoordinateSpace.Device, System.Drawing.Drawing2D.CoordinateSpace.World, textBounds);


            // The font grows as scale^0.8, slower than zoom. Example: at 2× zoom it grows about
            // 1.74×.
            var font = new Font(textFont.FontFamily, textFont.Size * (float)Math.Pow(Arrow.Canvas.ViewScale, 0.8));

            //snap the rectangle so the border is towards the text and the margin is on the opposite side.
            var deviceBounds = new Rectangle((int)(textBounds[0].X + (settingsImage.Width + 4) * Arrow.Canvas.ViewScale), textBounds[0].Y, (int)Math.Ceiling(bounds.Width * Arrow.Canvas.ViewScale) - image.Width, (int)Math.Ceiling(bounds.Height * Arrow.Canvas.ViewScale));

            //if we don't have enough space at the current zoom level, hide the text
            if (deviceBounds.Width > settingsImage.Width + 8 && !renderAsImage)
            {
                // On screen, TextRenderer draws in device pixels with ellipsis when the text
                // overflows.
                TextRenderer.DrawText(g, text, font, deviceBounds, textColor, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            }
            else if (deviceBounds.Width > settingsImage.Width + 8 & renderAsImage)
            {
                // In image export the text uses world coordinates and DrawString, since
                // TextRenderer output is not taken into the exported image.
                var textBounds2 = new RectangleF(Bounds.X + MARGIN, Bounds.Y, Bounds.Width, Bounds.Height);
                g.DrawString(text, font, Brushes.Black, textBounds2, new StringFormat(StringFormat.GenericTypographic)
                {
                    Alignment = StringAlignment.Center,
                    LineAlignment = StringAlignment.Center,
                    Trimming = StringTrimming.EllipsisCharacter
                });
            }

            // The scaled font is built per call and has to be released here.
            font.Dispose();
        }

        // The canvas navigator draws only arrows and images; attachments leave no miniature.
        public override void RenderAsMiniature(Graphics g, float scale)
        {
        }

        private Color GetBackgroundColor(RenderState state)
        {
            var swimlane = SwimlaneOrNull;
            // Machine lanes always use their fixed colour, darkened when selected, whatever the
            // hover state.
            if (swimlane?.IsMachineSwimlane() == true)
            {
                if (state == RenderState.Selected)
                {
                    return Swimlane.MachineItemBackgroundColor.DarkenBy(80);
                }
                else
                {
                    return Swimlane.MachineItemBackgroundColor;
                }
            }
            else if (state == RenderState.Selected && swimlane != null)
            {
                return swimlane.BackColor;
            }
            else if (state == RenderState.Hover)
            {
                return Color.LightGray;
            }
            else
            {
                return Color.White;
            }
        }

        private Color GetTextColor(RenderState state)
        {
            // White on the dark machine-lane background, black everywhere else.
            return (SwimlaneOrNull?.IsMachineSwimlane() ?? false) ? Color.White : Color.Black;
        }

        public override void RenderAsPdf(PdfSharp.Drawing.XGraphics g, RenderState state, bool printFriendly)
        {
            // Drawing the settings image is skipped here, because we use strict swimlnes for labels and all
            //   labels have a settings image drawn. When/If this is no longer true, we will need to transfer
            //   the logic from the render function.

            var bounds = Bounds;
            // Shrinks 2 units top and bottom so the box sits inside the arrow label area.
            bounds.Inflate(0, -2);
            var textFont = TextLabelItem.DefaultFont;
            // World units keep the measurement in the same space as the bounds.
            textFont = new Font(textFont.FontFamily,textFont.Size, System.Drawing.GraphicsUnit.World);
            var textSize = g.Graphics.MeasureString(Arrow.Text, textFont);
            // At least 16 wide, then no wider than the text plus 8.
            bounds.Width = Math.Max(16, bounds.Width);
            bounds.Width = Math.Min(textSize.Width + 8, bounds.Width);
            
            g.DrawRoundedRectangle(Brushes.White, bounds, new SizeF(8, 8));
            g.DrawRoundedRectangle(Pens.LightGray, bounds, new SizeF(8, 8));

            // Text is left out when the box cannot hold its full width.
            if (bounds.Width > textSize.Width) //hide the text
            {
                g.DrawString(Arrow.Text,textFont, Brushes.Black, bounds, PdfSharp.Drawing.XStringFormats.Center);
            }

            textFont.Dispose();
        }

        /// <summary>
        /// Only the arrow's label text is searched.
        /// </summary>
        public override bool SearchForText(Framework.Search.SearchCondition searchTerm, out Framework.Search.SearchMatch matchingText)
        {
            return Framework.Search.WorkflowSearch.TryMatchString(Arrow.Text, searchTerm, out matchingText);
        }
    }
}
