/*
 * Syntax node for a while loop with a located condition and a body program, interpreted through
 * the WhileLoop callback.
 */
using System.Collections.Generic;
using System.Linq;
using Engine.Scripting2.Parsing;

namespace Engine.Scripting2.Syntax.Programs;

internal class WhileLoopBlock(Located<ISynExpr> condition, Program body) : Statement
{
    /// <summary>
    /// Unlike function and module nodes, this exposes the body's statements, so yields and
    /// assignments inside a loop count for the enclosing program.
    /// </summary>
    public override IEnumerable<IStatement> AllStatements => Body.AllStatements;

    public Located<ISynExpr> Condition { get; } = condition;

    public Program Body { get; } = body;

    public override T Interpret<T, TContext>(TContext context, IProgramInterpreter<T, TContext> programInterpreter) =>
        programInterpreter.WhileLoop(context, Condition, Body);

    /// <summary>
    /// Lists the condition first, then the body's expressions.
    /// </summary>
    public override IEnumerable<ISynExpr> AllExpressions => Condition.Item.Yield().Concat(Body.AllExpressions);
}
