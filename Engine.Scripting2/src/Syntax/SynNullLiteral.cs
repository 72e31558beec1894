/*
 * Syntax node for the null literal, shared as one static instance and handled by the interpreter's
 * Null case.
 */
namespace Engine.Scripting2.Syntax;

internal sealed class SynNullLiteral : SynExpr
{
    public static SynNullLiteral Instance { get; } = new SynNullLiteral();

    public override T Interpret<T, TContext>(
        IInterpreter<T, TContext> interpreter,
        TContext context) =>
        interpreter.Null(context);
}
