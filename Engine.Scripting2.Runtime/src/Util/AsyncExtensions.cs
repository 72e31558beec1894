/*
 * Adds asynchronous sequence operators to IAsyncEnumerable: filtering through Maybe, key-based
 * distinct, running folds, ordering by async keys or an async pairwise comparer, and replacing one
 * element by position. Each sequence-returning operator wraps a local async iterator, so the
 * source is not read until the result is enumerated, and each enumeration reads the source again.
 * Two helpers collapse a Maybe into a ValueTask with a fallback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Engine.Scripting2.Syntax;

namespace Engine.Scripting2.Runtime.Util;

/// <summary>
/// Provides extension methods for asynchronous enumerable sequences.
/// </summary>
/// <remarks>The AsyncExtensions class adds support for common functional programming patterns—such as
/// filtering, projection, ordering, and aggregation—to IAsyncEnumerable&lt;T&gt;. These extensions enable
/// LINQ-style fluent composition for asynchronous workflows without requiring explicit async enumeration
/// management.</remarks>
internal static class AsyncExtensions
{
    public static IAsyncEnumerable<U> Choose<T, U>(this IAsyncEnumerable<T> ts, Func<T, Maybe<U>> f)
    {
        async IAsyncEnumerable<U> GetItems()
        {
            await using var enumerator = ts.GetAsyncEnumerator();
            while (await enumerator.MoveNextAsync())
            {
                // Items whose Maybe is empty are dropped, and the rest are unwrapped.
                if (f(enumerator.Current).TryGetValue(out var value))
                {
                    yield return value;
                }
            }
        }

        return GetItems();
    }

    public static IOrderedAsyncEnumerable<T> OrderByOrThenByAwait<T, U>(
        this IAsyncEnumerable<T> e,
        Func<T, CancellationToken, ValueTask<U>> selector,
        IComparer<U> comparer,
        SortDirection direction)
    {

        // An already ordered source gets the new key as a secondary key through ThenBy, so chained
        // calls build a multi-key sort. Any direction other than Asc sorts descending.
        return e is IOrderedAsyncEnumerable<T> ordered
            ? direction != SortDirection.Asc
                ? ordered.ThenByDescending(selector, comparer)
                : ordered.ThenBy(selector, comparer)
            : direction != SortDirection.Asc
                ? e.OrderByDescending(selector, comparer)
                : e.OrderBy(selector, comparer);
    }

    public static IAsyncEnumerable<T> DistinctByAwait<T, U>(this IAsyncEnumerable<T> source, Func<T, ValueTask<U>> keySelector,
        IEqualityComparer<U> comparer)
    {
        async IAsyncEnumerable<T> DistinctIterator()
        {
            var set = new HashSet<U>(comparer);
            await using var enumerator = source.GetAsyncEnumerator();
            while (await enumerator.MoveNextAsync())
            {
                var value = enumerator.Current;
                var key = await keySelector(value);
                // Add returns false for a key already seen under the comparer, so only the first
                // item per key is kept, in source order.
                if (set.Add(key))
                {
                    yield return value;
                }
            }
        }

        return DistinctIterator();
    }

    public static ValueTask<T> Otherwise<T>(this in Maybe<ValueTask<T>> source, T value)
        => source.TryGetValue(out var task) ? task : new ValueTask<T>(value);

    /// <summary>
    /// The Maybe holds a plain value that is wrapped directly, and func runs only when the Maybe is
    /// empty.
    /// </summary>
    public static ValueTask<T> OtherwiseTask<T>(this in Maybe<T> source, Func<ValueTask<T>> func)
        => source.TryGetValue(out var task) ? new ValueTask<T>(task) : func();

    public static IAsyncEnumerable<U> ScanAwait<T, U>(this IAsyncEnumerable<T> xs, U seed,
        Func<U, T, ValueTask<U>> folder)
    {
        async IAsyncEnumerable<U> ScanImpl()
        {
            var acc = seed;
            // The seed is yielded before any source item, so the output has one more element than
            // the source. For example, seed 0 with an adding folder over 1,2,3 yields 0,1,3,6, and
            // an empty source yields only 0.
            yield return acc;

            await foreach (var x in xs)
            {
                acc = await folder(acc, x);
                yield return acc;
            }
        }

        return ScanImpl();
    }

    public static IAsyncEnumerable<T> OrderByAwait<T>(
        this IAsyncEnumerable<T> xs,
        Func<T, T, ValueTask<int>> comparer)
    {
        async IAsyncEnumerable<T> SortList()
        {
            var list = new List<T>();
            await foreach (var item in xs)
                list.Add(item);

            // Nothing is yielded until the whole source has been read into the list, so a source
            // that never ends never yields.
            await SortAsync(list, comparer); // async insertion sort

            foreach (var item in list)
                yield return item;
        }

        return SortList();
    }

    private static async ValueTask SortAsync<T>(List<T> list, Func<T, T, ValueTask<int>> comparer)
    {
        // Simple async insertion sort
        for (var i = 1; i < list.Count; i++)
        {
            var key = list[i];
            var j = i - 1;
            // Only a strictly positive result shifts an element, so equal elements keep their
            // source order. The worst case awaits about n²/2 comparisons.
            while (j >= 0 && await comparer(list[j], key) > 0)
            {
                list[j + 1] = list[j];
                j--;
            }
            list[j + 1] = key;
        }
    }

    public static IAsyncEnumerable<T> UpdateAt<T>(this IAsyncEnumerable<T> enumerable, int index, T newValue)
    {
        async IAsyncEnumerable<T> Enumerate()
        {
            var i = 0;
            await using var enumerator = enumerable.GetAsyncEnumerator();
            while (await enumerator.MoveNextAsync())
            {
                var current = enumerator.Current;
                // An index outside 0 to count-1, including a negative one, matches no position, so
                // the sequence passes through unchanged. For example, index 1 over a,b,c yields
                // a,newValue,c.
                if (i == index)
                    yield return newValue;
                else
                    yield return current;

                i++;
            }
        }

        return Enumerate();
    }
}
