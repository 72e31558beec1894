/*
 * Syntax node for the remainder of two located operands, evaluated by the interpreter's Mod case
 * and printed as Mod(left, right).
 */
namespace Engine.Scripting2.Syntax;

using Engine.Scripting2.Parsing;

internal sealed class SynModulo : SynExpr
{
    public SynModulo(Located<ISynExpr> left, Located<ISynExpr> right)
    {
        Left = left;
        Right = right;
    }

    public Located<ISynExpr> Left { get; }

    public Located<ISynExpr> Right { get; }

    public override T Interpret<T, TContext>(
        IInterpreter<T, TContext> interpreter,
        TContext context) =>
        interpreter.Mod(context, Left, Right);

    public override string ToString() => $"Mod({Left.Item}, {Right.Item})";
}
