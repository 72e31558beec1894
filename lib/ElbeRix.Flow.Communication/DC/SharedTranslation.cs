/*
 * Pairs a language code with its text as one entry of a multilanguage string's list.
 */
using System;

namespace ElbeRix.Flow.Communication.DC
{

    /// <summary>
    /// One language's text of a multilanguage string.
    /// </summary>
    [Serializable]
    public class SharedTranslation
    {
        /// <summary>
        /// Leaves LanguageCode and Value null until they are set.
        /// </summary>
        public SharedTranslation()
        {
        }

        public SharedTranslation(string languageCode, string value)
        {
            this.LanguageCode = languageCode;
            this.Value = value;
        }

        public string LanguageCode { get; set; }

        public string Value { get; set; }
    }
}
