using System.Collections.Generic;

namespace ElbeRix.Framework.Util
{
    public static partial class EnumerableExtensions
    {
        /// <summary>
        /// A sequence holding just the one item.
        /// </summary>
        public static IEnumerable<T> Yield<T>(this T item)
        {
            yield return item;
        }

        /// <summary>
        /// The sequence without the elements equal to the given one; the order is kept.
        /// </summary>
        public static IEnumerable<T> ExceptElement<T>(this IEnumerable<T> source, T element)
        {
            var comparer = EqualityComparer<T>.Default;
            foreach (var item in source)
            {
                if (!comparer.Equals(item, element))
                    yield return item;
            }
        }
    }
}
