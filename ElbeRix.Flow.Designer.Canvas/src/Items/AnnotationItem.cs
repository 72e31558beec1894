/*
 * Draws a resizable text annotation on the canvas as a pair of square brackets around wrapped
 * text, on screen with GDI+ and into PDF with PdfSharp. The text sits in a monitored property, so
 * edits count as changes of the owning item. Render and RenderAsPdf rebuild the resize points and
 * the inner text rectangle on each call. TestTextOutOfBounds, the overflow indicator and
 * ResizeToFitText then read that rectangle, so they depend on an earlier render. HitTest also
 * records whether the pointer is over the expand box drawn at the lower right when the text
 * overflows.
 */
using ElbeRix.Framework.Search;
using ElbeRix.Flow.Designer.Canvas.Monitoring;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Canvas.Items
{
    public class AnnotationItem : ResizableItem
    {
        /// <summary>
        /// Inset between the brackets and the text. Render uses the literal 8 for the same inset.
        /// </summary>
        private const int PADDING = 8;
        /// <summary>
        /// Text area from the last render, shifted PADDING right and down from the top-left corner.
        /// It is read by the overflow test and changed by ResizeToFitText.
        /// </summary>
        private Rectangle _renderedRectangle;
        /// <summary>
        /// Length of the horizontal stub at each corner that turns a vertical edge into a bracket.
        /// </summary>
        private const float BRACKET_LENGTH = 14f;
	    private const float LINE_WIDTH = 3f;
        private static Font _defaultFont;
		
        /// <summary>
        /// Built with a comparison that treats null and empty text as equal.
        /// </summary>
        private readonly MonitoredProperty<string> MonitoredText;
        public virtual string Text
        {
			get { return MonitoredText.Value; }
			set
			{
				MonitoredText.Value = value;
			}
		}
		
		public Font Font { get; set; }
		
        public Color TextColor { get; set; }
        public bool TextOutOfBounds { get; set; }
        public bool OverExpandBox { get; set; }
        /// <summary>
        /// Prefers Segoe UI. When that family is not installed, GDI+ substitutes another one, so a
        /// name mismatch selects the generic sans-serif font instead.
        /// </summary>
        static AnnotationItem()
        {
            var fontName = "Segoe UI";
            var font = new Font(fontName, 8.25f);
            if (font.Name == fontName)
            {
				_defaultFont = font;
			}
			else
			{
				_defaultFont = new Font(FontFamily.GenericSansSerif, 8f, FontStyle.Regular);
			}
        }
        /// <summary>
        /// The default 127 by 36 size gives a 119 by 28 text area after the 8-pixel inset.
        /// </summary>
        public AnnotationItem()
            : this(new PointF(0, 0), new SizeF(127, 36))
        {
        }
        public AnnotationItem(PointF location)
            : this(location, new SizeF(127, 36))
        {
        }

        public AnnotationItem(PointF location, SizeF size)
        {
            Location = location;
            Font = _defaultFont;
            TextColor = Color.Black;

            this.Size = size;
            // The minimum size reads Font, so it must come after Font is assigned.
            this.SetMinSize();

            // Corner order is top-left, bottom-left, top-right, bottom-right. Rendering and
            // ResizeToFitText (index 3) rely on this order.
            ResizePoints = new PointF[4];
            ResizePoints[0] = new PointF(X, Y);
            ResizePoints[1] = new PointF(X, Y + Height);
            ResizePoints[2] = new PointF(X + Width, Y);
            ResizePoints[3] = new PointF(X + Width, Y + Height);
			
			MonitoredText = new MonitoredProperty<string>(this)
			{
				ValuesDifferFunction = AreStringsDifferent
			};
		}
		
		private static bool AreStringsDifferent(string a, string b)
		{
			return (a ?? "") != (b ?? "");
		}

        /// <summary>
        /// Lets the item shrink to 28 pixels wide and one line of the current font tall. Call it
        /// again after Font changes.
        /// </summary>
        public void SetMinSize()
        {
            MinSize = new SizeF(28, Font.Height);
        }
        /// <summary>
        /// Draws nothing while printing. Otherwise it draws the brackets and then the text, with
        /// the font at 1.4 times the item font's size.
        /// </summary>
        public override void RenderAsPdf(XGraphics g, RenderState state, bool printFriendly)
        {
            if (state != RenderState.Printing)
            {
                UpdateResizePoints();
                var pts = ResizePoints;
                using (var pen = new Pen(Color.DarkSlateGray, LINE_WIDTH))
                {
                    // Vertical edges extend 1.5 past each corner, which is half the line width, so
                    // they cover the ends of the stubs.
                    g.DrawLine(pen, new PointF(pts[0].X, pts[0].Y - 1.5f), new PointF(pts[1].X, pts[1].Y + 1.5f));
                    g.DrawLine(pen, new PointF(pts[2].X, pts[2].Y - 1.5f), new PointF(pts[3].X, pts[3].Y + 1.5f));

                    g.DrawLine(pen, pts[0], new PointF(pts[0].X + BRACKET_LENGTH, pts[0].Y));
                    g.DrawLine(pen, pts[1], new PointF(pts[1].X + BRACKET_LENGTH, pts[1].Y));
                    g.DrawLine(pen, new PointF(pts[2].X - BRACKET_LENGTH, pts[2].Y), pts[2]);
                    g.DrawLine(pen, new PointF(pts[3].X - BRACKET_LENGTH, pts[3].Y), pts[3]);
                }

                _renderedRectangle = new Rectangle((int)pts[0].X + PADDING, (int)pts[0].Y + PADDING, (int)Width - PADDING, (int)Height - PADDING);
		        var font = new XFont(Font.FontFamily.Name, 1.4 * Font.Size, XFontStyleEx.Regular);
		        var formatter = new XTextFormatter(g) { LayoutRectangle = _renderedRectangle.ToXRect() };
		        formatter.DrawString(Text, font, XBrushes.Black, _renderedRectangle.ToXRect(), XStringFormats.TopLeft);
	        }
        }

        /// <summary>
        /// Order of drawing: the state highlight, then the brackets, then live text in edit mode or
        /// gray placeholder bars outside it. In the Editing state no text is drawn.
        /// </summary>
        public override void Render(Graphics g, RenderState state, bool renderAsImage)
        {
            if (state == RenderState.Hover || state == RenderState.Selected || state == RenderState.Resizing)
            {
                // Hover draws only a translucent outline. Selected, or Resizing with a grabbed
                // handle, also fills the box with a lighter tint.
                Color c = Color.FromArgb(0x50, Color.Black);

                if (state == RenderState.Hover)
                {
                    using (SolidBrush sb = new SolidBrush(c))
                    using (Pen p = new Pen(sb))
                    {
                        g.DrawRectangle(p, X, Y, Width, Height);
                    }
                }
                else if ((state == RenderState.Selected) || (state == RenderState.Resizing && ActivePoint != -1))
                {
                    using (SolidBrush sb = new SolidBrush(Color.FromArgb(0x28, Color.Black)))
                    {
                        g.FillRectangle(sb, X, Y, Width, Height);
                    }
                    using (SolidBrush sb = new SolidBrush(c))
                    using (Pen p = new Pen(sb))
                    {
                        g.DrawRectangle(p, X, Y, Width, Height);
                    }

                }

            }
            UpdateResizePoints();
            PointF[] pts = ResizePoints;

            var oldSmoothingMode = g.SmoothingMode;

            using (var pen = new Pen(Color.DarkSlateGray, LINE_WIDTH))
            {
                _renderedRectangle = new Rectangle((int)(pts[0].X) + 8, (int)(pts[0].Y) + 8, (int)Width - 8, (int)Height - 8);
                g.SmoothingMode = SmoothingMode.None;
                using (GraphicsPath gp = new GraphicsPath())
                {
                    // Each bracket is one three-segment path (top stub, edge, bottom stub), so the
                    // pen joins the corners. Antialiasing is off while they are drawn.
                    gp.AddLine(pts[0].X + BRACKET_LENGTH, pts[0].Y, pts[0].X, pts[0].Y);
                    gp.AddLine(pts[0].X, pts[0].Y, pts[1].X, pts[1].Y);
                    gp.AddLine(pts[1].X, pts[1].Y, pts[1].X + BRACKET_LENGTH, pts[1].Y);
                    g.DrawPath(pen, gp);
                }
                using (GraphicsPath gp = new GraphicsPath())
                {
                    gp.AddLine(pts[2].X - BRACKET_LENGTH, pts[2].Y, pts[2].X, pts[2].Y);
                    gp.AddLine(pts[2].X, pts[2].Y, pts[3].X, pts[3].Y);
                    gp.AddLine(pts[3].X, pts[3].Y, pts[3].X - BRACKET_LENGTH, pts[3].Y);

                    g.DrawPath(pen, gp);
                }
            }
            g.SmoothingMode = oldSmoothingMode;

            if (state != RenderState.Editing)
            {
                if (Canvas.InEditMode)
                {
                    if (renderAsImage)
                    {
                        TextRenderingHint oldTRH = g.TextRenderingHint;
                        g.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
                        g.DrawString(Text, Font, Brushes.Black, _renderedRectangle, new StringFormat(StringFormat.GenericTypographic)
                        {
                            Alignment = StringAlignment.Near
                        });
                        g.TextRenderingHint = oldTRH;
                    }
                    else
                    {
                        // The corners are converted to device pixels, and the box and font are
                        // multiplied by ViewScale. For example, at ViewScale 2 a 127 by 36 item
                        // gets a 238 by 56 text box.
                        g.TransformPoints(CoordinateSpace.Device, CoordinateSpace.World, pts);
                        Rectangle rect = new Rectangle((int)pts[0].X + 8, (int)pts[0].Y + 8, (int)((Width - 8f) * Canvas.ViewScale), (int)((Height - 8f) * Canvas.ViewScale));
                        using (Font font = new Font(Font.FontFamily, Font.Size * Canvas.ViewScale))
                        {
                            TextRenderer.DrawText(g, Text, font, rect, TextColor, TextFormatFlags.WordBreak);
                        }

                        TextOutOfBounds = TestTextOutOfBounds(g);
                        RenderTextOutOfBoundsIndicator(g);
                        TextOutOfBounds = TestTextOutOfBounds(g);
                        UpdateResizePoints();
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(Text))
                    {
                        // One rounded gray bar is drawn per Font.Height + 8 pixels of text height.
                        // With a 28-pixel text area and a 15-pixel font, 28 / 23 gives one bar.
                        var count = _renderedRectangle.Height / (Font.Height + 8);
                        using (var pen = new Pen(Color.Gray, Font.Height * .67f) {StartCap = LineCap.Round, EndCap = LineCap.Round})
                        {
                            for (var i = 0; i < count; i++)
                            {
                                g.DrawLine(pen,
                                    new Point(_renderedRectangle.X + 16, _renderedRectangle.Y + i * (Font.Height + 8) + 16),
                                    new Point(_renderedRectangle.X + _renderedRectangle.Width - 24,
                                        _renderedRectangle.Y + i * (Font.Height + 8) + 16));
                            }
                        }
                    }
                }
            }

        }
        /// <summary>
        /// Draws a 10 by 10 box with a plus sign, centered 13 pixels left of the bottom-right
        /// corner on the bottom edge. ExpandPointHitTest checks a 12 by 12 box around the same
        /// center.
        /// </summary>
        public void RenderTextOutOfBoundsIndicator(Graphics g)
        {
            if (TextOutOfBounds)
            {
                var smt = g.SmoothingMode;
                g.SmoothingMode = SmoothingMode.Default;
                var indicatorSize = new SizeF(10, 10);
                var x = X + Width - 13f - indicatorSize.Width / 2;
                var y = Y + Height - indicatorSize.Height / 2;
                using (var brush = new SolidBrush(Color.SandyBrown))
                {
                    g.FillRectangle(brush, x, y, indicatorSize.Width, indicatorSize.Height);
                }
                using (var pen = new Pen(Color.Black))
                {
                    g.DrawRectangle(pen, x, y, indicatorSize.Width, indicatorSize.Height);
                }
                using (var path = new GraphicsPath())
                {
                    path.AddLine(new PointF(x + indicatorSize.Width / 2, y + 2f), new PointF(x + indicatorSize.Width / 2f, y + indicatorSize.Height - 2f));
                    using (var pen = new Pen(Color.Black))
                    {
                        g.DrawPath(pen, path);
                    }
                    path.Reset();
                    path.AddLine(new PointF(x + 2f, y + indicatorSize.Height / 2), new PointF(x + indicatorSize.Width - 2f, y + indicatorSize.Height / 2));
                    using (var pen = new Pen(Color.Black))
                    {
                        g.DrawPath(pen, path);
                    }
                }

                g.SmoothingMode = smt;
            }
        }
        /// <summary>
        /// Compares areas, not sides. The text overflows when the text rectangle's area is below
        /// the area the text needs when wrapped within the item's full Width and Height.
        /// </summary>
        public bool TestTextOutOfBounds(Graphics g)
        {
            var actualSize = FindMinSize(g);
            return _renderedRectangle.Width * _renderedRectangle.Height < actualSize.Width * actualSize.Height;
        }
        public SizeF FindMinSize(Graphics g)
        {
            return TextRenderer.MeasureText(g, Text, Font, new Size((int)Width, (int)Height), TextFormatFlags.WordBreak);
        }
        /// <summary>
        /// Grows the item from handle 3 while keeping its aspect ratio, in steps of one font height
        /// down and font height times the ratio across. It relies on TextOutOfBounds from the last
        /// render: if that flag is false, nothing grows. For example, a 127 by 36 item with a
        /// 15-pixel font grows by about 52.9 by 15 per step.
        /// </summary>
        public void ResizeToFitText(Graphics g)
        {
            var aspectRatio = Width / Height;
            ActivePoint = 3;
            var newPt = new PointF(X + Width, Y + Height);

            // Minimum width is the text measured against a 3-pixel width, so wrapping narrows it
            // to about its widest word, plus padding on both sides. Minimum height is the
            // unwrapped text height plus padding.
            MinSize = new SizeF(TextRenderer.MeasureText(g, Text, Font, new Size(3, 14), TextFormatFlags.WordBreak).Width + 2 * PADDING, 2 * PADDING + TextRenderer.MeasureText(g, Text, Font).Height);
            while (TextOutOfBounds)
            {
                newPt.X += Font.Height * aspectRatio;
                newPt.Y += Font.Height;
                // Only the local rectangle changes inside the loop, while the measurement still
                // uses the unchanged Width and Height. The item is resized once, after the loop.
                _renderedRectangle.X = (int)(X + PADDING);
                _renderedRectangle.Y = (int)(Y + PADDING);
                _renderedRectangle.Width = (int)(newPt.X - X - PADDING);
                _renderedRectangle.Height = (int)(newPt.Y - Y - PADDING);
                TextOutOfBounds = TestTextOutOfBounds(g);
            }
            ResizeItem(newPt, 3);
            ClearActivePoint();
        }

        /// <summary>
        /// Every hit test updates OverExpandBox before the base class decides the result.
        /// </summary>
        public override bool HitTest(PointF point)
        {
            OverExpandBox = ExpandPointHitTest(point);
            return base.HitTest(point);
        }
        public bool ExpandPointHitTest(PointF point)
        {
            var indicatorSize = new SizeF(12, 12);
            var x = X + Width - 13f;
            var y = Y + Height;
            // Always false outside edit mode, where the indicator is never drawn.
            if (!Canvas.InEditMode)
            {
                return false;
            }
            var r = new RectangleF(x - indicatorSize.Width / 2, y - indicatorSize.Height / 2, indicatorSize.Width, indicatorSize.Height);
            return r.Contains(point);
        }

        public override bool SearchForText(SearchCondition searchTerm, out SearchMatch matchingText)
        {
            return WorkflowSearch.TryMatchString(Text, searchTerm, out matchingText);
        }
    }
}
