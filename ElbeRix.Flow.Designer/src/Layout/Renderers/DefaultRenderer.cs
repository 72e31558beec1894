/*
 * Draws a generic placeholder for an instruction: a dotted border, an optional faded icon and one
 * line of text. The instruction constructor takes the prompt in the given language, resolves its
 * template expressions, falls back to the instruction's type name, and reports Prompt as its
 * watched property. The plain-text constructor watches nothing. In big mode the icon sits above
 * centred text in a 120-pixel box; otherwise the icon is left of the text in a 56-pixel row.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using ElbeRix.Flow.Designer.Extensions;
using ElbeRix.Flow.Designer.StepConfiguration.User;
using ElbeRix.Flow.Designer.Translations;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Designer.Layout.Renderers {
	internal class DefaultRenderer : IInstructionRenderer {
		private readonly string _text;
		private readonly string _watchPropertyOrNull;
		private readonly bool _big;
		private readonly Image _icon;
		private static readonly Pen BorderPen = new Pen(Color.FromArgb(36, Color.Black)) { DashStyle = DashStyle.Dot };

		/// <summary>
		/// Yields Prompt only when built from an instruction; otherwise the sequence is empty.
		/// </summary>
		public IEnumerable<string> WatchProperties {
			get {
				if (_watchPropertyOrNull == null) {
					yield break;
				}

				yield return _watchPropertyOrNull;
			}
		}

		/// <summary>
		/// The chained constructor runs first, and the watched property is set afterwards. The
		/// fallback is applied after template resolution, so an empty prompt shows the type name.
		/// </summary>
		public DefaultRenderer(IInstructionWithPrompt instruction, string languageCode, Image icon, bool big, TranslationContainer translationContainer) : this(
			RendererTemplateStringHelper
				.PrepareForRendering(instruction.Prompt.GetDefaultText(languageCode), translationContainer)
				.IfNullOrEmpty(InstructionBase.GetInstructionTypeName(instruction.GetType())), icon, big) {
			_watchPropertyOrNull = nameof(IInstructionWithPrompt.Prompt);
		}

		public DefaultRenderer(string text, Image icon = null, bool big = false) {
			_text = text;
			// A null icon skips the call and stays null, and the later draw steps then leave it
			// out.
			_icon = icon?.SetOpacity(0.3f);
			_big = big;
		}

		public int CalculateHeight(int width) {
			if (!_big) {
				return 56;
			}

			return 120;
		}

		public void Render(Graphics g, Rectangle frame) {
			// Rectangle is a struct, so shrinking the frame by the margin on each side does not
			// change the caller's frame.
			frame.Inflate(-VisualLayoutPaint.InstructionMarginSize, -VisualLayoutPaint.InstructionMarginSize);
			g.DrawRectangle(BorderPen, frame);

			if (_big) {
				var fontHeight        = VisualLayoutPaint.LabelFont.Height;
				// Centres the text row: a frame with top 0 and height 100 and a font height of 16
				// gives 0 + 50 - 8 = 42.
				var textHeight        = frame.Top + frame.Height / 2 - fontHeight / 2;
				if (_icon != null) {
					g.DrawImage(_icon, frame.Left + frame.Width / 2 - _icon.Width / 2,
								frame.Top + frame.Height / 2 - _icon.Height / 2 - fontHeight / 2);
					// With a 32-pixel icon, the icon top is 50 - 16 - 8 = 26 and the text moves
					// down to 42 + 16 + 6 = 64, leaving a 6-pixel gap under the icon.
					textHeight += _icon.Height / 2 + 6;
				}

				var textBounds = new Rectangle(frame.Left, textHeight, frame.Width, fontHeight);

				TextRenderer.DrawText(g, _text, VisualLayoutPaint.LabelFont, textBounds, VisualLayoutPaint.LabelColor,
									  TextFormatFlags.EndEllipsis | TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
			} else {
				// Text starts 8 pixels in. A 24-pixel icon pushes it to Left + 8 + 24 + 6 + 8 =
				// Left + 46.
				var left = frame.Left + 8;
				if (_icon != null) {
					g.DrawImage(_icon, frame.Left + 8, frame.Top + frame.Height / 2 - _icon.Height / 2);
					left += _icon.Width + 6 + 8;
				}

				// The text gets whatever width is left to the right of the icon.
				var textBounds = new Rectangle(left, frame.Top, frame.Width - (left - frame.Left), frame.Height);
				TextRenderer.DrawText(g, _text, VisualLayoutPaint.LabelFont, textBounds, VisualLayoutPaint.LabelColor,
									  TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter);
			}
		}
	}
}
