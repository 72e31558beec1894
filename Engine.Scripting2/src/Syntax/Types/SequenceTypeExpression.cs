/*
 * Syntax node for a sequence type: the element type is interpreted first and its result passed to
 * SequenceType; like the nullable form, it ranks at Unary precedence.
 */
using Engine.Scripting2.Parsing;

namespace Engine.Scripting2.Syntax.Types;

internal sealed class SequenceTypeExpression : TypeExpression
{
    public SequenceTypeExpression(Located<TypeExpression> elementTypeExpression)
    {
        this.ElementTypeExpression = elementTypeExpression;
    }

    public Located<TypeExpression> ElementTypeExpression { get; }

    internal override TypeExpressionPrecedence Predecence => TypeExpressionPrecedence.Unary;

    public override T Interpret<T>(ITypeInterpreter<T> interpreter)
    {
        return interpreter.SequenceType(this.ElementTypeExpression.Replace(this.ElementTypeExpression.Item.Interpret(interpreter)));
    }
}
