/*
 * Type expression for a located boolean literal. It ranks as a term in Predecence and is handed as
 * is to the type interpreter's BooleanLiteral case.
 */
namespace Engine.Scripting2.Syntax.Types;

using Engine.Scripting2.Parsing;

internal sealed class BooleanLiteralTypeExpression : TypeExpression
{
    public BooleanLiteralTypeExpression(Located<bool> value)
    {
        Value = value;
    }

    public Located<bool> Value { get; }

    internal override TypeExpressionPrecedence Predecence => TypeExpressionPrecedence.Term;

    public override T Interpret<T>(ITypeInterpreter<T> interpreter)
        => interpreter.BooleanLiteral(Value);
}
