/*
 * Draws a read-only text label as a rounded box on the canvas, into a bitmap image or into a PDF,
 * and sizes the label from its text. Setting Text or TextAppendix remeasures the label and keeps
 * it centered horizontally on its old position. Colors depend on the render state and on the
 * swimlane reached through ParentItem, and a machine swimlane forces light text on the machine
 * background. The default font and its height are chosen once for all labels in the static
 * constructor.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;
using ElbeRix.Flow.Designer.Canvas.Extensions;
using ElbeRix.Flow.Designer.Canvas.Monitoring;
using ElbeRix.Flow.Designer.Canvas.Swimlanes;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Framework.Search;
using ElbeRix.Framework.Util;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;

namespace ElbeRix.Flow.Designer.Canvas.Items
{
    /// <summary>
    /// This item represents an uneditable text label in the canvas.
    /// </summary>
    public class TextLabelItem : BoundedItem
    {
        /// <summary>
        /// Shared by every label, so no single label may dispose or change it.
        /// </summary>
        public static readonly Pen BorderPen = new Pen(new SolidBrush(Color.FromArgb(255, 230, 230, 230)));

        private static readonly int defaultFontHeight;

        static TextLabelItem()
        {
            // When Segoe UI is not installed, GDI+ substitutes another family and Name differs, so
            // a generic sans-serif font of the same size is used instead.
            var font = new Font("Segoe UI", 8f);
            DefaultFont = font.Name == "Segoe UI"
                ? font
                : new Font(FontFamily.GenericSansSerif, 8.0f, FontStyle.Regular);
            // Cached so Render can skip reading Height when the default font is in use.
            defaultFontHeight = DefaultFont.Height;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TextLabelItem"/> class.
        /// </summary>
        public TextLabelItem()
        {
            Font = DefaultFont;
            TextColor = Color.Black;

            monitoredText = new MonitoredProperty<string>(this);
        }

        /// <summary>
        /// Gets or sets the text font.
        /// </summary>
        /// <value>The text font.</value>
        public Font Font { get; set; }

        /// <summary>
        /// Gets or sets the color of the text.
        /// </summary>
        /// <value>The color of the text.</value>
        public Color TextColor { get; set; }

        public override bool AutoAlign => false;
        /// <summary>
        /// A zero width or height means that dimension is unlimited when measuring, and the value
        /// is shared by all labels.
        /// </summary>
        public static System.Drawing.Size MaximumSize { get; set; }

        private readonly MonitoredProperty<string> monitoredText;
        public static Font DefaultFont { get; private set; }

        public CanvasItem ParentItem { get; set; }

        public Color BackColor
        {
            get
            {
                if (SwimlaneOrNull == null)
                {
                    return Color.Gainsboro;
                }

                return SwimlaneOrNull.IsMachineSwimlane()
                    ? Swimlane.MachineItemBackgroundColor
                    : SwimlaneOrNull.BackColor;
            }
        }

        /// <summary>
        /// Checks run in order and later ones win. Hidden gives gray, Selected inside a non-machine
        /// swimlane keeps TextColor, and a machine swimlane gives WhiteSmoke in every state, even
        /// when hidden.
        /// </summary>
        public Color GetTextColor(RenderState state)
        {
            var textColor = TextColor;
            if (state == RenderState.Hidden)
            {
                textColor = Color.FromArgb(100, 100, 100);
            }

            if (state == RenderState.Selected && SwimlaneOrNull != null)
            {
                textColor = SwimlaneOrNull.IsMachineSwimlane()
                    ? Color.WhiteSmoke
                    : TextColor;
            }

            if (SwimlaneOrNull != null && SwimlaneOrNull.IsMachineSwimlane())
            {
                textColor = Color.WhiteSmoke;
            }

            return textColor;
        }

        private string _textAppendix = "";

        public string TextAppendix
        {
            get => _textAppendix;
            set
            {
                _textAppendix = value;
                RecalculateBounds();
            }
        }

        /// <summary>
        /// Null when there is no ParentItem or it has no swimlane.
        /// </summary>
        public Swimlane SwimlaneOrNull => ParentItem?.ParentSwimlane;

        public string Text
        {
            get => monitoredText.Value;
            set
            {
                monitoredText.Value = value;
                RecalculateBounds();
            }
        }
        private void RecalculateBounds()
        {
            const TextFormatFlags flags = TextFormatFlags.HorizontalCenter | TextFormatFlags.WordBreak;

            var oldWidth = Size.Width;
            // Empty or whitespace text is measured as "@", so an empty label keeps one line of
            // height instead of collapsing.
            var stringToMeasure = string.IsNullOrWhiteSpace(monitoredText.Value) ? "@" : monitoredText.Value;
            if (!string.IsNullOrEmpty(_textAppendix))
            {
                // The appendix is measured on its own line below the text.
                stringToMeasure += "\r\n" + _textAppendix;
            }

            // maximum size is 100000x100000, used as a replacement for 0x0
            Size = TextRenderer.MeasureText(stringToMeasure, Font, new System.Drawing.Size(MaximumSize.Width != 0 ? MaximumSize.Width : 100000, MaximumSize.Height != 0 ? MaximumSize.Height : 100000), TextFormatFlags.TextBoxControl | flags);
            // Shifting left by half the width change keeps the center fixed: growing from 40 to 60
            // wide moves X left by 10.
            Location = new System.Drawing.PointF(Location.X - (Size.Width - oldWidth) / 2, Location.Y);
        }

        public override void Render(Graphics g, RenderState state, bool renderAsImage)
        {
            // Disabled labels are left out of image output only, and invisible ones are never
            // drawn.
            if (renderAsImage && Disabled || !Visible)
            {
                return;
            }
            if ((Bounds.Right < g.ClipBounds.Left || Bounds.Left > g.ClipBounds.Right) &&
                (Bounds.Top < g.ClipBounds.Bottom || Bounds.Bottom > g.ClipBounds.Top))
            {
                return;
            }

            var textColor = GetTextColor(state);
            var height = Font.Equals(DefaultFont) ? defaultFontHeight : Font.Height;

            // The box extends half a font height beyond the text on every side, so the text sits
            // inside a padded rounded rectangle.
            var bounds = Bounds;
            bounds.Y -= height / 2f;
            bounds.Height += height;
            bounds.X -= height / 2f;
            bounds.Width += height;
            var path = new GraphicsPath();
            path.AddRoundRectangle(bounds, 8);

            var backColor = GetBackColor(state);
            using (var b = new SolidBrush(backColor))
            {
                g.FillPath(b, path);

            }

            g.DrawPath(BorderPen, path);

            // Selection darkens the base fill with a second fill on top. Both selection and hover
            // add a 2-pixel, mostly opaque white outline.
            if (state.In(RenderState.Selected, RenderState.Hover))
            {
                if (state == RenderState.Selected)
                {
                    using (var b = new SolidBrush(backColor.DarkenBy(80)))
                    {
                        g.FillPath(b, path);

                    }
                }

                using (var b = new SolidBrush(Color.FromArgb(200, Color.White)))
                using (var p = new Pen(b, 2))
                {
                    g.DrawPath(p, path);
                }
            }

            path.Dispose();

            // Image output uses GDI+ DrawString with grid-fitted single-bit text in black and
            // draws only Text. The caller's hint is restored afterwards.
            if (renderAsImage)
            {
                var hint = g.TextRenderingHint;
                g.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
                using (var f = new Font(Font.FontFamily, Font.Size))
                {
                    g.DrawString(Text, f, Brushes.Black, Bounds,
                        new StringFormat(StringFormat.GenericTypographic) { Alignment = StringAlignment.Center });
                }
                g.TextRenderingHint = hint;
            }
            else
            {
                // The top-left corner is converted from world to device coordinates and the
                // rectangle is scaled by ViewScale, so TextRenderer lays the text out in device
                // pixels.
                var pts = new[] { new Point((int)X, (int)Y) };

                g.TransformPoints(CoordinateSpace.Device, CoordinateSpace.World, pts);

                // increase font size by 80% of the rate.
                var size = Font.Size * (float)Math.Pow(Canvas.ViewScale, .8f);

                var rect = new Rectangle(pts[0].X, pts[0].Y, (int)Math.Ceiling(Width * Canvas.ViewScale), (int)Math.Ceiling(Height * Canvas.ViewScale));

                // The font grows more slowly than the box. At ViewScale 2 the factor is 2^0.8 ≈
                // 1.74, so an 8 pt font becomes about 13.9 pt while the rectangle doubles.
                using (var font = new Font(Font.FontFamily, size))
                {
                    TextRenderer.DrawText(g, Text, font, rect, textColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.TextBoxControl | TextFormatFlags.WordBreak | TextFormatFlags.NoClipping);

                    if (!string.IsNullOrEmpty(_textAppendix))
                    {
                        // The appendix is drawn in gray at the bottom of the same rectangle, where
                        // RecalculateBounds reserved a line for it.
                        TextRenderer.DrawText(g, _textAppendix, font, rect, Color.Gray, TextFormatFlags.HorizontalCenter | TextFormatFlags.TextBoxControl | TextFormatFlags.Bottom);
                    }
                }
            }
        }

        /// <summary>
        /// A machine swimlane gives its fixed background, lightened by 20 when selected. Otherwise
        /// a selected label in a swimlane takes the swimlane color, and every other case is white.
        /// </summary>
        private Color GetBackColor(RenderState state)
        {
            if (SwimlaneOrNull != null && SwimlaneOrNull.IsMachineSwimlane())
            {
                return state != RenderState.Selected
                    ? Swimlane.MachineItemBackgroundColor
                    : Swimlane.MachineItemBackgroundColor.LightenBy(20);
            }

            if (state == RenderState.Selected && SwimlaneOrNull != null)
            {
                return SwimlaneOrNull.BackColor;
            }

            return Color.White;
        }

        public override void RenderAsPdf(XGraphics g, RenderState state, bool printFriendly)
        {
            // Hidden labels are left out of the PDF. The box is extended by half a font height and
            // filled white with a light gray rim. The text is set 3 units lower in a font 1.2
            // times the screen size and centered by XTextFormatter.
            if (state != RenderState.Hidden)
            {
                var bounds = Bounds;
                bounds.Height += Font.Height / 2;

                g.DrawRoundedRectangle(Brushes.White, bounds, new Size(8, 8));
                g.DrawRoundedRectangle(Pens.LightGray, bounds, new Size(8, 8));

                bounds.Y += 3;
                var font = new XFont(Font.FontFamily.Name, 1.2 * Font.Size);

                var formatter = new XTextFormatter(g)
                {
                    LayoutRectangle = bounds.ToXRect(),
                    Alignment = XParagraphAlignment.Center
                };

                using (var brush = new SolidBrush(Color.FromArgb(1, 1, 1)))
                {
                    formatter.DrawString(Text, font, brush, bounds, XStringFormats.TopLeft);
                }
            }
        }

        internal PointF GetEditorLocation()
        {
            return Center;
        }

        public override bool SearchForText(SearchCondition searchTerm, out SearchMatch matchingText)
        {
            // Only Text is searched, not the appendix.
            return WorkflowSearch.TryMatchString(Text, searchTerm, out matchingText);
        }
    }
}
