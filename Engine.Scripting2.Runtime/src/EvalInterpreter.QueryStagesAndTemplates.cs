/*
 * Evaluates query pipelines, sorting, scoped bindings, string templates and type assertions for
 * the interpreter. RunQuery gets a lazy row stream from BeginQuery, then layers filtering,
 * grouping, selection, ordering, finalization and an optional distinct in that fixed order, and
 * wraps the result as a sequence. OrderBy finds sort keys by loading each row into one shared
 * replaceable environment that a child interpreter reads through. Given and Template evaluate
 * their parts in a new or the current scope and build a single value.
 */
using Engine.Scripting2.Syntax;
using Engine.Scripting2.Typing;
using Engine.Scripting2.Syntax.Types;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Runtime.Table;
using System.Collections.Immutable;
using Engine.Scripting2.Runtime.Util;
using System.Text;

namespace Engine.Scripting2.Runtime;

internal sealed partial class EvalInterpreter : IInterpreter<ValueTask<Value>, EvalContext>, IFunctionCallContext
{
    private static readonly Value EmptyString = Value.CreateText("");

    private async ValueTask<Value> RunQuery(EvalContext context, Location source, Maybe<string> sourceAlias, Maybe<Located<ISynExpr>> other, Maybe<string> otherAlias, Maybe<IReadOnlyList<Located<SynJoinOnField>>> joinOnFields, JoinOnType joinType, bool distinct, IReadOnlyList<Location> wildcards, IReadOnlyList<Located<SynFieldWithAlias>> fields, Maybe<Located<ISynExpr>> filter, IReadOnlyList<Located<SynFieldWithAlias>> groupByFields, IReadOnlyList<Located<SynOrderByField>> orderByFields, IReadOnlyList<Located<ISynExpr>> expansions, EvalInterpreter interpreter, IReadOnlyList<string> selectedFields, bool isWildcard, ImmutableHashSet<string> usedIdentifiers, Sequence seq)
    {
        // The already evaluated sequence is paired with the source's location before the stream is
        // built.
        IAsyncEnumerable<QueryRow> rows = await BeginQuery(context, source.Replace(seq), sourceAlias, other, otherAlias, joinOnFields, joinType, expansions);
        if (filter.TryGetValue(out var whereClause))
        {
            rows = QueryHelper.Filter(rows, whereClause.Item, interpreter, context);
        }
        // Grouping comes after the filter, so the where clause sees ungrouped rows;
        // usedIdentifiers.Contains is passed as a predicate.
        if (groupByFields.Count != 0)
        {
            rows = QueryHelper.GroupBy(rows, groupByFields, interpreter, usedIdentifiers.Contains, context);
        }
        // Both aliases are passed so selection can resolve names qualified by either side.
        IEnumerable<string> aliases = [.. sourceAlias.ToEnumerable(), .. otherAlias.ToEnumerable()];
        rows = QueryHelper.Select(rows, fields, wildcards.Count != 0, [.. aliases], interpreter);
        // Ordering runs after selection, so sort keys are evaluated against the selected rows.
        if (orderByFields.Count != 0)
        {
            rows = QueryHelper.OrderBy(rows, [.. orderByFields.Select(f => f.Item)], interpreter);
        }
        // For wildcard queries, projection is skipped when grouping, a join or expansions are
        // present; otherwise rows are projected to selectedFields.
        IAsyncEnumerable<Value> results = isWildcard
           ? QueryHelper.Finalize(rows,
               // If group by, a join or expansions were used, don't project, but just return the rows.
               groupByFields.Any()|| other.IsSome || expansions.Any())
           : QueryHelper.Finalize(rows, selectedFields);
        if (distinct)
        {
            results = QueryHelper.Distinct(results);
        }
        // The element type is left as Tau.Unknown rather than derived.
        return Value.CreateSequence(new Sequence(results, Tau.Unknown));
    }

    public async ValueTask<Value> OrderBy(EvalContext context, Located<ISynExpr> source, Maybe<string> sourceAlias, IReadOnlyList<Located<SynOrderByField>> fields)
    {
        var coll = (await source.Item.Interpret(this, context));
        var seq = coll.ForceToSequence(source.Location);
        var rows = seq.Rows();
        // One mutable environment serves every row; the child interpreter sees it through the
        // extended environment.
        var refRow = new ReplaceableEnvironment<Value>();
        var evalEnv = _env.Extend(refRow);
        var interpreter = new EvalInterpreter(evalEnv, _universe, _modules, Options, _disposalBag, ContextParams, _callDepthGuard, CancellationToken);
        // Each field adds a sort level via OrderByOrThenByAwait, so for [a desc, b] rows sort by a
        // descending, then by b ascending, as direction defaults to Asc.
        for (var i = 0; i < fields.Count; i++)
        {
            var f = fields[i];
            var field = f.Item;
            rows = rows.OrderByOrThenByAwait((value, _) =>
                GetValueFromExpression(context, value, field.Field, sourceAlias, refRow, interpreter),
                ValueComparer.Instance,
                field.Direction.Otherwise(SortDirection.Asc));
        }
        return Value.CreateSequence(new Sequence(rows, seq.ElementType));
    }

    private static ValueTask<Value> GetValueFromExpression(EvalContext context, Value value, ISynExpr expr, Maybe<string> alias, ReplaceableEnvironment<Value> replaceableEnvironment, EvalInterpreter interpreter)
    {
        // The row must be loaded before interpreting, because the key expression reads it from the
        // shared environment.
        replaceableEnvironment.ReplaceEnv(value.ToEnvironment(alias));
        return expr.Interpret(interpreter, context);
    }

    public ValueTask<Value> JoinOn(EvalContext context, Located<ISynExpr> source, Maybe<string> sourceAlias, Located<ISynExpr> otherSource, Maybe<string> otherAlias, IReadOnlyList<Located<SynJoinOnField>> fields, JoinOnType type)
    {
        // This form always throws, reported at the source expression's location.
        var e = "This join syntax is no longer supported.";
        throw new ScriptException(source.Replace(e));
    }

    public ValueTask<Value> Parenthesized(EvalContext context, Located<ISynExpr> inner)
    {
        return inner.Item.Interpret(this, context);
    }

    public async ValueTask<Value> Given(EvalContext context, Located<ISynExpr> inner, IReadOnlyList<Binding> bindings)
    {
        var dict = new Dictionary<string, Value>(bindings.Count);
        var env = new DictionaryEnvironment<Value>(dict);
        var subinterpreter = ExtendScope(env);
        // Bindings run from last to first with the sub-interpreter, so for [x, y], y is bound
        // first and x's expression can use it; a repeated name keeps the earlier-listed value.
        for (var i = bindings.Count - 1; i >= 0; i--)
        {
            var f = bindings[i];
            var value = await f.Value.Item.Interpret(subinterpreter, context);
            dict[f.Name.Item] = value;
        }
        return await inner.Item.Interpret(subinterpreter, context);
    }

    public async ValueTask<Value> Template(EvalContext context, IReadOnlyList<ITemplateSegment> segments)
    {
        var builder = new StringBuilder();
        foreach (var expr in segments)
        {
            if (expr.ToExprSegment().TryGetValue(out var es))
            {
                // Values with no text form add nothing rather than failing.
                builder.Append((await es.Item.Interpret(this, context)).ToText().Otherwise(""));
            }
            if (expr.ToStringSegment().TryGetValue(out var ss))
            {
                builder.Append(ss);
            }
        }
        return Value.CreateText(builder.ToString());
    }

    public ValueTask<Value> TypeAssertion(EvalContext context, Located<ISynExpr> expression, Located<TypeExpression> typeExpression, string message)
    {
        // Only the expression is evaluated; typeExpression and message play no part at runtime.
        return expression.Item.Interpret(this, context);
    }

    /// <summary>
    /// Both helpers resolve type syntax against this interpreter's universe and modules.
    /// </summary>
    private TypeResult ResolveTypeApplication(Located<TypeApplication> t) => t.Item.ToRuntimeTypeResult(_universe, _modules);
    private TypeResult ResolveTypeExpression(Located<TypeExpression> a) => a.Item.ToRuntimeTypeResult(_universe, _modules);
}
