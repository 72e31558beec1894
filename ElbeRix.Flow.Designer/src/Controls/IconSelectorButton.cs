/*
 * A flat button that paints itself: a rounded inner area on a plain background, an optional dashed
 * frame, and an icon built from ImageString. Mouse handlers set hover and pressed flags, which
 * OnPaint reads to pick the fill color.
 */
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Icons;

using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Controls
{
    public class IconSelectorButton : UnselectableButton
    {
        private readonly int margin = 3;
        public Color InnerBackColor { get; set; } = Color.FromArgb(245, 245, 245);

        private bool hover;
        private bool down;

        public bool RenderBackFrame { get; set; } = true;

        protected override void OnMouseDown(MouseEventArgs mevent)
        {
            // The flags are set only while the button is enabled, but leave and up clear them
            // unconditionally, so a disabled button does not start showing hover or pressed
            // shading.
            if (this.Enabled)
                down = true;

            base.OnMouseDown(mevent);
        }

        protected override void OnMouseMove(MouseEventArgs mevent)
        {
            if (this.Enabled)
                hover = true;

            base.OnMouseMove(mevent);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            hover = false;
            base.OnMouseLeave(e);
        }

        protected override void OnMouseUp(MouseEventArgs mevent)
        {
            down = false;

            base.OnMouseUp(mevent);
        }

        private string imageString;
        public string ImageString
        {
            get => imageString;
            set
            {
                imageString = value;

                // The icon fits the shorter side minus the margin on both edges, so 42x42 gives
                // 36. It is sized when ImageString is set, so a later resize keeps the old image.
                var size = Math.Min(Width, Height) - margin * 2;

                Image = IconBuilderFactory.GetWorkflowItemIcon(imageString ?? string.Empty, EmptyImage, size);
            }
        }

        private static readonly Image EmptyImage = new Bitmap(1, 1);

        /// <summary>
        /// Left empty because OnPaint fills the whole visible area itself.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // reduce dimensions to avoid joined button backs border issue
            var d = e.Graphics.VisibleClipBounds.Clone();
            d.Inflate(-1, -1);

            using (var brush = new SolidBrush(BackColor))
                e.Graphics.FillRectangle(brush, e.Graphics.VisibleClipBounds);
            var renderBackColor = RenderBackFrame ? InnerBackColor : BackColor;

            // Pressed wins over hover, which wins over the frame or plain color, since later
            // assignments overwrite earlier ones.
            if (hover)
                renderBackColor = Color.FromArgb(250, 250, 250);
            if (down)
                renderBackColor = Color.FromArgb(225, 225, 225);

            using (var path = new GraphicsPath())
            {
                path.AddRoundRectangle(d, 8);
                using (var brush = new SolidBrush(renderBackColor))
                    e.Graphics.FillPath(brush, path);

                if (RenderBackFrame)
                    using (var pen = new Pen(System.Drawing.Color.FromArgb(230, 230, 230)))
                    {
                        pen.DashStyle = DashStyle.Dash;
                        e.Graphics.DrawPath(pen, path);
                    }
            }

            // Drawn at the margin offset, so a 36-pixel icon on a 42-pixel button leaves 3 pixels
            // on each side.
            if (Image != null)
                e.Graphics.DrawImage(Image, new Point(margin, margin));
        }
    }
}
