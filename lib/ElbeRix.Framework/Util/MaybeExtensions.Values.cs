using System.Collections.Generic;

namespace ElbeRix.Framework.Util
{
    public static partial class MaybeExtensions
    {
        /// <summary>
        /// The value as a one-element sequence, or an empty sequence for none.
        /// </summary>
        public static IEnumerable<T> ToEnumerable<T>(this IMaybe<T> maybe)
        {
            return maybe.AsEnumerable();
        }

        /// <summary>
        /// True when there is a value and it equals the given one; none equals nothing.
        /// </summary>
        public static bool ValueEquals<T>(this IMaybe<T> maybe, T value)
        {
            return maybe.Match(v => EqualityComparer<T>.Default.Equals(v, value), () => false);
        }
    }
}
