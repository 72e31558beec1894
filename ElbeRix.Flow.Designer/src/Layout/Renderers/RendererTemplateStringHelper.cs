/*
 * Turns a template string into preview text. Literal segments are kept. An expression of the form
 * Phrase.Name is replaced by that phrase's default-language message when the phrasebook has it.
 * Any other expression shows as "{···}". Null or whitespace input, and strings without
 * expressions, are returned as they came in.
 */
using System;
using System.Linq;
using System.Text;
using ElbeRix.Flow.Designer.Translations;
using ElbeRix.Flow.Engine;
using ElbeRix.Flow.Engine.Text;
using ElbeRix.Framework.Util;
using ExpressionSegment = ElbeRix.Flow.Engine.Text.TemplateString.ExpressionSegment;
using Segment = ElbeRix.Flow.Engine.Text.TemplateString.Segment;
using StringSegment = ElbeRix.Flow.Engine.Text.TemplateString.StringSegment;
using Engine.Scripting2.I18N;

namespace ElbeRix.Flow.Designer.Layout.Renderers {
	internal static class RendererTemplateStringHelper {
		public static string PrepareForRendering(this string value, TranslationContainer translationContainer) {
			if (string.IsNullOrWhiteSpace(value)) {
				return value;
			}

			var templateString = TemplateString.Parse(value);

			if (!templateString.ContainsExpressions) {
				return value;
			}

			var sb = new StringBuilder();

			foreach (var segment in templateString.Segments) {
				switch (segment) {
					case StringSegment s:
						sb.Append(s.Value);
						break;
					case ExpressionSegment e:
					{
						var exp  = e.Expression.Code.Trim();
						Phrase phrase = null;

						// Only the part after the first dot is looked up, so
						// "Phrase.Welcome.Short" looks up "Welcome". The && skips the phrasebook
						// for expressions without the prefix, and a missing phrase falls through
						// to the placeholder.
						if (exp.StartsWith("Phrase.")
							&& translationContainer.Phrasebook.Phrases.TryGetValue(exp.Split('.')[1], out phrase)) {
							sb.Append(phrase.GetMessage(Phrasebook.DefaultLangCode));
						} else {
							sb.Append("{···}");
						}

						break;
					}
				}
			}

			return sb.ToString();
		}
	}
}
