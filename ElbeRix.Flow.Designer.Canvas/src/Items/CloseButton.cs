using System;
using System.Drawing;

using ElbeRix.Flow.Designer.Util;

namespace ElbeRix.Flow.Designer.Canvas.Items
{

    /// <summary>
    /// This class is used to draw the close button in the upper right hand corner of 
    /// bounded items. It hit testing, and rendering the button itself.
    /// 
    /// There's two sources of scale in this class: The view scale of the canvas and
    /// the size of the graphic. 
    /// 
    /// The hit test region is based on the "visible" size of the graphic. The effect is that if you zoom into an
    /// object, the hit testing will be smaller on screen, whereas if you zoom out, the hit testing will appear
    /// to be larger.
    /// 
    /// The graphic will render on the canvas the same way it does in the hit testing, if you zoom in and out the
    /// graphic will become smaller and then larger.
    /// 
    /// If you use the mini-map the overall size of the graphic based on zoom will be taken into account.
    /// </summary>
    class CloseButton
    {
        /// <summary>
        /// Kept only for drawing; HitTest checks the rectangle directly.
        /// </summary>
        private bool hover = false; // only used for rendering, not hit testing
        private RectangleF closeButtonRect;

        /// <summary>
        /// Returns true only when hover state flips, so callers can repaint just on change.
        /// </summary>
        public bool UpdateHoverState(PointF mousePosition)
        {
            bool hoverNow = closeButtonRect.Contains(mousePosition);
            if (hoverNow && hover == false || hoverNow == false && hover == true)
            {
                this.hover = hoverNow;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses the rectangle from the last DrawCloseButton; before the first draw it is empty and
        /// nothing hits.
        /// </summary>
        public bool HitTest(PointF mousePosition)
        {
            return closeButtonRect.Contains(mousePosition);
        }

        public void DrawCloseButton(Graphics g, bool renderAsImage, float viewScale)
        {
            // Exported images get no button and the previous hit rectangle is kept.
            if (renderAsImage)
                return;

            // Dividing by view scale keeps the button a constant screen size: at zoom 2 an 18-unit
            // button becomes 9 canvas units.
            var margin = 9.0f / viewScale;
            var buttonSize = 18.0f / viewScale;

            closeButtonRect = new RectangleF(
                g.VisibleClipBounds.Right - buttonSize - margin, // right side of the screen
                g.VisibleClipBounds.Top + margin, // "top" of the window is usually hidden behind the toolbar - we force it to the top to be visible
                buttonSize,
                buttonSize);

            if (this.hover)
            {
                using (var brush = new SolidBrush(Color.FromArgb(245, 245, 245)))
                    g.FillEllipse(brush, closeButtonRect);
            }
            else
            {
                g.FillEllipse(Brushes.White, closeButtonRect);
            }

            using (var pen = new Pen(Color.FromArgb(80, 80, 80), 2.0f / viewScale))
            {
                g.DrawEllipse(pen, closeButtonRect);

                var crossRect = closeButtonRect.Clone();
                // Shrinking by a third from each side leaves the cross spanning the middle third;
                // an 18-unit button gets a 6-unit cross.
                crossRect.Inflate(-buttonSize / 3f, -buttonSize / 3f);

                g.DrawLine(pen, crossRect.Left, crossRect.Top, crossRect.Right, crossRect.Bottom);
                g.DrawLine(pen, crossRect.Left, crossRect.Bottom, crossRect.Right, crossRect.Top);
            }
        }
    }
}
