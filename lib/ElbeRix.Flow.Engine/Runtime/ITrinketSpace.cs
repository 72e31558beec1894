using System.Collections.Generic;
using ElbeRix.Flow.Engine.Runtime.Data;

namespace ElbeRix.Flow.Engine.Runtime
{
    /// <summary>
    /// The values a running workflow step can see, by variable name.
    /// </summary>
    public interface ITrinketSpace
    {
        IEnumerable<string> Keys { get; }

        bool Contains(string name);

        /// <summary>
        /// A name that is not in the space throws KeyNotFoundException.
        /// </summary>
        Trinket Read(string name);
    }
}
