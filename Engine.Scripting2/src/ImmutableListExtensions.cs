/*
 * Appends a collection to an immutable list, returning the original list instance unchanged when
 * the collection is empty.
 */
#nullable disable
using System.Collections.Immutable;

namespace Engine.Scripting2;

internal static class ImmutableListExtensions
{
	public static ImmutableList<T> AddOther<T>(this ImmutableList<T> self, IReadOnlyCollection<T> other)
	{
		if (other.Count == 0) return self;
		return self.AddRange(other);
	}
}
