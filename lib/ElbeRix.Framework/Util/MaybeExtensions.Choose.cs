/*
 * Filters and maps a sequence in one pass: each item goes through the chooser lazily, as the
 * result is enumerated, and only items whose maybe holds a value yield it.
 */
using System;
using System.Collections.Generic;

namespace ElbeRix.Framework.Util
{
    public static partial class MaybeExtensions
    {
        /// <summary>
        /// The values the chooser gives, skipping the Nones.
        /// </summary>
        public static IEnumerable<U> Choose<T, U>(this IEnumerable<T> source, Func<T, IMaybe<U>> chooser)
        {
            foreach (var item in source)
            {
                var chosen = chooser(item);
                // Match runs twice on chosen, first to test for a value, then to take it; the
                // second Match only runs after the first found one.
                if (chosen.Match(_ => true, () => false))
                    yield return chosen.Match(v => v, () => default(U));
            }
        }
    }
}
