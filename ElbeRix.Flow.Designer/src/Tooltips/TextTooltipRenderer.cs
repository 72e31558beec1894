/*
 * Tooltip body that shows one bold white text, wrapped at 200 pixels and padded by 4 on every
 * side.
 */
using ElbeRix.Flow.Designer.Canvas;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Tooltips
{
	internal class TextTooltipRenderer : ICanvasTooltipRenderer
	{
		private const int MARGIN = 4;
		private const int MAX_WIDTH = 200;

		readonly string text;
		readonly Font font = new("Segoe UI", 9, FontStyle.Bold);

		public TextTooltipRenderer(string text)
		{
			this.text = text;
		}

		public Size ContentSize
		{
			get
			{
				Size size = TextRenderer.MeasureText(text, font, new Size(MAX_WIDTH, 0), TextFormatFlags.WordBreak);
				// A text measured at 150 by 15 gives 158 by 23. ContentSize measures again on
				// every access, including each DrawContent call.
				return new Size(size.Width + MARGIN * 2, size.Height + MARGIN * 2);
			}
		}

		public void DrawContent(Graphics g, int x, int y)
		{
			Size s = ContentSize;
			g.DrawString(text, font, Brushes.White, new RectangleF(x + MARGIN, y + MARGIN, s.Width - MARGIN, s.Height - MARGIN), StringFormat.GenericTypographic);
		}
	}
}
