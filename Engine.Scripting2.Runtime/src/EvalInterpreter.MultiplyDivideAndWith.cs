/*
 * Evaluates division, multiplication, `with` and `within` expressions by interpreting operand
 * subexpressions asynchronously and combining the resulting Values. Arithmetic operands are
 * coerced to numbers while still carrying their own source location, so a coercion error points at
 * that operand. `With` and `Within` evaluate inner expressions in a child interpreter that sees
 * the record's fields. For `with`, a record is updated at once, while a sequence gets its updates
 * applied per row through a separate interpreter.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Runtime.Lib;
using Engine.Scripting2.Syntax;
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Runtime;

internal sealed partial class EvalInterpreter : IInterpreter<ValueTask<Value>, EvalContext>, IFunctionCallContext
{
	async ValueTask<Value> IInterpreter<ValueTask<Value>, EvalContext>.Through(EvalContext context, Located<ISynExpr> left, Located<ISynExpr> right)
	{
		var leftValue = await left.Item.Interpret(this, context);
		// Here the left operand is coerced before the right is interpreted, so a non-numeric left
		// operand fails before the right side is evaluated at all.
		var leftNumber = left.Replace(leftValue).ForceCoerceToNumber();

		var rightValue = await right.Item.Interpret(this, context);
		return Value.CreateNumber(leftNumber / right.Replace(rightValue).ForceCoerceToNumber());
	}

	async ValueTask<Value> IInterpreter<ValueTask<Value>, EvalContext>.Times(EvalContext context, Located<ISynExpr> left, Located<ISynExpr> right)
	{
		var leftValue = await left.Item.Interpret(this, context);

		var rightValue = await right.Item.Interpret(this, context);
		// Unlike division, both operands are interpreted before either is coerced, so the right
		// side always runs.
		var leftNumber = left.Replace(leftValue).ForceCoerceToNumber();
		return Value.CreateNumber(leftNumber * right.Replace(rightValue).ForceCoerceToNumber());
	}

	async ValueTask<Value> IInterpreter<ValueTask<Value>, EvalContext>.With(
		EvalContext context,
		Located<ISynExpr> source,
		Maybe<string> alias,
		IReadOnlyList<Located<WithClause>> clauses)
	{
		var scopeValue = await source.Item.Interpret(this, context);

		// Single-row record: the first clause that applies produces the result.
		if (scopeValue.ToRecord().TryGetValue(out var singleRow))
		{
			// The child interpreter layers the record's fields, optionally under the alias, over
			// the current environment; it shares the bag, guard and token with this interpreter.
			var interpreter = new EvalInterpreter(
				_env.Extend(scopeValue.ToEnvironment(alias)), _universe, _modules,
				Options, _disposalBag, ContextParams, _callDepthGuard, CancellationToken);

			foreach (var clause in clauses)
			{
				if (clause.Item.Predicate.TryGetValue(out var predicate))
				{
					// Filtered: evaluate update only if predicate is true.
					var condition = (await predicate.Item.Interpret(interpreter, context)).ToBoolean();
					// The clause fires only when the converted condition is present and true.
					var fires = condition.SelectOrFalse(x => x);
					if (fires)
					{
						return Value.CreateRecord(await EvaluateUpdateToRecord(context, interpreter, singleRow, clause.Replace(clause.Item.Update)));
					}
				}
				else
				{
					// An unfiltered clause always fires and ends the search, so clause order
					// matters: for `x = -1`, clauses `where x > 0 {a=1}` then `{a=2}` yield
					// `{a=2}`.
					return Value.CreateRecord(await EvaluateUpdateToRecord(context, interpreter, singleRow, clause.Replace(clause.Item.Update)));
				}
			}

			// If no clause fired, the record is returned unchanged.
			return scopeValue;
		}

		// Sequence: the clauses are applied lazily per row by a closure interpreter
		// whose environment is frozen to the clause names.
		if (scopeValue.ToSequence().TryGetValue(out var sequence))
		{
			// Collects the labels each clause's record literal writes; the parser (Engine.Scripting2) builds no
			// other update shapes, and any other expression contributes no names.
			var clauseNames = clauses.SelectMany(clause => clause.Item.Update switch
			{
				SynRecordLiteral { Fields: var defs } => defs.Select(def => def.Item.Label.Item),
				_ => (IEnumerable<string>)[],
			});
			// For clauses `{a=1}` and `{b=2}`, the frozen names are `a` and `b`.
			var innerEnv = new RuntimeEnvironment(EvalInterpreter.FreezeEnvironment(_env, clauseNames));
			var innerInterpreter = new EvalInterpreter(
				innerEnv, _universe, _modules,
				Options, _disposalBag, ContextParams, _callDepthGuard, CancellationToken);

			var rows = GetNewWithRows(context, source.Replace(scopeValue), alias, clauses, sequence.Rows(), innerEnv, innerInterpreter);
			// The element type is left Unknown rather than derived from the clauses.
			return Value.CreateSequence(new Sequence(rows, Tau.Unknown));
		}

		// The message distinguishes a null source from any other value that is neither a record
		// nor a sequence.
		throw new ScriptException(source.Replace(
			scopeValue.IsNull()
				? "Trying to use 'with' on a null value"
				: "Trying to use 'with' on a non record and sequence"
		));
	}

	async ValueTask<Value> IInterpreter<ValueTask<Value>, EvalContext>.Within(
	EvalContext context,
	Located<ISynExpr> scope,
	Located<ISynExpr> inner)
	{
		var scopeValue = await scope.Item.Interpret(this, context);

		// Only records are accepted here; sequences, which `with` handles, are rejected.
		if (!scopeValue.IsRecord(out var record))
			throw new ScriptException(scope.Replace("Expected a record"));

		// Fields are exposed without an alias.
		var interpreter = ExtendScope(scopeValue.ToEnvironment(Maybe.None));

		return await inner.Item.Interpret(interpreter, context);
	}
}
