using System.Collections.Generic;
using System.Linq;
using ElbeRix.Flow.Engine.Text;

namespace ElbeRix.Flow.Designer.Util
{
    public static partial class DesignerLocalizedStringExtensions
    {
        /// <summary>
        /// The names of the variables that the template text of any language refers to, each once.
        /// </summary>
        public static IEnumerable<string> GetAllReferences(this DesignerLocalizedString value)
        {
            return (value?.Strings ?? Enumerable.Empty<DesignerLocalizedString.LanguageString>())
                .SelectMany(s => new TemplateString(s.Text).AllSymbols)
                .Distinct();
        }
    }
}
