/*
 * Holds the shared pens, brushes, fonts and colours for the layout designer, along with routines
 * that draw cell backgrounds, the layout box, grouping brackets and insertion markers. Every
 * drawing object is static and created once, so callers share it and must not dispose it.
 * Renderers take the margin, fonts, label colour and border pen from here, which gives all
 * instructions a common look.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Layout
{
	/// <summary>
	/// Static helper class that draws the visual representation of a <see cref="VisualLayout"/>
	/// </summary>
	internal static class VisualLayoutPaint
	{
		#region UI Members

		private static Pen _insertionRectPen = new Pen(Color.Gray, 2.0f)
		{
			DashStyle = DashStyle.Dot
		};

		private static Font _labelFont = new Font("Segoe UI", 8.25f, FontStyle.Bold);
		private static Font _textFont = new Font("Segoe UI", 8.25f);
		private static Color _labelColor = Color.FromArgb(128, Color.Black);

		private static Pen _insertionBarPen = new Pen(ColorTranslator.FromHtml("#00aae5"), 2.0f);
		private static Brush _insertionBarBrush = new SolidBrush(ColorTranslator.FromHtml("#00aae5"));
		private static Pen _groupingIndicatorPen = new Pen(Color.FromArgb(80, Color.Black), 1.0f);
		private static Image _groupingImage = LayoutEditorResources.linked;

		private static Color _floorColor = ColorTranslator.FromHtml("#ededed");
		private static Brush _selectedCellBackgroundBrush = new SolidBrush(ColorTranslator.FromHtml("#7fd4f2"));
		private static Brush _errorBrush = new SolidBrush(ColorTranslator.FromHtml("#ffe7e7"));
		private static Pen _itemBorderPen = new Pen(Color.FromArgb(128, Color.Black), 1.0f);

		public static Color FloorColor
		{
			get { return _floorColor; }
		}

		public static Brush SelectedCellBackgroudBrush
		{
			get { return _selectedCellBackgroundBrush; }
		}

		/// <summary>
		/// With an error, a 3-px red stripe is drawn at the left edge and a pale red fill starts 4
		/// px in; for example, a cell at X 0 and 100 px wide gets the stripe at 0–2 and a 96-px
		/// fill from 4. The selection is painted afterwards over that same shifted area, so the
		/// stripe stays visible. A selected cell without an error fills the whole cell.
		/// </summary>
		public static void DrawCellBackground(Graphics g, Rectangle cellFrame, bool selected, bool hasError)
		{
			Rectangle selectionErrorRect = cellFrame;
			selectionErrorRect.Location = new Point(selectionErrorRect.Location.X + 4, selectionErrorRect.Location.Y);
			selectionErrorRect.Width -= 4;

			if (hasError)
			{
				g.FillRectangle(Brushes.Red, cellFrame.Left, cellFrame.Top, 3, cellFrame.Height);
				g.FillRectangle(_errorBrush, selectionErrorRect);
			}

			// Also fill the background of a selected instruction
			if (selected)
			{
				Rectangle selectionRect = cellFrame;

				// If this cell has an error, display the selection with a particular offset

				if (hasError)
					selectionRect = selectionErrorRect;

				g.FillRectangle(_selectedCellBackgroundBrush, selectionRect);
			}
		}

		public static void DrawLayoutBoxBackground(Graphics g, Rectangle frame)
		{
			g.FillRectangle(Brushes.White, frame);

			// Growing the rectangle by one pixel up and left, with the one-pixel pen, places the
			// border just outside the filled area on all four sides.
			Rectangle borderRect = new Rectangle(frame.Left - 1, frame.Top - 1, frame.Width + 1, frame.Height + 1);
			g.DrawRectangle(Pens.DarkGray, borderRect);
		}

		/// <summary>
		/// Draws a bracket 20 px to the left of the layout. It is inset 4 px from the group's top
		/// and shortened by 8 px, so it clears both ends by 4 px; for example, a group 80 px tall
		/// gets a bracket from 4 to 76. The bracket has 10-px ticks at both ends, an 8-px stub at
		/// mid-height and the image centred to the stub's left.
		/// </summary>
		public static void DrawGroupingIndicator(Graphics g, Rectangle layoutFrame, int localTop, int height)
		{
			int top = layoutFrame.Top + localTop + 4;

			int margin = 20;
			int outlineWidth = 10;
			int select1Width = 8;

			height -= 8;

			g.DrawLine(_groupingIndicatorPen, layoutFrame.Left - margin, top, layoutFrame.Left - margin, top + height);
			g.DrawLine(_groupingIndicatorPen, layoutFrame.Left - margin + 1, top, layoutFrame.Left - margin + outlineWidth, top);
			g.DrawLine(_groupingIndicatorPen, layoutFrame.Left - margin + 1, top + height, layoutFrame.Left - margin + outlineWidth, top + height);
			g.DrawLine(_groupingIndicatorPen, layoutFrame.Left - margin - select1Width, top + height / 2, layoutFrame.Left - margin - 1, top + height / 2);

			g.DrawImageUnscaled(_groupingImage, layoutFrame.Left - margin - select1Width - 4 - _groupingImage.Width, top + ((height / 2) - _groupingImage.Height / 2));
		}

		public static void DrawInsertionRectangle(Graphics g, Rectangle rect)
		{
			// Shrinks the rectangle by 4 px on every side before drawing the dotted outline.
			rect.Inflate(-4, -4);
			g.DrawRectangle(_insertionRectPen, rect);
		}

		public static void DrawHorizonalInsertionBar(Graphics g, Point origin, int width)
		{
			// Anti-aliasing is left switched on for the caller's later drawing.
			g.SmoothingMode = SmoothingMode.AntiAlias;
			// An 8-px dot is centred on the origin, marking where the bar starts.
			g.FillEllipse(_insertionBarBrush, MakeInsertionBarCircle(origin));
			g.DrawLine(_insertionBarPen, origin, new Point(origin.X + width, origin.Y));
		}

		public static void DrawVerticalInsertionBar(Graphics g, Point origin, int height)
		{
			g.SmoothingMode = SmoothingMode.AntiAlias;
			g.FillEllipse(_insertionBarBrush, MakeInsertionBarCircle(origin));
			g.DrawLine(_insertionBarPen, origin, new Point(origin.X, origin.Y + height));
		}

		private static Rectangle MakeInsertionBarCircle(Point origin)
		{
			return new Rectangle(origin.X - 4, origin.Y - 4, 8, 8);
		}

		public static int InstructionMarginSize
		{
			// This 8-px inset is used by every renderer as the gap between the cell edge and its
			// drawn content.
			get { return 8; }
		}

		public static Font LabelFont
		{
			get { return _labelFont; }
		}

		public static Color LabelColor
		{
			get { return _labelColor; }
		}

		public static Font TextFont
		{
			get { return _textFont; }
		}

		public static Pen ItemBorderPen
		{
			get { return _itemBorderPen; }
		}

		#endregion
	}
}
