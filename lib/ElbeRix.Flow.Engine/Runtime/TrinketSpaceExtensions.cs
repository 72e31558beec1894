/*
 * Reads every key of a trinket space through Read, giving values, named trinkets or a copied
 * TrinketDictionary.
 */
using System.Collections.Generic;
using System.Linq;
using ElbeRix.Flow.Engine.Runtime.Data;

namespace ElbeRix.Flow.Engine.Runtime
{
    public static partial class TrinketSpaceExtensions
    {
        public static IEnumerable<Trinket> AsTrinketEnumerable(this ITrinketSpace space) => space.Keys.Select(space.Read);

        public static IEnumerable<NamedTrinket> ToNamedTrinkets(this ITrinketSpace space) => space.Keys.Select(k => new NamedTrinket(k, space.Read(k)));

        public static TrinketDictionary ToTrinketDictionary(this ITrinketSpace space)
        {
            var result = new TrinketDictionary();
            // The indexer, unlike Add, keeps the last value when a key comes twice.
            foreach (var key in space.Keys)
                result[key] = space.Read(key);
            return result;
        }
    }
}
