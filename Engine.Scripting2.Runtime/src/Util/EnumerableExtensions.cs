/*
 * Appends one item to the end of a sequence lazily, using Concat with a one-element sequence built
 * by Yield.
 */
using System.Collections.Generic;
using System.Linq;

namespace Engine.Scripting2.Runtime.Util;

internal static class EnumerableExtensions
{
    public static IEnumerable<T> And<T>(this IEnumerable<T> ts, T t)
    {
        return ts.Concat(t.Yield());
    }

    public static IEnumerable<T> Yield<T>(this T t)
    {
        return Enumerable.Repeat(t, 1);
    }
}
