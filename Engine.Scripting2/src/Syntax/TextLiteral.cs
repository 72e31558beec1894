/*
 * Syntax node for a text literal. Unlike the number literal, its string value carries no location.
 */
namespace Engine.Scripting2.Syntax;

internal sealed class TextLiteral : SynExpr
{
    public TextLiteral(string value)
    {
        Value = value;
    }

    public string Value { get; }

    public override T Interpret<T, TContext>(
        IInterpreter<T, TContext> interpreter,
        TContext context) =>
        interpreter.Text(context, Value);
}
