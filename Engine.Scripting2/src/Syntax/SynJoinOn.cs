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
    /// The source is mapped first, then the other source, then each join field's left and right in
    /// order. Each field keeps its own location; aliases and the join type are kept as they are.
    /// </summary>
    public override async ValueTask<ISynExpr> MapChildren(
        Func<Located<ISynExpr>, ValueTask<Located<ISynExpr>>> f) =>
        new SynJoinOn(
            await f(Source),
            Alias,
            await f(OtherSource),
            OtherAlias,
            await JoinOnField
                .ToAsyncEnumerable()
                .SelectAwaitWithoutCancellation(async fld => fld.Replace(new SynJoinOnField(await f(fld.Item.Left), await f(fld.Item.Right))))
                .ToListAsync(),
            Type);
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
