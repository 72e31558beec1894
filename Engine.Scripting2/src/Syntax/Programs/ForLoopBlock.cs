/*
 * Syntax node for a for loop that binds an iterator name over a sequence expression and runs a
 * body; Interpret forwards all three to the interpreter's ForLoop callback.
 */
using Engine.Scripting2.Parsing;

namespace Engine.Scripting2.Syntax.Programs;

internal class ForLoopBlock : Statement
{
    public ForLoopBlock(
        Located<string> iteratorName,
        Located<ISynExpr> sequenceExpression,
        Located<Program> body)
    {
        IteratorName = iteratorName;
        SequenceExpression = sequenceExpression;
        Body = body;
    }

    public override IEnumerable<IStatement> AllStatements => Body.Item.AllStatements;

    public Located<string> IteratorName { get; }

    public Located<ISynExpr> SequenceExpression { get; }

    public Located<Program> Body { get; }

    /// <summary>
    /// The sequence expression comes before the body's expressions; the iterator name is a plain
    /// string, so it is not listed.
    /// </summary>
    public override IEnumerable<ISynExpr> AllExpressions => SequenceExpression.Item.Yield().Concat(this.Body.Item.AllExpressions);

    public override T Interpret<T, TContext>(TContext context, IProgramInterpreter<T, TContext> programInterpreter)
        => programInterpreter.ForLoop(context, IteratorName, SequenceExpression, Body);
}
