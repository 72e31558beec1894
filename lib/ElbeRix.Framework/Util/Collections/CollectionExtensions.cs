using System;
using System.Collections.Generic;

namespace ElbeRix.Framework.Util.Collections
{
    public static partial class CollectionExtensions
    {
        /// <summary>
        /// Runs the action on every element in order.
        /// </summary>
        public static void Each<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
            {
                action(item);
            }
        }
    }
}
