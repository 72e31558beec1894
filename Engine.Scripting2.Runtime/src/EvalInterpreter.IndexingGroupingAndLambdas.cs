using Engine.Scripting2.Parsing;
using Engine.Scripting2.Runtime.Table;
using Engine.Scripting2.Runtime.Util;
using Engine.Scripting2.Runtime.Values;
using Engine.Scripting2.Syntax;
using Engine.Scripting2.Syntax.Programs;
using Engine.Scripting2.Typing;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Text.Json;

namespace Engine.Scripting2.Runtime
{
    internal sealed partial class EvalInterpreter : IInterpreter<ValueTask<Value>, EvalContext>, IFunctionCallContext
    {
    /// <summary>
    /// The first clause whose predicate is true, or the first clause without a predicate, decides
    /// the update; later clauses are not evaluated. If none applies, the row value is returned
    /// unchanged.
    /// </summary>
    private static async ValueTask<Value> EvaluateWithClauses(IReadOnlyList<Located<Syntax.WithClause>> clauses, EvalInterpreter rowInterpreter, EvalContext context, Record rowRecord, Value value)
    {
        foreach (var clause in clauses)
        {
            if (clause.Item.Predicate.TryGetValue(out var predicate))
            {
                // A predicate that does not produce a boolean counts as false, so the clause is
                // skipped rather than failing.
                if ((await predicate.Item.Interpret(rowInterpreter, context)).ToBoolean().SelectOrFalse(x => x))
                {
                    return Value.CreateRecord(await EvaluateUpdateToRecord(context, rowInterpreter, rowRecord, clause.Replace(clause.Item.Update)));
                }
            }
            else
            {
                return Value.CreateRecord(await EvaluateUpdateToRecord(context, rowInterpreter, rowRecord, clause.Replace(clause.Item.Update)));
            }
        }

        return value;
    }

#if false // not an interface member; its MatchVisitor exists nowhere. "has" is answered by Has (EvalInterpreter.Has.cs)
    async ValueTask<Value> IInterpreter<ValueTask<Value>, EvalContext>.CountQuery(Located<string> label, Located<ISynExpr> container, EvalContext context)
    {
        var v = (await container.Item.Interpret(this, context)).ToRecord();

        // The result is false when the container is not a record; an empty record yields true
        // because All holds vacuously.
        return Value.CreateBoolean(v.SelectOrFalse(x => x.All((key, value) => value.Visit(valueVisitor: new MatchVisitor(), args: (label.Item, context)))));
    }
#endif

    async ValueTask<Value> IInterpreter<ValueTask<Value>, EvalContext>.Indexer(EvalContext context, Located<ISynExpr> sequenceExpression, Located<ISynExpr> indexExpression)
    {
        var value = await sequenceExpression.Item.Interpret(this, context);

        var rawIndex = (await indexExpression.Item.Interpret(this, context)).ForceCoerceToNumber(indexExpression.Location);

        if (Coerce.AsText(value, out var str))
        {
            // The coerced number is truncated toward zero by the cast, so 1.9 reads the character
            // at 1 and -0.5 reads index 0.
            var index = (int)rawIndex;

            if (index < 0)
            {
                // Negative indexes count from the end of the text: with "abc", index -1 becomes 3
                // + -1 = 2 and yields "c".
                index = str.Length + index;
            }

            // An index still out of range after the adjustment yields empty text instead of an
            // error, unlike sequences, which throw below.
            if (index < 0 || index >= str.Length)
            {
                return Value.CreateText("");
            }

            return Value.CreateText(str[index].ToString());
        }

        var sequence = value.ForceToSequence(sequenceExpression.Location);

        var result = await sequence.Nth((int)rawIndex);

        if (result.TryGetValue(out var foundValue))
        {
            return foundValue;
        }
        else
        {
            // Counting the sequence happens only on the failure path, so an in-range index never
            // pays for a full enumeration.
            var count = await sequence.Count();
            throw new ScriptException(indexExpression.Replace(string.Format("The index {0} is out of bounds for sequence with count {1}.", rawIndex, count)));
        }
    }

    async ValueTask<Value> IInterpreter<ValueTask<Value>, EvalContext>.GroupBy(EvalContext context, Located<ISynExpr> source, Maybe<string> sourceAlias, IReadOnlyList<Located<SynFieldWithAlias>> fields)
    {
        var value = (await source.Item.Interpret(this, context));

        if (value.ToSequence().TryGetValue(out var seq))
        {
            // The source expression is included so the frozen environment also captures the names
            // it refers to, alongside those used by the field expressions.
            var fieldExpressions = fields.Select(f => f.Item.Expression).And(source.Item);
            var frozenEnv = this.FreezeEnvironment(fieldExpressions);
            var withInterpreter = this.ExtendScope(frozenEnv);
            return Value.CreateSequence(new Sequence(source.Replace(new AliasedSequence(seq, sourceAlias)).ToQueryRows().GroupBy(fields, withInterpreter, _ => true, context).Finalize(true), Tau.Unknown));
        }
        else
        {
            // A source that is not a sequence produces null rather than an error.
            return Value.Null;
        }
    }

    async ValueTask<Value> IInterpreter<ValueTask<Value>, EvalContext>.Lambda(EvalContext context, Located<IReadOnlyList<Located<SynFunctionArgument>>> arguments, IReadOnlyList<Located<string>> typeArguments, bool isSelfFunction, Syntax.Programs.Program body)
    {
        var signature = this.CreateSignature(arguments.Item, typeArguments, isSelfFunction: isSelfFunction);

        // Defaults are kept one per argument in declaration order, with null marking an argument
        // that has no default, so positions line up with the signature.
        var defaults = new List<Value>(arguments.Item.Count);

        for (int index = 0; index < arguments.Item.Count; index++)
        {
            if (arguments.Item[index].Item.DefaultValue.TryGetValue(out var defaultExpr))
            {
                // Default expressions are evaluated once here, when the function value is created,
                // not on each call.
                defaults.Add(await defaultExpr.Item.Interpret(this, context));
            }
            else
            {
                defaults.Add(Value.Null);
            }
        }

        return new Runtime.Values.FunctionValue(new Hybrid.HybridFunctionImplementation(arguments.Replace(signature), defaults, body, context: this));
    }

    private async IAsyncEnumerable<Value> UpdateRows(IEnvironment<Value> frozenEnv, Located<Sequence> seq, ISynExpr update, EvalContext context)
    {
        var rowEnvironment = new RuntimeEnvironment(frozenEnv);
        var rowInterpreter = new EvalInterpreter(rowEnvironment, _universe, _modules, Options, _disposalBag, ContextParams, _callDepthGuard, CancellationToken);

        // A single environment is reused across rows; each record row overwrites its fields, and a
        // row that is not a record leaves the previous row's values in place.
        await foreach (var row in seq.Item.Rows().WithCancellation(CancellationToken))
        {
            if (row.ToRecord().TryGetValue(out var record))
            {
                rowEnvironment.OverwriteFromRecord(record);
            }

            yield return await update.Interpret(rowInterpreter, context);
        }
    }
}
}
