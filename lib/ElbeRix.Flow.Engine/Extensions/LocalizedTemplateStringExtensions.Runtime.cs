using System.Linq;
using ElbeRix.Flow.Engine.Model.UI;
using ElbeRix.Flow.Engine.Runtime;

namespace ElbeRix.Flow.Engine.Extensions
{
    public static partial class LocalizedTemplateStringExtensions
    {
        /// <summary>
        /// The text in the language (or, when it has none in that language, in its first one),
        /// with the values filled in; expressions without a value stay as written. Empty for
        /// null or no language.
        /// </summary>
        public static string Resolve(this LocalizedTemplateString value, string languageCode, ITrinketSpace trinkets)
        {
            if (value == null || value.LanguageCount == 0)
                return string.Empty;
            var template = (languageCode == null ? null : value.GetTemplateOrNull(languageCode)) ?? value.GetTemplateOrNull(value.LanguageCodes.First());
            return template.ResolveToString(trinkets, false);
        }
    }
}
