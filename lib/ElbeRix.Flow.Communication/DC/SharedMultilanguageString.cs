/*
 * Holds one text as a list of language-code and text pairs, with nothing stopping two entries from
 * sharing a language code.
 */
using System;
using System.Collections.Generic;

namespace ElbeRix.Flow.Communication.DC
{

    /// <summary>
    /// A text held in several languages.
    /// </summary>
    [Serializable]
    public class SharedMultilanguageString
    {
        public SharedMultilanguageString()
        {
            this.Translations = new List<SharedTranslation>();
        }

        /// <summary>
        /// Chaining to this() creates the list before Add runs.
        /// </summary>
        public SharedMultilanguageString(string languageCode, string value) : this()
        {
            this.Translations.Add(new SharedTranslation(languageCode, value));
        }

        public List<SharedTranslation> Translations { get; set; }
    }
}
