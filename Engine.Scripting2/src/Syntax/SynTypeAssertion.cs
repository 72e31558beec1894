/*
 * Syntax node pairing a value with a type expression and a message string, all handed to the
 * interpreter's TypeAssertion case.
 */
namespace Engine.Scripting2.Syntax;

using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax.Types;

internal sealed class SynTypeAssertion : SynExpr
{
    public SynTypeAssertion(Located<ISynExpr> value, Located<TypeExpression> typeExpression, string message)
    {
        Value = value;
        TypeExpression = typeExpression;
        Message = message;
    }

    public Located<ISynExpr> Value { get; }

    public Located<TypeExpression> TypeExpression { get; }

    /// <summary>
    /// Unlike the other parts, the message is not located.
    /// </summary>
    public string Message { get; }

    public override T Interpret<T, TContext>(
        IInterpreter<T, TContext> interpreter,
        TContext context) =>
        interpreter.TypeAssertion(context, Value, TypeExpression, Message);
}
