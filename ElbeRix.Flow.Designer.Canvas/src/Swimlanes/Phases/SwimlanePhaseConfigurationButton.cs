/*
 * Header strip at the top of a phase that shows the phase name. When the canvas is editable, it
 * also shows an image from the phase configuration. ConfigurePhase hands the phase to that
 * configuration. The strip is not drawn through the canvas item render methods. The phase calls
 * Render(Graphics) after RenderBackground has stored its rectangle. Render first computes the hit
 * rectangle, and it draws the text and image only if that rectangle is not empty.
 */
using System.Drawing;
using ElbeRix.Flow.Designer.Canvas.Helpers;
using ElbeRix.Flow.Designer.Canvas.Items;

namespace ElbeRix.Flow.Designer.Canvas.Swimlanes.Phases
{
    public class SwimlanePhaseConfigurationButton : CanvasItem
    {
        public SwimlanePhase Phase { get; }

        /// <summary>
        /// Empty until rendered, and set empty again when the phase ends left of the visible text
        /// area, so HitTest then returns false.
        /// </summary>
        public RectangleF ConfigurationButtonRect { get; private set; } = Rectangle.Empty;

        private static Font Font { get; } = new Font(new FontFamily("Segoe UI"), 9, FontStyle.Regular, GraphicsUnit.Point);

        public SwimlanePhaseConfigurationButton(SwimlanePhase phase)
        {
            this.Phase = phase;
        }
        
        // The button is drawn by its phase (Render(Graphics)), not as a canvas item.
        public override void Render(Graphics graphics, RenderState state, bool renderAsImage)
        {
        }

        public override void RenderAsPdf(PdfSharp.Drawing.XGraphics g, RenderState state, bool printFriendly)
        {
        }

        public override void RenderAsMiniature(Graphics g, float scale)
        {
        }

        public override bool HitTest(PointF point)
        {
            return ConfigurationButtonRect.Contains(point);
        }

        public void ConfigurePhase()
        {
            Phase?.Canvas.SwimlanePhaseConfiguration?.ConfigurePhase(Phase);
        }
        
        public void Render(Graphics graphics)
        {
            RenderBackground(graphics);
            if (ConfigurationButtonRect.IsEmpty)
            {
                return;
            }
            RenderItems(graphics);
        }

        private void RenderBackground(Graphics graphics)
        {
            // The strip's usable area begins 30 units right of the visible left edge.
            var visibleAreaStartX = graphics.ClipBounds.X + 30f;
            // When the stage ends before the name strip does, nothing is drawn and the hit
            // rectangle is cleared.
            if (visibleAreaStartX >= Phase.SwimLanePhaseRectangle.X + Phase.SwimLanePhaseRectangle.Width)
            {
                ConfigurationButtonRect = RectangleF.Empty;
                return;
            }
            
            // Clips the strip's left side to that start; e.g. phase X 50, width 300 and visible
            // start 130 give X 130, width 220, while a phase starting at 200 keeps X 200, width
            // 300.
            var rectangleCornerStartOfsetX = visibleAreaStartX >= Phase.SwimLanePhaseRectangle.X ?
                visibleAreaStartX : Phase.SwimLanePhaseRectangle.X;
            var rectangleWidth = visibleAreaStartX >= Phase.SwimLanePhaseRectangle.X ? Phase.SwimLanePhaseRectangle.Width - (visibleAreaStartX - Phase.SwimLanePhaseRectangle.X) : Phase.SwimLanePhaseRectangle.Width;
            
            // The strip is always 30 high from the phase top, whatever the phase height.
            ConfigurationButtonRect = new RectangleF(rectangleCornerStartOfsetX, Phase.SwimLanePhaseRectangle.Y, rectangleWidth, 30f);
            using (var brush = new SolidBrush(Color.FromArgb(25, 0, 0, 0)))
            {
                graphics.FillRectangle(brush, ConfigurationButtonRect);
            }
        }
        
        private void RenderItems(Graphics graphics)
        {
            // A 4-unit margin keeps the text off the edges; the name is truncated to fit, and a
            // placeholder is used when it is null or empty.
            var maxTextWidth = ConfigurationButtonRect.Width - 4f;
            var drawStringText =
                DrawStringHelper.TruncateString(string.IsNullOrEmpty(Phase.Name) ? "New phase name" : Phase.Name,
                    maxTextWidth, graphics, Font);
            
            var drawStringWidth = graphics.MeasureString(drawStringText, Font).Width;
            
            var startPointF = GetNameStartPoint(drawStringWidth);
            
            DrawStringHelper.DrawString(graphics, startPointF, Font,  drawStringText);
            RenderImage(graphics, drawStringWidth, startPointF, maxTextWidth);
        }

        private void RenderImage(Graphics graphics, float textWidth, PointF startPointF, float drawStringRectangleWidth)
        {
            if (!Phase.Canvas.IsEditable)
            {
                return;
            }
            
            var image = Phase?.Canvas.SwimlanePhaseConfiguration?.GetImage();

            if (image == null)
            {
                return;
            }

            var imageStartPointF = startPointF.Offset(textWidth, 0);

            // The image goes right after the centered text, and only if text width plus image
            // width is less than the text area; otherwise it is skipped.
            if (textWidth + image.Width < drawStringRectangleWidth)
            {
                graphics.DrawImage(image, imageStartPointF);
            }
        }

        private PointF GetNameStartPoint(float textWidth)
        {
            // Centers the text horizontally; e.g. strip X 130, width 220 and text width 60 give X
            // 210, with Y 6 below the strip top.
            return new PointF(ConfigurationButtonRect.X + ConfigurationButtonRect.Width / 2f - textWidth / 2f, ConfigurationButtonRect.Y + 6f);
        }
    }
}
