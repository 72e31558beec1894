using System.Collections.Generic;

namespace ElbeRix.Framework.Extensions
{
    public static partial class ListExtensions
    {
        /// <summary>
        /// Exchanges the elements at the two indices; false, and nothing changes, when either
        /// index is outside the list or both are the same.
        /// </summary>
        public static bool Swap<T>(this IList<T> list, int first, int second)
        {
            if (first == second || first < 0 || second < 0 || first >= list.Count || second >= list.Count)
                return false;
            var item = list[first];
            list[first] = list[second];
            list[second] = item;
            return true;
        }
    }
}
