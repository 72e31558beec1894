/*
 * Draws header or static text word-wrapped, with headers in a larger font. The height fits the
 * wrapped text plus a margin above and below. The text is resolved once, at construction.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using ElbeRix.Flow.Designer.StepConfiguration.User;
using ElbeRix.Flow.Designer.Translations;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Designer.Layout.Renderers {
	internal class TextItemRenderer : IInstructionRenderer {
		private readonly string _text;
		private readonly Font _font;

		public IEnumerable<string> WatchProperties {
			get {
				yield return "Text";
			}
		}

		public TextItemRenderer(string text, bool isHeader, TranslationContainer translationContainer) {
			_text = text.PrepareForRendering(translationContainer);
			// Each instance creates its own font: 12 points for headers and 8.25 otherwise.
			_font = isHeader ? new Font("Segoe UI", 12) : new Font("Segoe UI", 8.25f);
		}

		public int CalculateHeight(int width) {
			// Measured at the inner width with a 2000-pixel height limit. Text measuring 40 high
			// gives 40 plus two margins.
			var textSize = TextRenderer.MeasureText(_text, _font, new Size(width - 2 * VisualLayoutPaint.InstructionMarginSize, 2000),
													TextFormatFlags.WordBreak);
			var height = textSize.Height;

			return 2 * VisualLayoutPaint.InstructionMarginSize + height;
		}

		public void Render(Graphics g, Rectangle frame) {
			// Shrinking by the margin on each side matches the two margins added in
			// CalculateHeight.
			frame.Inflate(-VisualLayoutPaint.InstructionMarginSize, -VisualLayoutPaint.InstructionMarginSize);
			TextRenderer.DrawText(g, _text, _font, frame, VisualLayoutPaint.LabelColor, TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
		}
	}
}
