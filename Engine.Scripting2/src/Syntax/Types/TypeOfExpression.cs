/*
 * Type expression built from a value expression, which is passed uninterpreted to the
 * interpreter's TypeOf callback; it ranks as a Term.
 */
using Engine.Scripting2.Parsing;

namespace Engine.Scripting2.Syntax.Types;

internal sealed class TypeOfExpression : TypeExpression
{
    public TypeOfExpression(Located<ISynExpr> expression)
    {
        this.Expression = expression;
    }

    public Located<ISynExpr> Expression { get; }

    internal override TypeExpressionPrecedence Predecence => TypeExpressionPrecedence.Term;

    public override T Interpret<T>(ITypeInterpreter<T> interpreter) => interpreter.TypeOf(this.Expression);
}
