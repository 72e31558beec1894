/*
 * Syntax node for multiplying two located operands. The interpreter's Times case evaluates it, and
 * MapChildren rebuilds it around transformed operands.
 */
namespace Engine.Scripting2.Syntax;

using Engine.Scripting2.Parsing;

using System.Threading.Tasks;

internal sealed class SynMultiplication : SynExpr
{
    public SynMultiplication(Located<ISynExpr> left, Located<ISynExpr> right)
    {
        Left = left;
        Right = right;
    }

    public Located<ISynExpr> Left { get; }

    public Located<ISynExpr> Right { get; }

    public override T Interpret<T, TContext>(
        IInterpreter<T, TContext> interpreter,
        TContext context) =>
        interpreter.Times(context, Left, Right);
    /// <summary>
    /// Maps the left operand first and the right second, then returns a new node rather than
    /// changing this one.
    /// </summary>
    public override async ValueTask<ISynExpr> MapChildren(Func<Located<ISynExpr>, ValueTask<Located<ISynExpr>>> f)
    {
        var childLeft = await f(Left);
        var childRight = await f(Right);
        return new SynMultiplication(childLeft, childRight);
    }
}
