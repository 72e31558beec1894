/*
 * Keeps the environment's languages in the repository's language list. Every read and change locks
 * that list, and reads hand back copies. Languages are matched by an exact, case-sensitive
 * comparison of their codes.
 */
using System.Collections.Generic;
using System.Linq;
using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Flow.Communication.DC.Environment;

namespace ElbeRix.Flow.Client.Admin
{
    /// <summary>
    /// The environment's languages and licence.
    /// </summary>
    public partial class EnvironmentConfigurationSession
    {
        public List<SharedLanguage> GetLanguages()
        {
            lock (this.repository.Languages)
            {
                return this.repository.Languages.ToList();
            }
        }

        /// <summary>
        /// Adds the language, or replaces the one with the same code.
        /// </summary>
        public bool? SaveLanguage(SharedLanguage language)
        {
            // A null language and a null or empty code both give false, so a stored language
            // always has a code.
            if (string.IsNullOrEmpty(language?.Code))
            {
                return false;
            }

            lock (this.repository.Languages)
            {
                var index = this.repository.Languages.FindIndex(l => l.Code == language.Code);
                if (index < 0)
                {
                    this.repository.Languages.Add(language);
                }
                else
                {
                    // Replacing in place keeps the language at its position in the list.
                    this.repository.Languages[index] = language;
                }
            }

            return true;
        }

        /// <summary>
        /// Removes the language; the last one stays. Null for an unknown code.
        /// </summary>
        public bool? RemoveLanguage(string code)
        {
            lock (this.repository.Languages)
            {
                if (this.repository.Languages.All(l => l.Code != code))
                {
                    return null;
                }

                // This runs after the code is known to exist, so a count of 1 means the last
                // language is the one asked for. It stays, and the result is false.
                if (this.repository.Languages.Count == 1)
                {
                    return false;
                }

                // RemoveAll drops every entry with the code, not just the first.
                this.repository.Languages.RemoveAll(l => l.Code == code);
                return true;
            }
        }

        public SharedLicenseInfo GetLicenceInfo()
        {
            // Returns the repository's own object, not a copy.
            return this.repository.LicenseInfo;
        }
    }
}
