using System;
using System.Collections.Generic;

namespace ElbeRix.Framework.Util
{
    public static partial class EnumerableExtensions
    {
        /// <summary>
        /// Runs the action on every element in order.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
            {
                action(item);
            }
        }

        /// <summary>
        /// Runs the action on every element in order, with the element's position (from 0).
        /// </summary>
        public static void Each<T>(this IEnumerable<T> source, Action<T, int> action)
        {
            var index = 0;
            foreach (var item in source)
            {
                action(item, index++);
            }
        }
    }
}
