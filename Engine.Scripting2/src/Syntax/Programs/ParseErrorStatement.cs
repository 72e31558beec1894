/*
 * Syntax node holding a located parse-error message. It has no expressions or nested statements,
 * and interpreting it passes the message to the ParseError callback.
 */
using System.Collections.Generic;
using System.Linq;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Tooling;

namespace Engine.Scripting2.Syntax.Programs;

internal class ParseErrorStatement(Located<string> message) : Statement
{
    public override IEnumerable<IStatement> AllStatements => [];

    public Located<string> Message { get; } = message;

    public override T Interpret<T, TContext>(TContext context, IProgramInterpreter<T, TContext> programInterpreter) =>
        programInterpreter.ParseError(context, Message);

    public override IEnumerable<ISynExpr> AllExpressions => Enumerable.Empty<ISynExpr>();
}
