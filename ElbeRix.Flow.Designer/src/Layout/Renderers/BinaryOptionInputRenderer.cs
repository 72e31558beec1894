/*
 * Draws a two-choice input as two stacked rows, each an empty circle followed by that option's
 * label. The constructor resolves both labels once for the given language and passes them through
 * the template helper, so Render only paints cached strings. The reported height is fixed, and
 * Render divides whatever frame it receives into two equal halves, one per option.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using ElbeRix.Flow.Designer.Layout;
using ElbeRix.Flow.Designer.StepConfiguration.User;
using ElbeRix.Flow.Designer.Translations;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Designer.Layout.Renderers
{
	internal class BinaryOptionInputRenderer : IInstructionRenderer
	{
		public BinaryOptionInputRenderer(BinaryOptionInstruction instruction, string lang, TranslationContainer translationContainer)
		{
			// The "Label" fallback is applied to the already prepared text rather than to the raw
			// translation.
			_opt1Text = RendererTemplateStringHelper.PrepareForRendering(instruction.Option1Text.GetDefaultText(lang), translationContainer).IfNullOrEmpty("Label");
			_opt2Text = RendererTemplateStringHelper.PrepareForRendering(instruction.Option2Text.GetDefaultText(lang), translationContainer).IfNullOrEmpty("Label");
		}

		private readonly string _opt1Text;
		private readonly string _opt2Text;

		public IEnumerable<string> WatchProperties
		{
			get
			{
				yield return "Option1Text";
				yield return "Option2Text";
			}
		}

		public int CalculateHeight(int width)
		{
			// Fixed and independent of width; since Render halves the frame, a 64-px frame gives
			// each option 32 px.
			return 64;
		}

		public void Render(Graphics g, Rectangle frame)
		{
			g.SmoothingMode = SmoothingMode.AntiAlias;

			int currentTop = frame.Top;
			// Integer division, so an odd frame height loses its last pixel; for example, 65 gives
			// two 32-px rows.
			int itemHeight = frame.Height / 2;

			RenderOption(g, new Rectangle(frame.Left + VisualLayoutPaint.InstructionMarginSize, currentTop, frame.Width - (VisualLayoutPaint.InstructionMarginSize * 2), itemHeight), _opt1Text);

			currentTop += itemHeight;

			RenderOption(g, new Rectangle(frame.Left + VisualLayoutPaint.InstructionMarginSize, currentTop, frame.Width - (VisualLayoutPaint.InstructionMarginSize * 2), itemHeight), _opt2Text);
		}

		/// <summary>
		/// The circle is 14 px square at the option's left edge and 8 px below its top. The text
		/// starts 22 px in, and its box is 30 px narrower and 4 px shorter than the option frame;
		/// for example, a 200-px-wide option gets a 170-px text box.
		/// </summary>
		private void RenderOption(Graphics g, Rectangle optionFrame, string name)
		{
			// How far from the left should the option indication circle be centered?
			int circleLeftMargin = 14;

			// Draw a circle to the left to indicate an option
			g.DrawEllipse(VisualLayoutPaint.ItemBorderPen, optionFrame.Left, optionFrame.Top + VisualLayoutPaint.InstructionMarginSize, circleLeftMargin, circleLeftMargin);

			// Draw the option text to the right of the circle
			TextRenderer.DrawText(g, name, VisualLayoutPaint.LabelFont, new Rectangle(optionFrame.Left + circleLeftMargin + VisualLayoutPaint.InstructionMarginSize, optionFrame.Top, optionFrame.Width - circleLeftMargin - (VisualLayoutPaint.InstructionMarginSize * 2), optionFrame.Height - 4), VisualLayoutPaint.LabelColor, TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter);
		}
	}
}
