/*
 * Syntax node for a less-than-or-equal comparison of two located operands. The interpreter's
 * LessThanOrEqual case evaluates it, and MapChildren rebuilds it when a rewrite pass transforms
 * its children.
 */
namespace Engine.Scripting2.Syntax;

using Engine.Scripting2.Parsing;

using System.Threading.Tasks;

internal sealed class SynLessThanOrEqualRelation : SynExpr
{
    public SynLessThanOrEqualRelation(Located<ISynExpr> left, Located<ISynExpr> right)
    {
        Left = left;
        Right = right;
    }

    public Located<ISynExpr> Left { get; }

    public Located<ISynExpr> Right { get; }

    public override T Interpret<T, TContext>(
        IInterpreter<T, TContext> interpreter,
        TContext context) =>
        interpreter.LessThanOrEqual(context, Left, Right);

    public override string ToString() => $"LTE({Left.Item}, {Right.Item})";
    /// <summary>
    /// Awaits f on the left operand before calling it on the right, then builds a new node and
    /// leaves this one unchanged.
    /// </summary>
    public override async ValueTask<ISynExpr> MapChildren(Func<Located<ISynExpr>, ValueTask<Located<ISynExpr>>> f)
    {
        var childLeft = await f(Left);
        var childRight = await f(Right);
        return new SynLessThanOrEqualRelation(childLeft, childRight);
    }
}
