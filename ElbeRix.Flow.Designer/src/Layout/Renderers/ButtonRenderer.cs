/*
 * Draws a button instruction as a rounded outline with its text centred inside it. Unlike the
 * other renderers, it keeps the instruction itself and reads its text again on every Render call
 * instead of caching a prepared string.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using ElbeRix.Flow.Designer.Layout;
using ElbeRix.Flow.Designer.StepConfiguration.User;
using ElbeRix.Flow.Designer.Translations;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Designer.Layout.Renderers
{
	internal class ButtonRenderer : IInstructionRenderer
	{
		private readonly ButtonInstruction _button;
		private readonly string _languageCode;
		private readonly TranslationContainer _translationContainer;

		public ButtonRenderer(ButtonInstruction button, string languageCode, TranslationContainer translationContainer)
		{
			_button = button;
			_languageCode = languageCode;
			_translationContainer = translationContainer;
		}

		public IEnumerable<string> WatchProperties
		{
			get
			{
				yield return "Text";
			}
		}

		public int CalculateHeight(int width)
		{
			// A 32-px button body plus an 8-px margin above and below gives 48 px.
			return 32 + VisualLayoutPaint.InstructionMarginSize * 2;
		}

		/// <summary>
		/// Returns null when the instruction has no string for this language; otherwise the "Text"
		/// placeholder is applied before template preparation.
		/// </summary>
		private string GetText()
		{
			var langString = _button.Text.GetLanguageStringOrNull(_languageCode);

			if (langString == null)
				return null;

			return RendererTemplateStringHelper.PrepareForRendering(langString.Text.IfNullOrEmpty("Text"), _translationContainer);
		}

		public void Render(Graphics g, Rectangle frame)
		{
			int margin = VisualLayoutPaint.InstructionMarginSize;
			// Negative inflation shrinks the frame by 8 px on each side, so the outline and the
			// text share the inset box; for example, 200×48 becomes 184×32.
			frame.Inflate(-margin, -margin);

			// The path is disposed as soon as the outline has been drawn.
			using (var path = new GraphicsPath())
			{
				path.AddRoundRectangle(frame, 4);

				g.SmoothingMode = SmoothingMode.AntiAlias;
				g.DrawPath(VisualLayoutPaint.ItemBorderPen, path);
			}

			TextRenderer.DrawText(g, GetText(), VisualLayoutPaint.LabelFont, frame, VisualLayoutPaint.LabelColor, TextFormatFlags.EndEllipsis | TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
		}
	}
}
