/*
 * Syntax node pairing a source expression with a list of record fields, both forwarded to the
 * interpreter's MapAs case.
 */
namespace Engine.Scripting2.Syntax;

using Engine.Scripting2.Parsing;
using System.Collections.Generic;

internal sealed class SynMapAs : SynExpr
{
    public SynMapAs(
        Located<ISynExpr> source,
        IReadOnlyList<Located<SynRecordField>> update)
    {
        Source = source;
        Update = update;
    }

    public Located<ISynExpr> Source { get; }

    /// <summary>
    /// Each entry is a located label with an optional value expression.
    /// </summary>
    public IReadOnlyList<Located<SynRecordField>> Update { get; }

    public override T Interpret<T, TContext>(
        IInterpreter<T, TContext> interpreter,
        TContext context) =>
        interpreter.MapAs(context, Source, Update);
}
