/*
 * Holds a fixed table of supported languages, pairing each two-letter code with its English name.
 * The table is built once and shared. AllLanguages exposes it as a read-only list, and GetLanguage
 * looks up one entry by code.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElbeRix.Framework.Localization
{
    /// <summary>
    /// A language the apps can be written in: its two-letter ISO 639-1 code and English name.
    /// </summary>
    public class Language
    {
        /// <summary>
        /// The entries are sorted by code. GetLanguage returns the first match, so if a code were
        /// listed twice, the later entry could never be found. Each code is a bare language code
        /// with no region part, so "pt" stands for every variant of Portuguese.
        /// </summary>
        private static readonly Language[] Languages =
        {
            new Language("ar", "Arabic"),
            new Language("bg", "Bulgarian"),
            new Language("ca", "Catalan"),
            new Language("cs", "Czech"),
            new Language("cy", "Welsh"),
            new Language("da", "Danish"),
            new Language("de", "German"),
            new Language("el", "Greek"),
            new Language("en", "English"),
            new Language("es", "Spanish"),
            new Language("et", "Estonian"),
            new Language("eu", "Basque"),
            new Language("fa", "Persian"),
            new Language("fi", "Finnish"),
            new Language("fr", "French"),
            new Language("ga", "Irish"),
            new Language("gl", "Galician"),
            new Language("he", "Hebrew"),
            new Language("hi", "Hindi"),
            new Language("hr", "Croatian"),
            new Language("hu", "Hungarian"),
            new Language("id", "Indonesian"),
            new Language("is", "Icelandic"),
            new Language("it", "Italian"),
            new Language("ja", "Japanese"),
            new Language("ko", "Korean"),
            new Language("lt", "Lithuanian"),
            new Language("lv", "Latvian"),
            new Language("mk", "Macedonian"),
            new Language("ms", "Malay"),
            new Language("mt", "Maltese"),
            new Language("nb", "Norwegian Bokmål"),
            new Language("nl", "Dutch"),
            new Language("nn", "Norwegian Nynorsk"),
            new Language("pl", "Polish"),
            new Language("pt", "Portuguese"),
            new Language("ro", "Romanian"),
            new Language("ru", "Russian"),
            new Language("sk", "Slovak"),
            new Language("sl", "Slovenian"),
            new Language("sq", "Albanian"),
            new Language("sr", "Serbian"),
            new Language("sv", "Swedish"),
            new Language("th", "Thai"),
            new Language("tr", "Turkish"),
            new Language("uk", "Ukrainian"),
            new Language("vi", "Vietnamese"),
            new Language("zh", "Chinese"),
        };

        /// <summary>
        /// Neither value is checked; the code is kept exactly as given.
        /// </summary>
        public Language(string code, string name)
        {
            Code = code;
            Name = name;
        }

        public string Code { get; }

        public string Name { get; }

        /// <summary>
        /// The list keeps the table's order, which is alphabetical by code.
        /// </summary>
        public static IReadOnlyList<Language> AllLanguages => Languages;

        /// <summary>
        /// The language with the code, compared without regard to case; null when it is not known.
        /// </summary>
        public static Language GetLanguage(string code)
        {
            // This is a linear scan with an ordinal, case-blind compare. For example, "DE" and
            // "de" both give German. "de-AT" gives null because a region part never matches. A
            // null code also gives null, since string.Equals is false for every stored code.
            return Languages.FirstOrDefault(l => string.Equals(l.Code, code, StringComparison.OrdinalIgnoreCase));
        }
    }
}
