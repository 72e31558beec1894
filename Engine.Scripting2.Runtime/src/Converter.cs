namespace Engine.Scripting2.Runtime;

/// <summary>
/// Reads script values as the shapes the query code needs.
/// </summary>
internal static class Converter
{
    /// <summary>
    /// A value can be enumerated as query rows when it is a sequence.
    /// </summary>
    public static bool TryGetIEnumerable(Value value, out Sequence sequence) =>
        value.ToSequence().TryGetValue(out sequence);
}
