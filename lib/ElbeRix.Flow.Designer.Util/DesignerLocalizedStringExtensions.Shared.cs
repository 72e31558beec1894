using System.Linq;
using ElbeRix.Flow.Communication.DC;

namespace ElbeRix.Flow.Designer.Util
{
    public static partial class DesignerLocalizedStringExtensions
    {
        /// <summary>
        /// The server's form: one translation per language, in the string's order. A null string
        /// gives null.
        /// </summary>
        public static SharedMultilanguageString ToSharedMultilanguageString(this DesignerLocalizedString localizedString)
        {
            if (localizedString == null)
                return null;
            return new SharedMultilanguageString
            {
                Translations = localizedString.Strings.Select(s => new SharedTranslation(s.LanguageCode, s.Text)).ToList()
            };
        }
    }
}
