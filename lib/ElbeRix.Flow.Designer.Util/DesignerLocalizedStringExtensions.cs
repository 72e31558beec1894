using System.Linq;
using ElbeRix.Flow.Engine.Model.UI;
using ElbeRix.Flow.Engine.Text;

namespace ElbeRix.Flow.Designer.Util
{
    public static partial class DesignerLocalizedStringExtensions
    {
        /// <summary>
        /// The compiled form: each language's text read as a template string. A null string gives
        /// the empty localized string.
        /// </summary>
        public static LocalizedTemplateString ToLocalizedTemplateString(this DesignerLocalizedString localizedString)
        {
            if (localizedString == null)
                return LocalizedTemplateString.Empty;
            return LocalizedTemplateString.FromDictionary(localizedString.Strings
                .GroupBy(s => s.LanguageCode)
                .ToDictionary(g => g.Key, g => new TemplateString(g.First().Text)));
        }
    }
}
