namespace Engine.Scripting2.Runtime.Table;

/// <summary>
/// Represents a sequence of objects, with an optional alias.
/// </summary>
internal class AliasedSequence(Sequence sequence, Maybe<string> alias)
{
    public Sequence Sequence { get; } = sequence;

    public Maybe<string> Alias { get; } = alias;
}
