/*
 * Draws the colored name column at the left of a swimlane, with its name rotated to read from
 * bottom to top. There is one version for the screen and one for PDF export. The screen version
 * converts the lane's top and height through the given transform and paints a 30-wide box at X 0.
 * It registers that box as the button's hit area and draws the text in a rotated frame. It then
 * restores the old transform and, if asked, draws the button icon.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using Elberix.Flow.Studio.Common.Extensions;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;

namespace ElbeRix.Flow.Designer.Canvas.Swimlanes
{
    public static class SwimlaneNameContainer
    {
        public static void DrawAsPdf(XGraphics g, string name, float y, float height, Color color, bool printFriendly)
        {
            // A 20-wide column at the visible left edge, spanning the lane height.
            var drawingRectangle = new RectangleF(g.Graphics.VisibleClipBounds.X, y, 20, height);

            // Print-friendly output leaves out the colored fill and keeps only the text.
            if (!printFriendly)
            {
                using (var brush = new SolidBrush(color))
                {
                    g.DrawRectangle(brush, drawingRectangle);
                }
            }

            var font = new Font(new FontFamily("Segoe UI"), 9, FontStyle.Regular, GraphicsUnit.World);
            var formatter = new XTextFormatter(g) { LayoutRectangle = drawingRectangle.ToXRect(), Alignment = XParagraphAlignment.Center };

            g.Save();
            g.RotateAtTransform(-90, drawingRectangle.CenterPoint().ToXPoint());

            // After the -90 degree turn about the center, width and height swap so the text box
            // lies along the column, and the X shift recenters it; e.g. 20 by 100 becomes 100 by
            // 20 and X moves by -40.
            var swap = drawingRectangle.Width;
            drawingRectangle.Width = drawingRectangle.Height;
            drawingRectangle.Height = swap;

            drawingRectangle.X += drawingRectangle.Height / 2f - drawingRectangle.Width / 2f;

            // Y first moves by 40 to recenter the swapped box, then by half the box height less
            // half the font height to center one line of text.
            drawingRectangle.Y += drawingRectangle.Width / 2f - drawingRectangle.Height / 2f + drawingRectangle.Height / 2f - font.Height / 2;

            formatter.DrawString(name, font, Brushes.Black, drawingRectangle);
            g.Restore();

            font.Dispose();
        }

        public static void Draw(float swimLaneTop, float swimLaneheight, Graphics graphics, string swimLaneName, SwimlaneButton button, Color nameContainerColor, float viewScale, Matrix transform, bool renderIcon, bool isMachineSwimlane)
        {
            var height = swimLaneheight - 1 / viewScale;
            var margin = 40;
            var font = new Font(new FontFamily("Segoe UI"), 9, FontStyle.Regular, GraphicsUnit.Point);

            var points = new[]
            {
                new PointF(0, swimLaneTop),
                new PointF(0, swimLaneTop + height)
            };

            // Only the converted Y values are used; the container itself is drawn at X 0.
            transform.TransformPoints(points);

            var top = points[0].Y;
            var heigthTransformed = points[1].Y - top;

            var containerRect = DrawNameContainer(top, heigthTransformed, graphics, nameContainerColor, 30);

            button.SetHitArea(containerRect, transform);

            var rectangleBox = new RectangleF(containerRect.X, containerRect.Y, containerRect.Width,
                containerRect.Height  - margin);
            var format = new StringFormat()
            {
                Trimming = StringTrimming.EllipsisCharacter,
                Alignment = StringAlignment.Center
            };

            var brush = isMachineSwimlane ? Brushes.White : Brushes.Black;
            
            graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
            var measureString = graphics.MeasureString(swimLaneName, font);
            // Because the text is rotated, its measured height becomes its extent across the
            // column; this centers it there.
            var drawStringPost = (rectangleBox.Width - measureString.Height) / 2;
            // When the name fits, the box top moves down by up to the 40 margin; e.g. box height
            // 200 and text width 170 shift it by 30 and leave a height of 170.
            if (rectangleBox.Height  > measureString.Width)
            {
                var offset = Math.Min(margin, rectangleBox.Height - measureString.Width);
                rectangleBox.Offset(0, offset);
                rectangleBox.Height -= offset;
            }

            var transform1 = graphics.Transform;
            graphics.TranslateTransform(rectangleBox.CenterPoint().X, rectangleBox.CenterPoint().Y);
            graphics.RotateTransform(-90);

            // Nothing is drawn when no height is left, e.g. for a container at most 40 high.
            if (rectangleBox.Height > 0)
            {
                var rect = new RectangleF(-rectangleBox.Height / 2, -rectangleBox.Width / 2 + drawStringPost,
                    rectangleBox.Height, measureString.Height);
                graphics.DrawString(swimLaneName,
                    font, brush, rect, format);
            }

            graphics.Transform = transform1;
            if (renderIcon)
            {
                button.Render(graphics, containerRect);
            }
            
            font.Dispose();
        }

        private static RectangleF DrawNameContainer(float top, float height, Graphics graphics, Color nameContainerColor,
            float width)
        {
            var containerRect = new RectangleF(0, top, width, height);
            using (var brush = new SolidBrush(nameContainerColor))
            {
                graphics.FillRectangle(brush, containerRect);
            }
            return containerRect;
        }

    }
}
