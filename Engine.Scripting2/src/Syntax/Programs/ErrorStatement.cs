/*
 * Syntax node for an error statement whose message is itself an expression. Interpret forwards it
 * to the interpreter's ErrorStatement callback, and the message is the only expression reported.
 */
using Engine.Scripting2.Parsing;

namespace Engine.Scripting2.Syntax.Programs;

internal class ErrorStatement : Statement
{
    public ErrorStatement(Located<ISynExpr> message)
    {
        this.Message = message;
    }

    public Located<ISynExpr> Message { get; }

    public override IEnumerable<IStatement> AllStatements => [];

    public override T Interpret<T, TContext>(TContext context, IProgramInterpreter<T, TContext> programInterpreter)
        => programInterpreter.ErrorStatement(context, Message);

    public override IEnumerable<ISynExpr> AllExpressions => this.Message.Item.Yield();
}
