// Stand-in for .NET 8's System.Buffers.SearchValues (net48 has none): builds the set of
// characters to search a span for, and the IndexOfAny that takes it.
namespace System.Buffers;

internal static class SearchValues
{
    public static SearchValues<char> Create(string values) => new(values.ToCharArray());

    public static int IndexOfAny(this ReadOnlySpan<char> span, SearchValues<char> values)
        => span.IndexOfAny(values.Values.AsSpan());
}
