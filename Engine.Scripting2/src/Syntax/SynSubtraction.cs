/*
 * Syntax node for a subtraction of two located operands, evaluated by the interpreter's Minus case
 * and rebuilt by MapChildren.
 */
namespace Engine.Scripting2.Syntax;

using Engine.Scripting2.Parsing;

using System.Threading.Tasks;

internal sealed class SynSubtraction : SynExpr
{
    public SynSubtraction(Located<ISynExpr> left, Located<ISynExpr> right)
    {
        Left = left;
        Right = right;
    }

    public Located<ISynExpr> Left { get; }

    public Located<ISynExpr> Right { get; }

    public override T Interpret<T, TContext>(
        IInterpreter<T, TContext> interpreter,
        TContext context) =>
        interpreter.Minus(context, Left, Right);
    /// <summary>
    /// The left operand is transformed before the right, and the two results become a new node in
    /// the same positions.
    /// </summary>
    public override async ValueTask<ISynExpr> MapChildren(Func<Located<ISynExpr>, ValueTask<Located<ISynExpr>>> f)
    {
        var childLeft = await f(Left);
        var childRight = await f(Right);
        return new SynSubtraction(childLeft, childRight);
    }
}
