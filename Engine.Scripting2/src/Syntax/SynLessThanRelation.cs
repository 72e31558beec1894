/*
 * Syntax node for a strict less-than comparison. The interpreter's LessThan case evaluates it, and
 * MapChildren rebuilds it from rewritten operands.
 */
namespace Engine.Scripting2.Syntax;

using Engine.Scripting2.Parsing;

using System.Threading.Tasks;

internal sealed class SynLessThanRelation : SynExpr
{
    public SynLessThanRelation(Located<ISynExpr> left, Located<ISynExpr> right)
    {
        Left = left;
        Right = right;
    }

    public Located<ISynExpr> Left { get; }

    public Located<ISynExpr> Right { get; }

    public override T Interpret<T, TContext>(
        IInterpreter<T, TContext> interpreter,
        TContext context) =>
        interpreter.LessThan(context, Left, Right);

    /// <summary>
    /// Prints as LT(left, right), using each operand's own text without its location.
    /// </summary>
    public override string ToString() => $"LT({Left.Item}, {Right.Item})";
    /// <summary>
    /// The right operand is transformed only after the left one's task completes, so f sees the
    /// operands in source order.
    /// </summary>
    public override async ValueTask<ISynExpr> MapChildren(Func<Located<ISynExpr>, ValueTask<Located<ISynExpr>>> f)
    {
        var childLeft = await f(Left);
        var childRight = await f(Right);
        return new SynLessThanRelation(childLeft, childRight);
    }
}
