/*
 * Node that groups a source expression by a list of field selections, each with an optional alias,
 * under an optional alias for the source. Interpret passes all of these to the interpreter's
 * GroupBy, and MapChildren rewrites the source and every field expression.
 */
using Engine.Scripting2.Parsing;

namespace Engine.Scripting2.Syntax;

internal sealed class SynGroupBy(Located<ISynExpr> source, Maybe<string> alias, IReadOnlyList<Located<SynFieldWithAlias>> fields) : SynExpr
{
    public Located<ISynExpr> Source { get; } = source;

    public Maybe<string> Alias { get; } = alias;
    public IReadOnlyList<Located<SynFieldWithAlias>> Fields { get; } = fields;

    public override T Interpret<T, TContext>(IInterpreter<T, TContext> interpreter, TContext context) =>
        interpreter.GroupBy(context, Source, Alias, Fields);

    /// <summary>
    /// The source is mapped before the fields, and the fields in list order. Each field keeps its
    /// own location through Replace, but its expression reaches f as non-located because of
    /// MapExpression. Both aliases pass through unchanged.
    /// </summary>
    public override async ValueTask<ISynExpr> MapChildren(Func<Located<ISynExpr>, ValueTask<Located<ISynExpr>>> f) =>
        new SynGroupBy(
            await f(Source),
            Alias,
            await Fields
                .ToAsyncEnumerable()
                .SelectAwaitWithoutCancellation(async fld => fld.Replace(await fld.Item.MapExpression(f)))
                .ToListAsync());
}
