namespace Engine.Scripting2;

public static class MaybeEnumerableExtensions
{
	/// <summary>
	/// Projects an enumerable of Maybe to an enumerable of its inner values if they are Some, ignoring
	/// all None values. This operation is deferred.
	/// </summary>
	/// <typeparam name="T">The type of the source element.</typeparam>
	/// <typeparam name="U">The type of the result element.</typeparam>
	/// <param name="ts">The source enumerable.</param>
	/// <param name="f">The filter-map function.</param>
	public static IEnumerable<U> Choose<T, U>(this IEnumerable<T> ts, Func<T, Maybe<U>> f)
	{
		foreach (var t in ts)
		{
			// The function is called once per element, lazily, as the caller enumerates.
			if (f(t).TryGetValue(out var result)) yield return result;
		}
	}

	/// <summary>
	/// Returns the first value in the source sequence that matches the predicate in the form of a <see cref="Maybe"/>.
	/// </summary>
	/// <typeparam name="T">The element type of the input sequence.</typeparam>
	/// <param name="ts">The source sequence.</param>
	/// <param name="pred">A function to test each element for a condition.</param>
	/// <returns>A <see cref="Maybe"/> containing the first element that matches the condition if the source
	/// sequence contains such an item, and <see cref="Maybe.None"/> otherwise.</returns>
	public static Maybe<T> FirstOrNone<T>(this IEnumerable<T> ts, Func<T, bool> pred)
	{
		// Stops at the first match, so later elements are never enumerated or tested.
		foreach (var t in ts)
		{
			if (pred(t)) return t;
		}

		return Maybe.None;
	}

	/// <summary>
	/// Returns the first value in the source sequence in the form of a <see cref="Maybe"/>.
	/// </summary>
	/// <typeparam name="T">The element type of the input sequence.</typeparam>
	/// <param name="ts">The source sequence.</param>
	/// <returns>A <see cref="Maybe"/> containing the first element if the source
	/// sequence contains one, and <see cref="Maybe.None"/> otherwise.</returns>
	public static Maybe<T> FirstOrNone<T>(this IEnumerable<T> ts)
	{
		using var enumerator = ts.GetEnumerator();
		// Only the first element is pulled; a null first element still yields Some.
		return enumerator.MoveNext() ? enumerator.Current : Maybe.None;
	}
}
