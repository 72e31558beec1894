using System.Collections.Generic;
using System.Linq;

namespace ElbeRix.Framework.Util
{
    public static partial class EnumerableExtensions
    {
        /// <summary>
        /// The sequence followed by one more element; the source is left as it is.
        /// </summary>
        public static IEnumerable<T> And<T>(this IEnumerable<T> source, T item)
        {
            return source.Concat(new[] { item });
        }

        /// <summary>
        /// The elements found in every one of the sequences; empty when there are none.
        /// </summary>
        public static IEnumerable<T> Intersections<T>(this IEnumerable<IEnumerable<T>> sets)
        {
            IEnumerable<T> result = null;
            foreach (var set in sets)
            {
                result = result == null ? set.Distinct().ToList() : result.Intersect(set).ToList();
            }
            return result ?? Enumerable.Empty<T>();
        }
    }
}
