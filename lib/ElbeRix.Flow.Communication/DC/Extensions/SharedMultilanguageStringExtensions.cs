using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ElbeRix.Flow.Communication.DC.Extensions
{

    /// <summary>
    /// Reading a multilanguage string in one language, and writing it to and from the one-line
    /// form kept in meta data ("code=text;code=text", with \ escaping \, ; and =).
    /// </summary>
    public static partial class SharedMultilanguageStringExtensions
    {
        /// <summary>
        /// The text in the language, else the first text, else an empty string.
        /// </summary>
        public static string LanguageOrFirstOrEmptyValue(this SharedMultilanguageString value, string languageCode)
        {
            var translations = value?.Translations;
            if (translations == null || translations.Count == 0)
            {
                return string.Empty;
            }

            var match = translations.FirstOrDefault(t => t.LanguageCode == languageCode && !string.IsNullOrEmpty(t.Value));
            return (match ?? translations.First()).Value ?? string.Empty;
        }

        /// <summary>
        /// The text in the language, or the default when there is none or it is empty.
        /// </summary>
        public static string LanguageOrDefaultValue(this SharedMultilanguageString value, string languageCode, string defaultValue)
        {
            var match = value?.Translations?.FirstOrDefault(t => t.LanguageCode == languageCode);
            return string.IsNullOrEmpty(match?.Value) ? defaultValue : match.Value;
        }

        /// <summary>
    /// The text in exactly that language, or null.
    /// </summary>
    public static string GetTranslationOrNull(this SharedMultilanguageString value, string languageCode)
    {
        return value?.Translations?.FirstOrDefault(t => t.LanguageCode == languageCode)?.Value;
    }

    public static string ToSimpleString(this SharedMultilanguageString value)
        {
            if (value?.Translations == null)
            {
                return string.Empty;
            }

            return string.Join(";", value.Translations.Select(t => Escape(t.LanguageCode) + "=" + Escape(t.Value)));
        }

        /// <summary>
        /// Reads the one-line form; a text without any unescaped '=' is taken as one text of no
        /// named language.
        /// </summary>
        public static SharedMultilanguageString FromSimpleString(this string value)
        {
            var result = new SharedMultilanguageString();
            if (string.IsNullOrEmpty(value))
            {
                return result;
            }

            foreach (var part in Split(value, ';'))
            {
                var pair = Split(part, '=').ToList();
                if (pair.Count < 2)
                {
                    result.Translations.Add(new SharedTranslation(string.Empty, Unescape(part)));
                }
                else
                {
                    result.Translations.Add(new SharedTranslation(Unescape(pair[0]), Unescape(string.Join("=", pair.Skip(1)))));
                }
            }

            return result;
        }

        /// <summary>
        /// Keeps only the given languages, in their order, adding an empty text for each one missing.
        /// Does nothing when no languages are given.
        /// </summary>
        public static void FilterAndExtendWithLanguages(this SharedMultilanguageString value, IEnumerable<string> languageCodes)
        {
            if (value == null || languageCodes == null)
            {
                return;
            }

            var old = value.Translations ?? new List<SharedTranslation>();
            value.Translations = languageCodes
                .Select(code => old.FirstOrDefault(t => t.LanguageCode == code) ?? new SharedTranslation(code, string.Empty))
                .ToList();
        }

        private static string Escape(string text)
        {
            return (text ?? string.Empty).Replace("\\", "\\\\").Replace(";", "\\;").Replace("=", "\\=");
        }

        private static string Unescape(string text)
        {
            var builder = new StringBuilder();
            for (var i = 0; i < text.Length; i++)
            {
                if (text[i] == '\\' && i + 1 < text.Length)
                {
                    i++;
                }

                builder.Append(text[i]);
            }

            return builder.ToString();
        }

        /// <summary>
        /// Splits at separators that are not escaped, keeping the escapes in the parts.
        /// </summary>
        private static IEnumerable<string> Split(string text, char separator)
        {
            var start = 0;
            for (var i = 0; i < text.Length; i++)
            {
                if (text[i] == '\\')
                {
                    i++;
                }
                else if (text[i] == separator)
                {
                    yield return text.Substring(start, i - start);
                    start = i + 1;
                }
            }

            yield return text.Substring(start);
        }
    }
}
