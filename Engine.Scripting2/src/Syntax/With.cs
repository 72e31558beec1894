/*
 * Syntax node pairing a source expression and an optional alias with a list of located with
 * clauses, all passed to the interpreter's With case.
 */
using System.Collections.Generic;

namespace Engine.Scripting2.Syntax;

using Engine.Scripting2.Parsing;

internal sealed class With : SynExpr
{
    public With(Located<ISynExpr> source, Maybe<string> sourceAlias, IReadOnlyList<Located<WithClause>> fields)
    {
        SourceAlias = sourceAlias;
        Source = source;
        Fields = fields;
    }

    public Located<ISynExpr> Source { get; }

    public Maybe<string> SourceAlias { get; }

    public IReadOnlyList<Located<WithClause>> Fields { get; }

    public override T Interpret<T, TContext>(
        IInterpreter<T, TContext> interpreter,
        TContext context) =>
        interpreter.With(context, Source, SourceAlias, Fields);
}
