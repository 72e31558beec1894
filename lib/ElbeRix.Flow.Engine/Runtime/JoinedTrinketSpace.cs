using System.Collections.Generic;
using System.Linq;
using ElbeRix.Flow.Engine.Runtime.Data;

namespace ElbeRix.Flow.Engine.Runtime
{
    /// <summary>
    /// Several value spaces read as one; where two hold the same name, the first one's value is read.
    /// </summary>
    public class JoinedTrinketSpace : ITrinketSpace
    {
        private readonly IReadOnlyList<ITrinketSpace> spaces;

        public JoinedTrinketSpace(IEnumerable<ITrinketSpace> spaces)
        {
            this.spaces = spaces.Where(s => s != null).ToList();
        }

        public IEnumerable<string> Keys => spaces.SelectMany(s => s.Keys).Distinct();

        public bool Contains(string name) => spaces.Any(s => s.Contains(name));

        public Trinket Read(string name)
        {
            var space = spaces.FirstOrDefault(s => s.Contains(name));
            if (space == null)
                throw new KeyNotFoundException("No value named '" + name + "'.");
            return space.Read(name);
        }
    }
}
