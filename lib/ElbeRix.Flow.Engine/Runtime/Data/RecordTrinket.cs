/*
 * Keeps a record's members as an ordered list of name and value pairs and rejects duplicate names
 * when built. Members are found by a linear scan, so the given order is kept everywhere, including
 * in Keys, Members and the native form.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElbeRix.Flow.Engine.Runtime.Data
{
    /// <summary>
    /// A record: named member trinkets, in the order they were given.
    /// </summary>
    [Serializable]
    public class RecordTrinket : Trinket
    {
        private readonly List<KeyValuePair<string, Trinket>> members;

        public RecordTrinket(IEnumerable<KeyValuePair<string, Trinket>> members)
        {
            this.members = members.ToList();
            // Names are compared by the default string equality, so names that differ only in case
            // are separate members.
            var duplicate = this.members.GroupBy(m => m.Key).FirstOrDefault(g => g.Count() > 1);
            if (duplicate != null)
                throw new ArgumentException("Duplicate record member '" + duplicate.Key + "'.");
        }

        /// <summary>
        /// The cast sends the dictionary through the list constructor, so members take the
        /// dictionary's enumeration order and the duplicate check runs.
        /// </summary>
        public RecordTrinket(IDictionary<string, Trinket> members) : this((IEnumerable<KeyValuePair<string, Trinket>>)members)
        {
        }

        public static RecordTrinket Empty() => new RecordTrinket(Enumerable.Empty<KeyValuePair<string, Trinket>>());

        /// <summary>
        /// A missing member throws KeyNotFoundException.
        /// </summary>
        public Trinket this[string name]
        {
            get
            {
                foreach (var member in members)
                    if (member.Key == name)
                        return member.Value;
                throw new KeyNotFoundException("The record has no member '" + name + "'.");
            }
        }

        public IEnumerable<string> Keys => members.Select(m => m.Key);

        public IEnumerable<KeyValuePair<string, Trinket>> Members => members;

        public bool ContainsKey(string name) => members.Any(m => m.Key == name);

        public bool TryGetValue(string name, out Trinket value)
        {
            foreach (var member in members)
                if (member.Key == name)
                {
                    value = member.Value;
                    return true;
                }
            value = null;
            return false;
        }

        /// <summary>
        /// This cannot hit a duplicate key, since the constructor rejected duplicates.
        /// </summary>
        public Dictionary<string, Trinket> ToDictionary() => members.ToDictionary(m => m.Key, m => m.Value);

        /// <summary>
        /// A null member value becomes a null entry rather than throwing.
        /// </summary>
        public override object ToNativeType() => members.ToDictionary(m => m.Key, m => m.Value?.ToNativeType());
    }
}
