/*
 * Serves a fixed list of assets copied from a dictionary's values at construction; later changes
 * to the dictionary are not seen.
 */
using System.Collections.Generic;
using System.Linq;
using ElbeRix.Framework;

namespace ElbeRix.Flow.Designer.Cloud
{
    public class DictionaryComponentSource : IPackageComponentSource
    {
        private readonly IReadOnlyCollection<Asset> _components;
        public DictionaryComponentSource(IReadOnlyDictionary<System.Guid, Asset> dict)
        {
            _components = dict.Values.ToList();
        }
        
        
        public IReadOnlyCollection<Asset> GetComponents() => _components;
    }
}
