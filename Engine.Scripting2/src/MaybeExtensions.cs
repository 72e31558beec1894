using System.Runtime.CompilerServices;

namespace Engine.Scripting2;

public static class MaybeExtensions
{
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static bool SelectOrFalse<T>(this in Maybe<T> m, Func<T, bool> selector) => m.Select(selector).Otherwise(false);

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static IEnumerable<U> SelectOrEmpty<T, U>(this in Maybe<T> m, Func<T, IEnumerable<U>> selector)
		=> m.Select(selector).Otherwise(Enumerable.Empty<U>);

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static Maybe<T> ToSome<T>(this T thing) => thing;

	// Collects a sequence of Maybes as a Maybe of a sequence. If the source sequence contains any items that project to
	// None, then the resulting entire collection will be None, indicating a failure to produce a proper collection as a
	// result of including the failed item when building the new collection.
	//
	// Useful for filtering a collection to all the items satisfying some criteria when those criteria may not be
	// calculable at the time the filtering is performed.
	public static Maybe<IReadOnlyCollection<U>> Traverse<T, U>(this IEnumerable<T> ts, Func<T, Maybe<U>> selector)
	{
		var list = new List<U>();
		// Fails fast: the first None abandons the partly built list and stops enumeration.
		foreach (var t in ts)
		{
			if (selector(t).TryGetValue(out var result)) list.Add(result);
			else return Maybe.None;
		}
		
		// An empty source produces Some of an empty collection, not None.
		return ToSome<IReadOnlyCollection<U>>(list);
	}
}
