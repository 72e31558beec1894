using System;
using System.Collections.Generic;
using System.Linq;
using ElbeRix.Flow.Engine.Text;

namespace ElbeRix.Flow.Engine.Model.UI
{
    /// <summary>
    /// A template string per language code, as a compiled workflow hands texts to the client.
    /// </summary>
    [Serializable]
    public class LocalizedTemplateString
    {
        public static readonly LocalizedTemplateString Empty = new LocalizedTemplateString(new Dictionary<string, TemplateString>());

        private readonly Dictionary<string, TemplateString> templates;

        private LocalizedTemplateString(Dictionary<string, TemplateString> templates)
        {
            this.templates = templates;
        }

        public static LocalizedTemplateString FromDictionary(IDictionary<string, TemplateString> templates)
        {
            return new LocalizedTemplateString(new Dictionary<string, TemplateString>(templates));
        }

        public static LocalizedTemplateString FromTemplateString(string languageCode, TemplateString template)
        {
            return new LocalizedTemplateString(new Dictionary<string, TemplateString> { { languageCode, template } });
        }

        public int LanguageCount => templates.Count;

        public IEnumerable<string> LanguageCodes => templates.Keys;

        /// <summary>
        /// The template of the language, or null when the string does not hold it.
        /// </summary>
        public TemplateString GetTemplateOrNull(string languageCode)
        {
            return templates.TryGetValue(languageCode, out var template) ? template : null;
        }

        public override string ToString() => string.Join(" | ", templates.Select(t => t.Key + ": " + t.Value.Text));
    }
}
