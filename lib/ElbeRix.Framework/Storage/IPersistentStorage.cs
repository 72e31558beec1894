using System.Collections.Generic;

namespace ElbeRix.Framework.Storage
{
    /// <summary>
    /// A key/value store of texts, split into named subsectors that each hold their own keys.
    /// </summary>
    public interface IPersistentStorage
    {
        /// <summary>
        /// The nested store of the given name; the same name gives the same entries each time.
        /// </summary>
        IPersistentStorage Subsector(string name);

        IEnumerable<string> Keys { get; }

        void Write(string key, string value);

        /// <summary>
        /// The stored text, or null when the key holds nothing.
        /// </summary>
        string ReadOrNull(string key);

        void Remove(string key);
    }
}
