/*
 * Syntax node for a return, holding a located value expression and the location of the keyword
 * itself. Both are passed to the Return callback, and the value is the node's only expression.
 */
using System.Collections.Generic;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Tooling;

namespace Engine.Scripting2.Syntax.Programs;

internal class ReturnStatement : Statement
{
    public ReturnStatement(Located<ISynExpr> value, Location keywordLocation)
    {
        KeywordLocation = keywordLocation;
        Value = value;
    }

    public override IEnumerable<IStatement> AllStatements => [];
    public Location KeywordLocation { get; }

    public Located<ISynExpr> Value { get; }

    public override T Interpret<T, TContext>(TContext context, IProgramInterpreter<T, TContext> programInterpreter) =>
        programInterpreter.Return(context, Value, KeywordLocation);

    public override IEnumerable<ISynExpr> AllExpressions => Value.Item.Yield();
}
