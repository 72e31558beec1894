// Stand-in for .NET 8's System.Buffers.SearchValues<T> (net48 has none): a fixed set of values
// to search for.
namespace System.Buffers;

internal sealed class SearchValues<T>(T[] values)
    where T : IEquatable<T>
{
    internal T[] Values { get; } = values;
}
