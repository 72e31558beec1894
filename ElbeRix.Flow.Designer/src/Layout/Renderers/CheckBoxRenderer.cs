/*
 * Draws a check-box instruction as a small empty square followed by its label on one line. The
 * label is prepared once in the constructor, with a placeholder when the given text is empty, and
 * the height is fixed at 38 px.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ElbeRix.Flow.Designer.Extensions;
using ElbeRix.Flow.Designer.Layout;
using ElbeRix.Flow.Designer.Translations;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Designer.Layout.Renderers
{
	internal class CheckBoxRenderer : IInstructionRenderer
	{
		private readonly string _label;

		public CheckBoxRenderer(string label, TranslationContainer translationContainer)
		{
			_label = RendererTemplateStringHelper.PrepareForRendering(label.IfNullOrEmpty("Check Box"), translationContainer);
		}

		public IEnumerable<string> WatchProperties
		{
			get
			{
				yield return "Prompt";
			}
		}

		public int CalculateHeight(int width)
		{
			// 22 px of content plus an 8-px margin above and below.
			return 22 + VisualLayoutPaint.InstructionMarginSize * 2;
		}

		public void Render(Graphics g, Rectangle frame)
		{
			frame.Inflate(-VisualLayoutPaint.InstructionMarginSize, -VisualLayoutPaint.InstructionMarginSize);

			// A 14-px box is centred in a square area at the left whose side equals the inner
			// height, so the box stays vertically centred.
			var checkFrame = new Rectangle(0, 0, 14, 14).CenteredIn(new Rectangle(frame.Left, frame.Top, frame.Height, frame.Height));
			g.DrawRectangle(VisualLayoutPaint.ItemBorderPen, checkFrame);

			frame = frame.MoveOrigin(frame.Height, 0);
			TextRenderer.DrawText(g, _label, VisualLayoutPaint.LabelFont, frame, VisualLayoutPaint.LabelColor, TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter);
		}
	}
}
