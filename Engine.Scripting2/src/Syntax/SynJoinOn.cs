using Engine.Scripting2.Parsing;

namespace Engine.Scripting2.Syntax;

internal sealed class SynJoinOn(
    Located<ISynExpr> source,
    Maybe<string> alias,
    Located<ISynExpr> otherSource,
    Maybe<string> otherAlias,
    IReadOnlyList<Located<SynJoinOnField>> joinOnField,
    JoinOnType type) : SynExpr
{
    public Located<ISynExpr> Source { get; } = source;
    public Maybe<string> Alias { get; } = alias;
    public Located<ISynExpr> OtherSource { get; } = otherSource;
    public Maybe<string> OtherAlias { get; } = otherAlias;
    public IReadOnlyList<Located<SynJoinOnField>> JoinOnField { get; } = joinOnField;
    public JoinOnType Type { get; } = type;

    public override T Interpret<T, TContext>(IInterpreter<T, TContext> interpreter, TContext context) =>
        interpreter.JoinOn(context, Source, Alias, OtherSource, OtherAlias, JoinOnField, Type);

    /// <summary>
    /// Returns this node unchanged. Neither the sources nor the join field expressions are passed
    /// to f.
    /// </summary>
    public override ValueTask<ISynExpr> MapChildren(
        Func<Located<ISynExpr>, ValueTask<Located<ISynExpr>>> f) =>
        new(this);
}

/// <summary>
/// One equality pair in a join. Left belongs to the source side and right to the other side, going
/// by the constructor's parameter order.
/// </summary>
public sealed class SynJoinOnField(Located<ISynExpr> left, Located<ISynExpr> right)
{
    public Located<ISynExpr> Left { get; } = left;
    public Located<ISynExpr> Right { get; } = right;
}
