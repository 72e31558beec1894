/*
 * Filters the rows of a sequence by running a filter expression once per row, keeping rows where
 * it is true or, in except mode, where it is false. Both entry points use a plain index loop for
 * materialized sequences and await foreach otherwise. Both return lazy async iterators, so no
 * filtering happens until the result is enumerated. Each row is bound into the shared replaceable
 * environment just before the filter is interpreted, so rows are checked one at a time.
 */
using Engine.Scripting2.Runtime.Values;
using Engine.Scripting2.Syntax;

namespace Engine.Scripting2.Runtime;

internal static class WhereQueryHelper {
    /// <summary>
    /// Returns an async sequence of rows from <paramref name="source"/> where <paramref name="filter"/>
    /// evaluates to false. When the source is already materialized, loops directly over the list.
    /// Use this for SQL-style <c>except where</c> queries where the filter expresses what to remove.
    /// </summary>
    internal static IAsyncEnumerable<Value> ExceptWhereRows(
        EvalContext context, Sequence source, ISynExpr filter, Maybe<string> alias,
        ReplaceableEnvironment<Value> replaceableEnv, EvalInterpreter interpreter) {
        if (!source.IsMaterialized(out var rows))
            return WhereAsyncSequence(context, source.Rows(), filter, alias, replaceableEnv,
                interpreter, except: true);
        return WhereMaterializedSequence(context, rows, filter, alias, replaceableEnv,
            interpreter, except: true);
    }

    /// <summary>
    /// Returns an async sequence of rows from <paramref name="source"/> where <paramref name="filter"/>
    /// evaluates to true. When the source is already materialized, loops directly over the list.
    /// </summary>
    internal static IAsyncEnumerable<Value> WhereRows(
        EvalContext context, Sequence source, ISynExpr filter, Maybe<string> alias,
        ReplaceableEnvironment<Value> replaceableEnv, EvalInterpreter interpreter) {
        if (!source.IsMaterialized(out var rows))
            return WhereAsyncSequence(context, source.Rows(), filter, alias, replaceableEnv,
                interpreter, except: false);
        return WhereMaterializedSequence(context, rows, filter, alias, replaceableEnv,
            interpreter, except: false);
    }

    private static async IAsyncEnumerable<Value> WhereAsyncSequence(
        EvalContext context, IAsyncEnumerable<Value> source, ISynExpr filter, Maybe<string> alias,
        ReplaceableEnvironment<Value> replaceableEnv, EvalInterpreter interpreter, bool except) {
        // The predicate object is built when enumeration starts, so each enumeration gets its own,
        // though all of them write to the same replaceable environment.
        var pred = new WhereWithState(replaceableEnv, filter, interpreter, context, alias, except);
        await foreach (var row in source)
            if (await pred.PredicateAsync(row))
                yield return row;
    }

    private static async IAsyncEnumerable<Value> WhereMaterializedSequence(
        EvalContext context, IReadOnlyList<Value> source, ISynExpr filter, Maybe<string> alias,
        ReplaceableEnvironment<Value> replaceableEnv, EvalInterpreter interpreter, bool except) {
        var pred = new WhereWithState(replaceableEnv, filter, interpreter, context, alias, except);
        // Indexing the list avoids going through the async Rows enumeration for data already in
        // memory.
        for (var i = 0; i < source.Count; i++) {
            var row = source[i];
            if (await pred.PredicateAsync(row))
                yield return row;
        }
    }

    private class WhereWithState {
        private readonly Maybe<string> _aliasValue;
        private readonly EvalContext _context;
        private readonly bool _except;
        private readonly ISynExpr _filter;
        private readonly EvalInterpreter _interpreter;
        private readonly ReplaceableEnvironment<Value> _replaceableEnv;

        public WhereWithState(ReplaceableEnvironment<Value> replaceableEnv, ISynExpr filter,
            EvalInterpreter interpreter, EvalContext context, Maybe<string> aliasValue, bool except) {
            _replaceableEnv = replaceableEnv;
            _filter = filter;
            _interpreter = interpreter;
            _context = context;
            _aliasValue = aliasValue;
            _except = except;
        }

        public async ValueTask<bool> PredicateAsync(Value row) {
            // Replaces the environment the filter reads from with one built from this row and the
            // optional alias, overwriting the previous row's bindings.
            _replaceableEnv.ReplaceEnv(row.ToEnvironment(in _aliasValue));
            // A result that is not a boolean fails AsBoolean and drops the row in both modes. For
            // a boolean b, the row is kept when b is true and except is false, and when b is false
            // and except is true.
            return (await _filter.Interpret(_interpreter, _context)).AsBoolean(out var b) && b == !_except;
        }
    }
}
