/*
 * Evaluates a short-circuiting AND, picks the first matching CASE branch, and builds a query's row
 * source from a sequence, optional expansions and an optional second sequence joined to it. Each
 * subexpression is interpreted in order against the shared context, and every condition is forced
 * to a boolean.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Runtime.Table;
using Engine.Scripting2.Syntax;

namespace Engine.Scripting2.Runtime;

internal sealed partial class EvalInterpreter
	: IInterpreter<ValueTask<Value>, EvalContext>, IFunctionCallContext
{
	// Boolean logic (AND): the right side is only evaluated when the left side holds
	public async ValueTask<Value> And(EvalContext context, Located<ISynExpr> left, Located<ISynExpr> right)
	{
		var leftValue = await left.Item.Interpret(this, context);

		if (!left.Replace(leftValue).ForceCoerceToBoolean())
			return Value.False;

		var rightValue = await right.Item.Interpret(this, context);

		return Value.CreateBoolean(right.Replace(rightValue).ForceCoerceToBoolean());
	}

	private async ValueTask<IAsyncEnumerable<QueryRow>> BeginQuery(EvalContext context, Located<Sequence> source,
		Maybe<string> sourceAlias, Maybe<Located<ISynExpr>> other, Maybe<string> otherAlias,
		Maybe<IReadOnlyList<Located<SynJoinOnField>>> joinOnFields, JoinOnType joinType,
		IReadOnlyList<Located<ISynExpr>> expansions)
	{
		var sequence = source.Item;
		var rows = sequence.Rows();

		foreach (var expansion in expansions)
			rows = QueryHelper.Expand(rows, expansion, expansion.Item.ToImplicitName().Otherwise("_"), this, context);

		// The expanded rows are rewrapped with the original element type before the source alias
		// is attached.
		sequence = new Sequence(rows, sequence.ElementType);
		var left = source.Replace(new AliasedSequence(sequence, sourceAlias));

		// Without a second source, only the aliased left rows are returned, and the join fields
		// and join type are ignored.
		if (!other.TryGetValue(out var otherExpression))
			return QueryHelper.ToQueryRows(left);

		var otherValue = await otherExpression.Item.Interpret(this, context);
		var otherSequence = otherValue.ForceToSequence(otherExpression.Location);
		var right = source.Replace(new AliasedSequence(otherSequence, otherAlias));

		// Absent join fields become an empty array.
		return QueryHelper.ToQueryRows(left, right, joinType, joinOnFields.SelectOrEmpty(x => x).ToArray());
	}

	public async ValueTask<Value> Case(EvalContext context, IReadOnlyList<Located<SynCase>> cases, Located<ISynExpr> defaultCase)
	{
		// Branches are tried in order, and later conditions are never evaluated once one holds.
		foreach (var @case in cases.Select(c => c.Item))
		{
			var condition = await @case.Condition.Item.Interpret(this, context);
			if (!@case.Condition.Replace(condition).ForceCoerceToBoolean())
				continue;

			return await @case.Result.Item.Interpret(this, context);
		}

		// The default is evaluated only when no condition held, including when the case list is
		// empty.
		var defaultValue = await defaultCase.Item.Interpret(this, context);

		return defaultValue;
	}
}
