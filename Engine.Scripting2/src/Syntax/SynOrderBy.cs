/*
 * Syntax node that sorts a source expression by a list of order fields, with an optional alias for
 * the source. All three parts go to the interpreter's OrderBy case.
 */
namespace Engine.Scripting2.Syntax;

using Engine.Scripting2.Parsing;

using System.Collections.Generic;

internal sealed class SynOrderBy : SynExpr
{
    public SynOrderBy(Located<ISynExpr> source, Maybe<string> alias, IReadOnlyList<Located<SynOrderByField>> orderByFields)
    {
        OrderByFields = orderByFields;
        Source = source;
        SourceAlias = alias;
    }

    public Located<ISynExpr> Source { get; }

    /// <summary>
    /// Unlike the source and the fields, the alias is not located.
    /// </summary>
    public Maybe<string> SourceAlias { get; }

    public IReadOnlyList<Located<SynOrderByField>> OrderByFields { get; }

    public override T Interpret<T, TContext>(
        IInterpreter<T, TContext> interpreter,
        TContext context) =>
        interpreter.OrderBy(context, Source, SourceAlias, OrderByFields);
}
