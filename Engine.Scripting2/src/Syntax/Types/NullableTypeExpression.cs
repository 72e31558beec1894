/*
 * Syntax node for a nullable type: the inner type is interpreted first, then handed to
 * NullableType with the annotation's location; it ranks at Unary precedence.
 */
using Engine.Scripting2.Parsing;

namespace Engine.Scripting2.Syntax.Types;

internal sealed class NullableTypeExpression : TypeExpression
{
    public NullableTypeExpression(Located<TypeExpression> inner, Located<Unit> annotation)
    {
        Inner = inner;
        Annotation = annotation;
    }

    public Located<TypeExpression> Inner { get; }
    public Located<Unit> Annotation { get; }

    internal override TypeExpressionPrecedence Predecence => TypeExpressionPrecedence.Unary;

    public override T Interpret<T>(ITypeInterpreter<T> interpreter) => interpreter.NullableType(this.Inner.Replace(this.Inner.Item.Interpret(interpreter)), this.Annotation);
}
