/*
 * Node that indexes a sequence expression with an index expression, both handed unevaluated to the
 * interpreter's Indexer. MapChildren rebuilds the node from f's results for the sequence, then the
 * index.
 */
using Engine.Scripting2.Parsing;

namespace Engine.Scripting2.Syntax;

internal sealed class SynIndexer : SynExpr
{
    public SynIndexer(Located<ISynExpr> sequenceExpression, Located<ISynExpr> indexExpression)
    {
        SequenceExpression = sequenceExpression;
        IndexExpression = indexExpression;
    }

    public Located<ISynExpr> SequenceExpression { get; }
    public Located<ISynExpr> IndexExpression { get; }

    public override T Interpret<T, TContext>(IInterpreter<T, TContext> interpreter, TContext context) =>
        interpreter.Indexer(context, SequenceExpression, IndexExpression);

    /// <summary>
    /// Both parts are always passed through f, in sequence-then-index order, and each result's
    /// location replaces the old one.
    /// </summary>
    public override async ValueTask<ISynExpr> MapChildren(Func<Located<ISynExpr>, ValueTask<Located<ISynExpr>>> f) =>
        new SynIndexer(
            await f(SequenceExpression),
            await f(IndexExpression));
}
