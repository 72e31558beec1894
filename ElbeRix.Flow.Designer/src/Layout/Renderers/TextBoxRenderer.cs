/*
 * Draws an input placeholder: a label, then a shaded, bordered 22-pixel box 26 pixels below the
 * top, in a fixed 56-pixel height. The label is resolved once, at construction. The fallback
 * "Label" is applied after template resolution, so a prompt that is null or empty shows the
 * fallback word.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ElbeRix.Flow.Designer.Extensions;
using ElbeRix.Flow.Designer.Layout.Renderers;
using ElbeRix.Flow.Designer.StepConfiguration.User;
using ElbeRix.Flow.Designer.Translations;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Designer.Layout.Renderers {
	internal class TextBoxRenderer : IInstructionRenderer {
		private readonly string _label;
		private readonly Brush _boxFillBrush = new SolidBrush(Color.FromArgb(18, Color.Black));
		private readonly Pen _borderPen = new Pen(Color.FromArgb(89, Color.Black));

		public TextBoxRenderer(IInstructionWithPrompt instruction, string defaultLanguageCode, TranslationContainer translationContainer) {
			// PrepareForRendering returns null or whitespace input unchanged, which is why the
			// fallback comes last.
			_label = instruction.Prompt.GetDefaultText(defaultLanguageCode).PrepareForRendering(translationContainer).IfNullOrEmpty("Label");
		}

		public int CalculateHeight(int width) {
			return 56;
		}

		public IEnumerable<string> WatchProperties {
			get {
				yield return nameof(IInstructionWithPrompt.Prompt);
			}
		}

		public void Render(Graphics g, Rectangle frame) {
			TextRenderer.DrawText(g, _label, VisualLayoutPaint.LabelFont,
								  frame.MoveOrigin(VisualLayoutPaint.InstructionMarginSize, VisualLayoutPaint.InstructionMarginSize),
								  VisualLayoutPaint.LabelColor, TextFormatFlags.EndEllipsis);

			// The box spans 26 to 48 pixels below the top, inside the 56-pixel height from
			// CalculateHeight.
			var boxFrame = new Rectangle(frame.Left + VisualLayoutPaint.InstructionMarginSize, frame.Top + 26,
										 frame.Width - 2 * VisualLayoutPaint.InstructionMarginSize, 22);
			g.FillRectangle(_boxFillBrush, boxFrame);
			g.DrawRectangle(_borderPen, boxFrame);
		}
	}
}
