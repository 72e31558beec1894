using System.Collections.Generic;
using System.Linq;

namespace ElbeRix.Framework.Util
{
    public static partial class ObjectExtensions
    {
        /// <summary>
        /// True when the value equals one of the given values.
        /// </summary>
        public static bool In<T>(this T value, params T[] values)
        {
            return values.Contains(value, EqualityComparer<T>.Default);
        }
    }
}
