/*
 * Draws a placeholder for a list presentation: the prompt label at the top, then dotted horizontal
 * lines every 20 pixels in a fixed 120-pixel frame. The label falls back to the type name, and its
 * template expressions are resolved on every Render call.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using ElbeRix.Flow.Designer.StepConfiguration.User;
using ElbeRix.Flow.Designer.Translations;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Designer.Layout.Renderers {
	internal class ListPresentationRenderer : IInstructionRenderer {
		private readonly string _label;
		private static readonly Pen _linePen = new Pen(Color.FromArgb(56, Color.Black)) { DashStyle = DashStyle.Dot };

		public ListPresentationRenderer(ListPresentationInstruction item, string lang, TranslationContainer translationContainer) {
			_label = item.Prompt.GetDefaultText(lang).IfNullOrEmpty(item.GetTypeName());
			TranslationContainer = translationContainer;
		}

		public IEnumerable<string> WatchProperties {
			get {
				yield return nameof(ListPresentationInstruction.Prompt);
			}
		}

		public TranslationContainer TranslationContainer { get; }

		public int CalculateHeight(int width) {
			return 120;
		}

		public void Render(Graphics g, Rectangle frame) {
			var label = _label.PrepareForRendering(TranslationContainer);
			var textBounds = new Rectangle(frame.Left + VisualLayoutPaint.InstructionMarginSize,
										   frame.Top + VisualLayoutPaint.InstructionMarginSize,
										   frame.Width - 2 * VisualLayoutPaint.InstructionMarginSize, frame.Height);
			TextRenderer.DrawText(g, label, VisualLayoutPaint.LabelFont, textBounds, VisualLayoutPaint.LabelColor, TextFormatFlags.EndEllipsis);

			// Lines start 32 pixels below the top, under the label. For top 0 and bottom 120 they
			// fall at 32, 52, 72, 92 and 112. Each line ends two margins in from the right, one
			// margin short of the label's right edge.
			for (var i = 32 + frame.Top; i < frame.Bottom; i += 20) {
				g.DrawLine(_linePen, frame.Left + VisualLayoutPaint.InstructionMarginSize, i,
						   frame.Right - 2 * VisualLayoutPaint.InstructionMarginSize, i);
			}
		}
	}
}
