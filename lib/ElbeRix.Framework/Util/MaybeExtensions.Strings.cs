using System;

namespace ElbeRix.Framework.Util
{
    public static partial class MaybeExtensions
    {
        /// <summary>
        /// The text selected from the value, or an empty text when there is no value.
        /// </summary>
        public static string SelectOrEmpty<T>(this IMaybe<T> maybe, Func<T, string> selector)
        {
            return maybe.Select(selector).Otherwise(string.Empty);
        }
    }
}
