/*
 * A changeable map from names to trinkets that can also be passed wherever a trinket space is
 * read, as the step instances do. It can be built empty, from a dictionary, or copied from a
 * read-only dictionary.
 */
using System;
using System.Collections.Generic;
using ElbeRix.Flow.Engine.Runtime.Data;

namespace ElbeRix.Flow.Engine.Runtime
{
    /// <summary>
    /// A changeable set of named trinkets that is also a trinket space.
    /// </summary>
    [Serializable]
    public class TrinketDictionary : Dictionary<string, Trinket>, ITrinketSpace
    {
        public TrinketDictionary()
        {
        }

        public TrinketDictionary(IDictionary<string, Trinket> trinkets) : base(trinkets)
        {
        }

        protected TrinketDictionary(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }

        public static TrinketDictionary FromDictionary(IDictionary<string, Trinket> trinkets) => new TrinketDictionary(trinkets);

        public static TrinketDictionary FromReadOnlyDictionary(IReadOnlyDictionary<string, Trinket> trinkets)
        {
            var result = new TrinketDictionary();
            foreach (var pair in trinkets)
                result.Add(pair.Key, pair.Value);
            return result;
        }

        /// <summary>
        /// Reading the space's Keys gives this dictionary's own key collection.
        /// </summary>
        IEnumerable<string> ITrinketSpace.Keys => Keys;

        public bool Contains(string name) => ContainsKey(name);

        public Trinket Read(string name)
        {
            // A missing name throws rather than giving null, so callers check Contains first, as
            // the end and log point steps do.
            if (!TryGetValue(name, out var trinket))
                throw new KeyNotFoundException("No value named '" + name + "'.");
            return trinket;
        }
    }
}
