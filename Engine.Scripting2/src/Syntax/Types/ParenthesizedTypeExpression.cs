/*
 * Syntax node for a parenthesized type that interprets the inner type and passes it to
 * Parenthesized; it ranks as a Term because the parentheses already group it.
 */
using Engine.Scripting2.Parsing;

namespace Engine.Scripting2.Syntax.Types;

internal sealed class ParenthesizedTypeExpression : TypeExpression
{
    public ParenthesizedTypeExpression(Located<TypeExpression> inner)
    {
        this.Inner = inner;
    }

    public Located<TypeExpression> Inner { get; }

    internal override TypeExpressionPrecedence Predecence => TypeExpressionPrecedence.Term;

    public override T Interpret<T>(ITypeInterpreter<T> interpreter)
    {
        return interpreter.Parenthesized(Inner.Replace(this.Inner.Item.Interpret(interpreter)));
    }
}
