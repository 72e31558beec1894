/*
 * Dictionary lookup that returns Some with the stored value when the key exists and None
 * otherwise, through implicit conversions.
 */
#nullable disable
using System.Diagnostics.CodeAnalysis;

namespace Engine.Scripting2;

public static class MaybeDictionaryExtensions
{
	public static Maybe<TValue> GetOrNone<TKey, TValue>(this IReadOnlyDictionary<TKey, TValue> dictionary, TKey key)
	{
		if (dictionary.TryGetValue(key, out var value)) return value;
		return Maybe.None;
	}
}
