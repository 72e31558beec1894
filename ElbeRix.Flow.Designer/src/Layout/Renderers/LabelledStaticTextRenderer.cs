/*
 * Draws a record field as a label above a block of word-wrapped text, with the height growing with
 * the wrapped text. Each string gets its fallback, "Label" or "Text", before template resolution,
 * so an empty value shows the fallback word. In TextBoxRenderer the fallback comes after
 * resolution instead.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ElbeRix.Flow.Designer.Extensions;
using ElbeRix.Flow.Designer.Translations;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Designer.Layout.Renderers {
	internal class LabelledStaticTextRenderer : IInstructionRenderer {
		private readonly string _prompt;
		private readonly string _text;

		public LabelledStaticTextRenderer(string prompt, string text, TranslationContainer translationContainer) {
			_prompt = prompt.IfNullOrEmpty("Label").PrepareForRendering(translationContainer);
			_text = text.IfNullOrEmpty("Text").PrepareForRendering(translationContainer);
		}

		public IEnumerable<string> WatchProperties {
			get {
				// Both names yield plain strings: "Label" and "Text".
				yield return nameof(Label);
				yield return "Text";
			}
		}

		public int CalculateHeight(int width) {
			// The measuring height of 100000 is effectively unlimited, so only the inner width,
			// less a margin each side, limits wrapping.
			var textSize = TextRenderer.MeasureText(_text, VisualLayoutPaint.TextFont,
													new Size(width - 2 * VisualLayoutPaint.InstructionMarginSize, 100000),
													TextFormatFlags.WordBreak);

			// Allows 26 pixels for the label, then the text, then one margin below. For example,
			// text measured at 30 gives 56 plus the margin.
			return 26 + textSize.Height + VisualLayoutPaint.InstructionMarginSize;
		}

		public void Render(Graphics g, Rectangle frame) {
			TextRenderer.DrawText(g, _prompt, VisualLayoutPaint.LabelFont,
								  frame.MoveOrigin(VisualLayoutPaint.InstructionMarginSize, VisualLayoutPaint.InstructionMarginSize),
								  VisualLayoutPaint.LabelColor, TextFormatFlags.EndEllipsis);

			// The text starts 26 pixels below the top, matching the label space reserved in
			// CalculateHeight.
			TextRenderer.DrawText(g, _text, VisualLayoutPaint.TextFont, new Rectangle(frame.Left + VisualLayoutPaint.InstructionMarginSize,
																					  frame.Top + 26,
																					  frame.Width - 2 * VisualLayoutPaint.InstructionMarginSize,
																					  frame.Height - 26),
								  VisualLayoutPaint.LabelColor, TextFormatFlags.WordBreak);
		}
	}
}
