/*
 * Node for the not-equal comparison of two located operands. Interpret dispatches to the
 * interpreter's NotEqual, and MapChildren rewrites left then right.
 */
using Engine.Scripting2.Parsing;

namespace Engine.Scripting2.Syntax;

internal sealed class SynInequation(Located<ISynExpr> left, Located<ISynExpr> right) : SynExpr
{
    public Located<ISynExpr> Left { get; } = left;
    public Located<ISynExpr> Right { get; } = right;

    public override T Interpret<T, TContext>(IInterpreter<T, TContext> interpreter, TContext context) =>
        interpreter.NotEqual(context, Left, Right);

    /// <summary>
    /// For example, with identifiers p and q as operands this prints "NEq(p, q)", without
    /// locations.
    /// </summary>
    public override string ToString() => $"NEq({Left.Item}, {Right.Item})";

    public override async ValueTask<ISynExpr> MapChildren(Func<Located<ISynExpr>, ValueTask<Located<ISynExpr>>> f) =>
        new SynInequation(
            await f(Left),
            await f(Right));
}
