/*
 * Syntax node for a yield of a located value, with the keyword location and an IsCollection flag,
 * all passed to the Yield callback. Its presence makes Program.IsGenerator true.
 */
using System.Collections.Generic;
using Engine.Scripting2.Parsing;

namespace Engine.Scripting2.Syntax.Programs;

internal class YieldStatement(Located<ISynExpr> value, Location keywordLocation, bool isCollection) : Statement
{
    public override IEnumerable<IStatement> AllStatements => [];
    public Located<ISynExpr> Value { get; } = value;

    public Location KeywordLocation { get; } = keywordLocation;

    /// <summary>
    /// The flag is only stored and forwarded here, and the interpreter gives it meaning.
    /// </summary>
    public bool IsCollection { get; } = isCollection;

    public override T Interpret<T, TContext>(TContext context, IProgramInterpreter<T, TContext> programInterpreter) =>
        programInterpreter.Yield(context, Value, KeywordLocation, IsCollection);

    public override IEnumerable<ISynExpr> AllExpressions => Value.Item.Yield();
}
