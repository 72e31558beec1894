using System;
using System.Collections.Generic;
using System.Linq;
using ElbeRix.Flow.Communication.DC;
using ElbeRix.Framework.Localization;

namespace ElbeRix.Flow.Designer.Util
{
    /// <summary>
    /// A text the designer keeps once per language of the app (each may hold template expressions).
    /// The list of languages is set from the app's languages; a language added later starts empty,
    /// a language removed is dropped with its text.
    /// </summary>
    [Serializable]
    public class DesignerLocalizedString
    {
        /// <summary>
        /// The text of one language.
        /// </summary>
        [Serializable]
        public class LanguageString
        {
            public LanguageString()
            {
            }

            public LanguageString(string languageCode, string text)
            {
                LanguageCode = languageCode;
                Text = text;
            }

            public string LanguageCode { get; set; }

            public string Text { get; set; }

            /// <summary>
            /// The text on one line, for labels: line breaks and runs of white space become single
            /// spaces, the ends are trimmed; no text gives an empty string.
            /// </summary>
            public string GetCleanText()
            {
                return string.Join(" ", (Text ?? string.Empty).Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
            }

            public override string ToString() => LanguageCode;
        }

        public DesignerLocalizedString()
        {
            Strings = new List<LanguageString>();
        }

        public DesignerLocalizedString(IEnumerable<string> languages) : this(languages, l => string.Empty)
        {
        }

        public DesignerLocalizedString(IEnumerable<Language> languages) : this(languages.Select(l => l.Code))
        {
        }

        public DesignerLocalizedString(IEnumerable<string> languages, Func<string, string> textForLanguage) : this()
        {
            foreach (var language in languages)
            {
                Strings.Add(new LanguageString(language, textForLanguage(language)));
            }
        }

        public DesignerLocalizedString(SharedMultilanguageString shared) : this()
        {
            if (shared?.Translations == null)
                return;
            foreach (var translation in shared.Translations)
            {
                Strings.Add(new LanguageString(translation.LanguageCode, translation.Value));
            }
        }

        public List<LanguageString> Strings { get; set; }

        /// <summary>
        /// The text of one language (null when the string does not hold it); setting a language it
        /// does not hold adds it.
        /// </summary>
        public string this[string languageCode]
        {
            get => GetLanguageStringOrNull(languageCode)?.Text;
            set
            {
                var languageString = GetLanguageStringOrNull(languageCode);
                if (languageString == null)
                    Strings.Add(new LanguageString(languageCode, value));
                else
                    languageString.Text = value;
            }
        }

        public LanguageString GetLanguageStringOrNull(string languageCode)
        {
            return Strings.FirstOrDefault(s => s.LanguageCode == languageCode);
        }

        /// <summary>
        /// The text of the given (default) language, or null when the string does not hold it.
        /// </summary>
        public string GetDefaultText(string languageCode)
        {
            return GetLanguageStringOrNull(languageCode)?.Text;
        }

        /// <summary>
        /// True when no language has any text other than white space.
        /// </summary>
        public bool IsAllEmptyText()
        {
            return Strings.All(s => string.IsNullOrWhiteSpace(s.Text));
        }

        /// <summary>
        /// Keeps the text of the languages still given, adds the new ones empty (in the given order)
        /// and drops the others; a default text ("*", which the editors start a new text with) is
        /// kept, in front.
        /// </summary>
        public void SetLanguages(IEnumerable<string> languages)
        {
            var codes = Strings.Where(s => s.LanguageCode == "*").Select(s => s.LanguageCode).Concat(languages).Distinct();
            Strings = codes.Select(l => GetLanguageStringOrNull(l) ?? new LanguageString(l, string.Empty)).ToList();
        }

        public DesignerLocalizedString Clone()
        {
            return new DesignerLocalizedString { Strings = Strings.Select(s => new LanguageString(s.LanguageCode, s.Text)).ToList() };
        }

        public override string ToString() => Strings.FirstOrDefault()?.Text ?? string.Empty;
    }
}
