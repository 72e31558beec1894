/*
 * Draws a placeholder for a grid instruction: the prompt label at the top, then a dotted grid of
 * 20-pixel rows and 40-pixel columns in a fixed 120-pixel frame. The label falls back to the type
 * name. Its template expressions are resolved on each Render call, not at construction.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using ElbeRix.Flow.Designer.StepConfiguration.User.DataGrid;
using ElbeRix.Flow.Designer.Translations;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Designer.Layout.Renderers {
	internal class GridRenderer : IInstructionRenderer {
		private readonly string _label;
		private static readonly Pen _linePen = new Pen(Color.FromArgb(56, Color.Black)) { DashStyle = DashStyle.Dot };

		public GridRenderer(GridInstruction item, string lang, TranslationContainer translationContainer) {
			_label = item.Prompt.GetDefaultText(lang).IfNullOrEmpty(item.GetTypeName());
			TranslationContainer = translationContainer;
		}

		public IEnumerable<string> WatchProperties {
			get {
				yield return nameof(GridInstruction.Prompt);
			}
		}

		public TranslationContainer TranslationContainer { get; }

		public int CalculateHeight(int width) {
			return 120;
		}

		public void Render(Graphics g, Rectangle frame) {
			var label = _label.PrepareForRendering(TranslationContainer);
			var textBounds = new Rectangle(frame.Left + VisualLayoutPaint.InstructionMarginSize, frame.Top + VisualLayoutPaint.InstructionMarginSize,
										   frame.Width - 2 * VisualLayoutPaint.InstructionMarginSize, frame.Height);
			TextRenderer.DrawText(g, label, VisualLayoutPaint.LabelFont, textBounds, VisualLayoutPaint.LabelColor, TextFormatFlags.EndEllipsis);

			// Rows start 32 pixels below the top, under the label. For top 0 and bottom 120 lines
			// fall at 32, 52, 72, 92 and 112, and the loop exits with i = 132.
			var i = 32 + frame.Top;

			while (i < frame.Bottom) {
				g.DrawLine(_linePen, frame.Left + VisualLayoutPaint.InstructionMarginSize, i, frame.Right - VisualLayoutPaint.InstructionMarginSize, i);

				i += 20;
			}

			// Steps back to the last row drawn (112 in the example) so the vertical lines end on
			// it.
			i -= 20;

			var x = frame.Left + VisualLayoutPaint.InstructionMarginSize;

			// Columns run every 40 pixels from the left margin. The extra line after the loop
			// closes the grid at the right margin when the width is not a multiple of 40.
			while (x < frame.Right - VisualLayoutPaint.InstructionMarginSize) {
				g.DrawLine(_linePen, x, 32 + frame.Top, x, i);

				x += 40;
			}

			g.DrawLine(_linePen, frame.Right - VisualLayoutPaint.InstructionMarginSize, 32 + frame.Top,
					   frame.Right - VisualLayoutPaint.InstructionMarginSize, i);
		}
	}
}
