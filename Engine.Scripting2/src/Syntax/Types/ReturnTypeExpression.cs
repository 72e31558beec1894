/*
 * Type expression naming the return type of a function expression; the expression is passed
 * uninterpreted to the interpreter's ReturnType callback.
 */
using Engine.Scripting2.Parsing;

namespace Engine.Scripting2.Syntax.Types;

internal sealed class ReturnTypeExpression : TypeExpression
{
    public ReturnTypeExpression(Located<ISynExpr> funcExpr)
    {
        this.FuncExpr = funcExpr;
    }

    public Located<ISynExpr> FuncExpr { get; }

    internal override TypeExpressionPrecedence Predecence => TypeExpressionPrecedence.Term;

    public override T Interpret<T>(ITypeInterpreter<T> interpreter) => interpreter.ReturnType(this.FuncExpr);
}
