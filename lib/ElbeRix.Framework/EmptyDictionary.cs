using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ElbeRix.Framework
{
    /// <summary>
    /// One shared read-only dictionary without entries, for calls that need a dictionary but have
    /// nothing to put in it.
    /// </summary>
    public static class EmptyDictionary<TKey, TValue>
    {
        public static readonly IReadOnlyDictionary<TKey, TValue> Instance =
            new ReadOnlyDictionary<TKey, TValue>(new Dictionary<TKey, TValue>());
    }
}
