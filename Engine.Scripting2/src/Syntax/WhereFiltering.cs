/*
 * Syntax node applying a filter expression to a source expression, with an optional alias that is
 * not located, forwarded to the interpreter's Where case.
 */
namespace Engine.Scripting2.Syntax;

using Engine.Scripting2.Parsing;

internal sealed class WhereFiltering : SynExpr
{
    public WhereFiltering(Located<ISynExpr> source, Located<ISynExpr> filter, Maybe<string> alias)
    {
        Source = source;
        Filter = filter;
        Alias = alias;
    }

    public Located<ISynExpr> Source { get; }

    public Located<ISynExpr> Filter { get; }

    public Maybe<string> Alias { get; }

    public override T Interpret<T, TContext>(
        IInterpreter<T, TContext> interpreter,
        TContext context) =>
        interpreter.Where(context, Source, Filter, Alias);
}
