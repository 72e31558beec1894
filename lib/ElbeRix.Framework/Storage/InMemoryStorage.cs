/*
 * Implements the key/value storage with thread-safe dictionaries kept only in memory. Each
 * subsector is another InMemoryStorage created on first request, so subsectors nest to any depth.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace ElbeRix.Framework.Storage
{
    /// <summary>
    /// Persistent storage kept in memory only: it lives as long as the object.
    /// </summary>
    public class InMemoryStorage : IPersistentStorage
    {
        private readonly ConcurrentDictionary<string, string> entries = new ConcurrentDictionary<string, string>();
        /// <summary>
        /// Subsectors are held apart from entries, so they never appear in Keys and cannot clash
        /// with a key of the same name.
        /// </summary>
        private readonly ConcurrentDictionary<string, InMemoryStorage> subsectors = new ConcurrentDictionary<string, InMemoryStorage>();

        public IPersistentStorage Subsector(string name)
        {
            // GetOrAdd returns the same instance for a name every time, so entries written through
            // one handle are seen by later handles.
            return subsectors.GetOrAdd(name, _ => new InMemoryStorage());
        }

        /// <summary>
        /// ToList takes a snapshot, so callers can write or remove while enumerating.
        /// </summary>
        public IEnumerable<string> Keys => entries.Keys.ToList();

        public void Write(string key, string value)
        {
            entries[key] = value;
        }

        public string ReadOrNull(string key)
        {
            return entries.TryGetValue(key, out var value) ? value : null;
        }

        public void Remove(string key)
        {
            // Removing a key that is not present does nothing.
            entries.TryRemove(key, out _);
        }
    }
}
