// Stand-in for the async LINQ members of the newer System.Linq.AsyncEnumerable that the served
// System.Linq.Async lacks under these names: awaited predicates and key selectors without a
// cancellation token, and the plain Append/Prepend/Concat under their "Fast" names.
namespace System.Linq;

internal static class RuntimeAsyncEnumerablePolyfills
{
    public static async ValueTask<bool> AnyAsyncWithoutCancellation<T>(this IAsyncEnumerable<T> source, Func<T, ValueTask<bool>> predicate)
    {
        await foreach (var item in source)
        {
            if (await predicate(item))
            {
                return true;
            }
        }

        return false;
    }

    public static ValueTask<ILookup<TKey, T>> ToLookupAsyncWithoutCancellation<T, TKey>(this IAsyncEnumerable<T> source, Func<T, ValueTask<TKey>> keySelector)
        => source.ToLookupAwaitAsync(keySelector);

    public static IAsyncEnumerable<T> AppendFast<T>(this IAsyncEnumerable<T> source, T element) => source.Append(element);

    public static IAsyncEnumerable<T> PrependFast<T>(this IAsyncEnumerable<T> source, T element) => source.Prepend(element);

    public static IAsyncEnumerable<T> ConcatFast<T>(this IAsyncEnumerable<T> first, IAsyncEnumerable<T> second) => first.Concat(second);
}
