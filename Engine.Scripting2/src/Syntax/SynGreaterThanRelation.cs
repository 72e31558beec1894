/*
 * Node for the strict greater-than comparison of two located operands. Interpret dispatches to the
 * interpreter's GreaterThan, and MapChildren rewrites left then right.
 */
using Engine.Scripting2.Parsing;

namespace Engine.Scripting2.Syntax;

internal sealed class SynGreaterThanRelation(Located<ISynExpr> left, Located<ISynExpr> right) : SynExpr
{
    public Located<ISynExpr> Left { get; } = left;
    public Located<ISynExpr> Right { get; } = right;

    public override T Interpret<T, TContext>(IInterpreter<T, TContext> interpreter, TContext context) =>
        interpreter.GreaterThan(context, Left, Right);

    /// <summary>
    /// For example, with identifiers a and b as operands this prints "GT(a, b)", without locations.
    /// </summary>
    public override string ToString() => $"GT({Left.Item}, {Right.Item})";

    public override async ValueTask<ISynExpr> MapChildren(Func<Located<ISynExpr>, ValueTask<Located<ISynExpr>>> f) =>
        new SynGreaterThanRelation(
            await f(Left),
            await f(Right));
}
