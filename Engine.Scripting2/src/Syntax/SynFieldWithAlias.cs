/*
 * Pairs an expression with an optional alias, and lets a rewrite function reach that expression
 * while the alias passes through unchanged.
 */
using Engine.Scripting2.Parsing;

namespace Engine.Scripting2.Syntax;

public class SynFieldWithAlias(ISynExpr selection, Maybe<string> alias)
{
    public ISynExpr Expression { get; } = selection;
    public Maybe<string> Alias { get; } = alias;

    internal async ValueTask<SynFieldWithAlias> MapExpression(
        Func<Located<ISynExpr>, ValueTask<Located<ISynExpr>>> f)
    {
        // Expression holds no location, so it is passed to f as non-located, and the location in
        // f's result is dropped again.
        var mappedExpr = await f(Located.Nonlocated(Expression));
        return new SynFieldWithAlias(mappedExpr.Item, Alias);
    }
}
