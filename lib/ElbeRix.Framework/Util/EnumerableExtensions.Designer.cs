using System;
using System.Collections.Generic;
using System.Linq;

namespace ElbeRix.Framework.Util
{
    public static partial class EnumerableExtensions
    {
        /// <summary>
        /// The index of the first element that matches, or -1 when none does.
        /// </summary>
        public static int FirstIndexWhere<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            var index = 0;
            foreach (var item in source)
            {
                if (predicate(item))
                    return index;
                index++;
            }
            return -1;
        }

        /// <summary>
        /// The leaves of the trees rooted at the elements, depth first: an element whose children
        /// are null or empty is a leaf; otherwise its children are searched in its place.
        /// </summary>
        public static IEnumerable<T> SelectLeafs<T>(this IEnumerable<T> source, Func<T, IEnumerable<T>> children)
        {
            foreach (var item in source)
            {
                var itemChildren = children(item);
                if (itemChildren == null || !itemChildren.Any())
                {
                    yield return item;
                    continue;
                }
                foreach (var leaf in itemChildren.SelectLeafs(children))
                    yield return leaf;
            }
        }
    }
}
