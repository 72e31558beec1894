/*
 * Node for the greater-than-or-equal comparison of two located operands. Interpret dispatches to
 * the interpreter's GreaterThanOrEqual, and MapChildren rewrites left then right.
 */
using Engine.Scripting2.Parsing;

namespace Engine.Scripting2.Syntax;

internal sealed class SynGreaterThanOrEqualRelation(Located<ISynExpr> left, Located<ISynExpr> right) : SynExpr
{
    public Located<ISynExpr> Left { get; } = left;
    public Located<ISynExpr> Right { get; } = right;

    public override T Interpret<T, TContext>(IInterpreter<T, TContext> interpreter, TContext context) =>
        interpreter.GreaterThanOrEqual(context, Left, Right);

    /// <summary>
    /// Prints the operand items without their locations. For example, with identifiers x and y as
    /// operands this gives "GTE(x, y)".
    /// </summary>
    public override string ToString() => $"GTE({Left.Item}, {Right.Item})";

    public override async ValueTask<ISynExpr> MapChildren(Func<Located<ISynExpr>, ValueTask<Located<ISynExpr>>> f) =>
        new SynGreaterThanOrEqualRelation(
            await f(Left),
            await f(Right));
}
