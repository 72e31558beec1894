// Stand-in for the awaiting Select of newer async LINQ that the served System.Linq.Async lacks
// under this name: each element is mapped through an awaited selector, in order, without a
// cancellation token.
namespace System.Linq;

internal static class AsyncEnumerablePolyfills
{
    public static async IAsyncEnumerable<TResult> SelectAwaitWithoutCancellation<TSource, TResult>(
        this IAsyncEnumerable<TSource> source,
        Func<TSource, ValueTask<TResult>> selector)
    {
        await foreach (var item in source)
            yield return await selector(item);
    }
}
