/*
 * Answers reads from a read-only dictionary it holds by reference, so later changes to that
 * dictionary show through.
 */
using System.Collections.Generic;
using ElbeRix.Flow.Engine.Runtime.Data;

namespace ElbeRix.Flow.Engine.Runtime
{
    /// <summary>
    /// A trinket space over a read-only dictionary, without copying it.
    /// </summary>
    public class ReadOnlyDictionaryTrinketSpace : ITrinketSpace
    {
        private readonly IReadOnlyDictionary<string, Trinket> trinkets;

        public ReadOnlyDictionaryTrinketSpace(IReadOnlyDictionary<string, Trinket> trinkets)
        {
            this.trinkets = trinkets;
        }

        public IEnumerable<string> Keys => trinkets.Keys;

        public bool Contains(string name) => trinkets.ContainsKey(name);

        public Trinket Read(string name)
        {
            // A missing name throws KeyNotFoundException with the name, as the space contract
            // requires, instead of returning null.
            if (!trinkets.TryGetValue(name, out var trinket))
                throw new KeyNotFoundException("No value named '" + name + "'.");
            return trinket;
        }
    }
}
