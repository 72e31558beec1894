using System.Linq;
using ElbeRix.Flow.Communication.DC;
using ElbeRix.Flow.Engine.Model.UI;

namespace ElbeRix.Flow.Engine.Extensions
{
    public static partial class LocalizedTemplateStringExtensions
    {
        /// <summary>
        /// The texts of the template string as a multilanguage string, one translation per
        /// language; an empty one for null.
        /// </summary>
        public static SharedMultilanguageString ToMultiLanguageString(this LocalizedTemplateString value)
        {
            var result = new SharedMultilanguageString();
            if (value == null)
            {
                return result;
            }

            result.Translations = value.LanguageCodes
                .Select(code => new SharedTranslation(code, value.GetTemplateOrNull(code)?.Text ?? string.Empty))
                .ToList();
            return result;
        }
    }
}
