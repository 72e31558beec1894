/*
 * Type expression for a text literal used as a type; the located string goes straight to
 * TextLiteral, with nothing nested to interpret.
 */
using Engine.Scripting2.Parsing;

namespace Engine.Scripting2.Syntax.Types;

internal sealed class TextLiteralTypeExpression : TypeExpression
{
    public TextLiteralTypeExpression(Located<string> value)
    {
        Value = value;
    }

    public Located<string> Value { get; }

    internal override TypeExpressionPrecedence Predecence => TypeExpressionPrecedence.Term;

    public override T Interpret<T>(ITypeInterpreter<T> interpreter) => interpreter.TextLiteral(this.Value);
}
