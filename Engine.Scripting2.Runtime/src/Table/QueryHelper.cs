/*
 * Turns aliased sequences and joins into query rows, then groups, filters, projects, orders,
 * deduplicates and finally turns rows into record values. Each QueryRow pairs an environment of
 * bound names with the labels that decide which fields a finalized record gets. Grouping,
 * filtering, selection and ordering all point a ReplaceableEnvironment at the current row before
 * evaluating expressions through an interpreter whose fallback scope is AllNullEnvironment. That
 * environment is shared mutable state, so each evaluation must finish before the next row's
 * environment is installed.
 */
using System.Collections.Frozen;
using System.Collections.Immutable;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Runtime.Util;
using Engine.Scripting2.Syntax;
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Runtime.Table;

internal static class QueryHelper
{
    /// <summary>
    /// Labels come from the row's own record labels when the row is a record; otherwise the alias
    /// is the only label, and with no alias the row has no labels.
    /// </summary>
    public static IAsyncEnumerable<QueryRow> ToQueryRows(this Located<AliasedSequence> sequence)
    {
        return sequence.Item.Sequence.Rows()
            .Select(t =>
            {
                var env = t.ToEnvironment(sequence.Item.Alias);
                var knownLabels = t.ToRecord().TryGetValue(out var rec)
                    ? rec.Labels
                    : sequence.Item.Alias.SelectOrEmpty(x => x.Yield());
                return new QueryRow(env, knownLabels);
            });
    }

    public static IAsyncEnumerable<QueryRow> ToQueryRows(
        Located<AliasedSequence> left,
        Located<AliasedSequence> right,
        JoinOnType joinType,
        IReadOnlyList<Located<SynJoinOnField>> joinConditions)
    {
        // A right join is run as a left join with the sides swapped, so the right side's names and
        // labels come first in the resulting rows.
        if (joinType == JoinOnType.Right)
        {
            return ToQueryRows(
                right,
                left,
                JoinOnType.Left,
                joinConditions);
        }

        // Left and outer strategies yield Maybe values for a missing side, and ReplaceWithNull
        // pads those with Value.Null. An aliased side contributes only its alias as a label; an
        // unaliased side contributes its record labels, which are empty for a non-record such as a
        // Null pad.
        var pairs = (joinType switch
            {
                JoinOnType.Inner => JoinStrategyFactory.Inner(left.Item, right.Item)
                    .InnerJoin(in left, in right, joinConditions),

                JoinOnType.Left => JoinStrategyFactory.Left(left.Item, right.Item)
                    .LeftJoin(in left, in right, joinConditions)
                    .Select(tuple => ReplaceWithNull(tuple)),

                _ => JoinStrategyFactory.Outer(left.Item, right.Item)
                    .OuterJoin(in left, in right, joinConditions)
                    .Select(tuple => ReplaceWithNull(tuple))
            })
            .Select(pair => (pair, env: ToEnvironment(pair.Item1, pair.Item2, left.Item.Alias, right.Item.Alias)))
            .Select(t => (t, leftLabels: left.Item.Alias.TryGetValue(out var alias)
                ? alias.Yield()
                : t.pair.Item1.ToRecord().SelectOrEmpty(r => r.Labels)))
            .Select(t => (t, rightLabels: right.Item.Alias.TryGetValue(out var alias)
                ? alias.Yield()
                : t.t.pair.Item2.ToRecord().SelectOrEmpty(r => r.Labels)));

        // The tuples are nested by the chained Selects, hence t.t.t.env; labels are the left
        // side's followed by the right side's.
        return pairs.Select(t => new QueryRow(t.t.t.env, t.t.leftLabels.Concat(t.rightLabels)));
    }

    /// <summary>
    /// The left row's environment is extended with the right row's, each built with its own
    /// optional alias.
    /// </summary>
    private static IEnvironment<Value> ToEnvironment(Value left, Value right, in Maybe<string> leftAlias, in Maybe<string> rightAlias)
    {
        return left.ToEnvironment(leftAlias).Extend(right.ToEnvironment(rightAlias));
    }

    /// <summary>
    /// Overload for outer joins, where either side may be missing.
    /// </summary>
    private static (Value, Value) ReplaceWithNull((Maybe<Value> left, Maybe<Value> right) tuple)
    {
        return (tuple.left.Otherwise(Value.Null), tuple.right.Otherwise(Value.Null));
    }

    /// <summary>
    /// Overload for left joins, where only the right side may be missing.
    /// </summary>
    private static (Value, Value) ReplaceWithNull((Value left, Maybe<Value> right) tuple)
    {
        return (tuple.left, tuple.right.Otherwise(Value.Null));
    }


    /// <summary>
    /// For each record value, calls the function produced by the expansion expression and adds its
    /// result under label; non-record values are skipped silently. The expression is re-evaluated
    /// once per value.
    /// </summary>
    public static async IAsyncEnumerable<Value> Expand(
        IAsyncEnumerable<Value> values,
        Located<ISynExpr> expansion,
        string label,
        EvalInterpreter interpreter,
        EvalContext context)
    {
        await foreach (var value in values)
        {
            if (!value.ToRecord().TryGetValue(out var record))
            {
                continue;
            }

            // A non-function expansion stops the whole stream with a ScriptException carrying the
            // expansion's location.
            if (!(await expansion.Item.Interpret(interpreter, context)).ToFunction().TryGetValue(out var function))
            {
                throw new ScriptException(expansion.Replace("Expansion expression is not a function"));
            }

            var second = await function.Call(value, interpreter);

            // ImmutableDictionary.Add throws if label already exists with a different value.
            yield return Value.CreateRecord(
                new Record(record.ToDictionary().ToImmutableDictionary().Add(label, second)));
        }
    }

    public static IAsyncEnumerable<QueryRow> GroupBy(
        this IAsyncEnumerable<QueryRow> input,
        IReadOnlyList<Located<SynFieldWithAlias>> locatedGroups,
        EvalInterpreter interpreter,
        Func<string, bool> shouldReturnBottomValues,
        EvalContext context)
    {
        var groups = locatedGroups.Select(lg => lg.Item);
        // A group is named by its alias, else by its implicit name, which may be absent.
        var groupNames = groups.Select(g => g.Alias.TryGetValue(out var alias)
            ? alias
            : g.Expression.ToImplicitName());

        // Only named groups get an entry, but indexes keep their original positions. With groups
        // `a` and an unnamed expression, the map is {a: 0} and the key's second value is
        // unreachable by name.
        var groupNameMap = groupNames
            .Select((name, index) => (name, index))
            .Where(n => n.name.TryGetValue(out _))
            .ToFrozenDictionary(n => n.name.Otherwise(string.Empty), n => n.index);

        var replaceableEnv = new ReplaceableEnvironment<Value>();
        var rowInterpreter = interpreter.ExtendScopeAndWithFallbackScope(replaceableEnv, AllNullEnvironment.Instance);

        // The grouping key is the list of group-expression values for a row, compared element-wise
        // by ValueListComparer.
        return input.GroupBy(async (e, _) =>
            {
                // The row's environment must be installed before the key expressions run, because
                // rowInterpreter resolves names through replaceableEnv.
                replaceableEnv.ReplaceEnv(e.Environment);
                return await groups.ToAsyncEnumerable()
                    .SelectAwaitWithoutCancellation(b => b.Expression.Interpret(rowInterpreter, context))
                    .ToListAsync(rowInterpreter.CancellationToken);
            }, ValueListComparer.Instance)
            .Select(g => new QueryRow(
                    new TransposingEnvironment<Value>(g.Select(r => r.Environment).ToList(),
                        vs => Value.CreateSequence(new Sequence(vs.ToAsyncEnumerable(), Tau.Unknown)),
                        shouldReturnBottomValues,
                        Value.Null)
                        .Extend(new DictionaryEnvironment<Value>(new PositionalDictionary<string, Value>(g.Key,
                            groupNameMap), true)),
                    g.SelectMany((r, _) => r.KnownLabels)
                        .Concat(groupNameMap.Keys)
                        .Distinct()
                        .ToList()
                )
            );
    }

    /// <summary>
    /// Keeps rows whose predicate coerces to true, preserving input order.
    /// </summary>
    public static async IAsyncEnumerable<QueryRow> Filter(
        IAsyncEnumerable<QueryRow> input,
        ISynExpr predicate,
        EvalInterpreter interpreter,
        EvalContext context)
    {
        var replaceableEnv = new ReplaceableEnvironment<Value>();
        var rowInterpreter = interpreter.ExtendScopeAndWithFallbackScope(replaceableEnv, AllNullEnvironment.Instance);

        var withState = new WhereWithState(replaceableEnv, predicate, rowInterpreter, context);

        await foreach (var row in input)
        {
            if (await withState.PredicateAsync(row))
            {
                yield return row;
            }
        }
    }

    /// <summary>
    /// Holds the shared environment so that every predicate call evaluates against the row just
    /// installed.
    /// </summary>
    private class WhereWithState(
        ReplaceableEnvironment<Value> replaceableEnv,
        ISynExpr predicate,
        EvalInterpreter interpreter,
        EvalContext context)
    {
        public async ValueTask<bool> PredicateAsync(QueryRow row)
        {
            replaceableEnv.ReplaceEnv(row.Environment);
            // The row passes only when coercion succeeds and the boolean is true, so a non-boolean
            // predicate value does not keep the row.
            return Coerce.AsBoolean(await predicate.Interpret(interpreter, context), out var result) & result;
        }
    }

    /// <summary>
    /// If alias is bound, the bound value's own fields are layered on top without an alias. This
    /// lets a wildcard reach them directly; an unbound alias leaves the environment unchanged.
    /// </summary>
    private static IEnvironment<Value> ExpandAlias(IEnvironment<Value> environment, string alias)
    {
        return !environment.Get(alias).TryGetValue(out var value)
            ? environment
            : environment.Extend(value.ToEnvironment(Maybe.None));
    }

    public static async IAsyncEnumerable<QueryRow> Select(
        IAsyncEnumerable<QueryRow> input,
        IReadOnlyList<Located<SynFieldWithAlias>> selections,
        bool wildcard,
        IReadOnlyList<string> aliases,
        EvalInterpreter interpreter)
    {
        // A repeated selection name keeps the last index. For selections `x, x`, the map is {x:
        // 1}.
        var indexMap = new Dictionary<string, int>(selections.Count);

        for (var i = 0; i < selections.Count; i++)
        {
            indexMap[SelectHelper.GetSelectionName(selections[i])] = i;
        }

        var replaceableEnv = new ReplaceableEnvironment<Value>();
        var rowInterpreter = interpreter.ExtendScopeAndWithFallbackScope(replaceableEnv, AllNullEnvironment.Instance);

        await foreach (var row in input)
        {
            replaceableEnv.ReplaceEnv(row.Environment);

            var values = new Value[selections.Count];

            for (var i = 0; i < selections.Count; i++)
            {
                // Selections are evaluated in order against the shared environment.
                values[i] = await selections[i].Item.Expression.Interpret(rowInterpreter, EvalContext.Instance);
            }

            var env = row.Environment;

            if (wildcard)
            {
                // Aliases are expanded left to right, each layered over the previous result.
                env = aliases.Aggregate(env, ExpandAlias);
            }

            // With no selections the environment passes through unchanged. Without a wildcard only
            // the selection names become labels. With a wildcard the row's labels come first, and
            // duplicates are removed later by GetRowRecord.
            yield return new QueryRow(
                selections.Count == 0
                    ? env
                    : env.Extend(new DictionaryEnvironment<Value>(new PositionalDictionary<string, Value>(values, indexMap), false)),
                !wildcard ? indexMap.Keys : row.KnownLabels.Concat(indexMap.Keys));
        }
    }

    public static IAsyncEnumerable<QueryRow> OrderBy(
        IAsyncEnumerable<QueryRow> input,
        IReadOnlyList<SynOrderByField> fields,
        EvalInterpreter interpreter)
    {
        var replaceableEnv = new ReplaceableEnvironment<Value>();

        var rowInterpreter = interpreter.ExtendScopeAndWithFallbackScope(replaceableEnv, AllNullEnvironment.Instance);

        if (fields.Count == 1)
        {
            var innerField = fields[0];
            // A missing direction means ascending. A single field is sorted by its bare value
            // rather than a one-element array.
            var comparer = new QueryRowSingleColumnOrderByComparer(!innerField.Direction.TryGetValue(out var dir) || dir is SortDirection.Asc);
            return input.OrderBy((row, _) =>
                {
                    replaceableEnv.ReplaceEnv(row.Environment);
                    return innerField.Field.Interpret(rowInterpreter, EvalContext.Instance);
                }, comparer);
        }

        // Selectors ignore their argument and read the shared environment, so callers must install
        // the row first.
        var fieldAccessors = fields.Select(f => (
                selector: (Func<QueryRow, ValueTask<Value>>)((_) => f.Field.Interpret(rowInterpreter, EvalContext.Instance)),
                ascending: !f.Direction.TryGetValue(out var dir) || dir is SortDirection.Asc))
            .ToArray();
        
        var pooledComparer = new QueryRowOrderByComparer(fieldAccessors);
        // The sort key is the array of field values in field order, compared field by field by
        // QueryRowOrderByComparer.
        return input.OrderBy(async (row, _) =>
            {
                replaceableEnv.ReplaceEnv(row.Environment);

                var values = new Value[fieldAccessors.Length];

                for (var i = 0; i < fieldAccessors.Length; i++)
                {
                    values[i] = await fieldAccessors[i].selector(row);
                }

                return values;
            },
            pooledComparer);
    }

    /// <summary>
    /// Emits the first occurrence of each value in input order. Values are bucketed by asynchronous
    /// hash and then compared for equality within a bucket, so hash collisions are handled. Every
    /// distinct value stays in memory.
    /// </summary>
    public static async IAsyncEnumerable<Value> Distinct(IAsyncEnumerable<Value> values)
    {
        var seen = new Dictionary<int, List<Value>>();

        await foreach (var value in values)
        {
            var hash = await ValueHash.GetHashAsync(value);

            if (seen.TryGetValue(hash, out var list))
            {
                var found = false;

                foreach (var candidate in list)
                {
                    if (await ValueComparer.EqualsAwait(value, candidate))
                    {
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    list.Add(value);
                    yield return value;
                }
            }
            else
            {
                seen.Add(hash, [value]);
                yield return value;
            }
        }
    }


    public static async IAsyncEnumerable<Value> Finalize(
        IAsyncEnumerable<QueryRow> input,
        IReadOnlyList<string> fields)
    {
        // Maps each requested field name to its position in the output record.
        var fieldsIndexMap = fields.Select((name, index) => (name, index))
            .ToFrozenDictionary(t => t.name, t => t.index);

        await foreach (var row in input)
        {
            var values = fields.Choose(row.Environment.Get).ToArray();

            // If fewer values are obtained than fields requested, the stream stops with an
            // exception rather than producing a partial record.
            if (values.Length != fields.Count)
            {
                throw new InvalidOperationException("Missing field");
            }

            yield return Value.CreateRecord(new Record(new PositionalDictionary<string, Value>(values, fieldsIndexMap)));
        }
    }

    public static async IAsyncEnumerable<Value> Finalize(
        this IAsyncEnumerable<QueryRow> input,
        bool isExpanded)
    {
        // One set is reused for every row and cleared per row, so rows must be consumed one at a
        // time.
        var labelSet = new HashSet<string>();

        await foreach (var row in input)
        {
            yield return GetRowRecord(in row, labelSet);
        }
    }

    private static Value GetRowRecord(in QueryRow row, HashSet<string> labelSet)
    {
        // The capacity hint is the previous row's distinct label count, because the set is cleared
        // only after this line.
        var dict = new Dictionary<string, Value>(labelSet.Count);

        labelSet.Clear();

        foreach (var name in row.KnownLabels)
        {
            // The first occurrence of a label wins. Labels [a, b, a] give a record with fields a
            // and b, and a label not bound in the environment becomes Null.
            if (!labelSet.Add(name))
            {
                continue;
            }

            dict[name] = row.Environment.Get(name).Otherwise(Value.Null);
        }

        return Value.CreateRecord(new Record(dict));
    }
}
