namespace Engine.Scripting2.Parsing;

/// <summary>
/// A piece of the source text that is not yet copied out: the whole source, the absolute offset
/// of the piece and its length.
/// </summary>
public readonly struct SourceTextSlice(string source, int offset, int length)
{
    public string Source { get; } = source;

    public int Offset { get; } = offset;

    public int Length { get; } = length;

    public ReadOnlySpan<char> AsSpan() => Source.AsSpan(Offset, Length);

    public override string ToString() => Source.Substring(Offset, Length);
}
