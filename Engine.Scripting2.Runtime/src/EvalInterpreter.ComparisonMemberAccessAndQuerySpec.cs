/*
 * Evaluates comparisons, function composition and member access, and builds a record describing a
 * query from a parsed selection. ComparePrimitives and Composition evaluate both operands eagerly,
 * left first. Dot resolves module names before evaluating the container, then reads a record
 * member or projects the member across a sequence's rows. CreateQuerySpec turns fields, grouping,
 * ordering and expansions into text and record values, recursing for nested expansions and
 * widening the row type as it goes. The filter is translated last, so it sees every alias and
 * expansion added to the row type.
 */
using System.Collections.Immutable;
using System.Dynamic;
using System.Net.Http.Json;
using System.Web;

using Engine.Scripting2.Parsing;
using Engine.Scripting2.Runtime.Translation;
using Engine.Scripting2.Runtime.Util;
using Engine.Scripting2.Runtime.Values;
using Engine.Scripting2.Syntax;
using Engine.Scripting2.Typing;

using Microsoft.Extensions.Http;

using Jeffijoe.MessageFormat;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Diagnostics.CodeAnalysis;

namespace Engine.Scripting2.Runtime;

sealed partial class EvalInterpreter : IInterpreter<ValueTask<Value>, EvalContext>, IFunctionCallContext {

	/// <summary>
	/// Returns negative, zero or positive. Null sorts before any non-null value, so left null
	/// against right 5 gives -1. Otherwise the kind of the left value decides how the right value
	/// is coerced.
	/// </summary>
	private async ValueTask<int> ComparePrimitives(
		EvalContext context,
		Located<ISynExpr> left,
		Located<ISynExpr> right
	) {
		var leftValue = await left.Item.Interpret(this, context);
		var rightValue = await right.Item.Interpret(this, context);

		// we want to evaluate lazily so we can e.g. do lazy sequence traversal until we find a mismatch
		// but presently this API demands only the comparison value

		if (leftValue == Value.Null && rightValue == Value.Null) {
			return 0;
		} else if (leftValue == Value.Null) {
			return -1;
		} else if (rightValue == Value.Null) {
			return 1;
		} else if (leftValue.IsNumber(out var leftNumber)) {
			// Replace pairs rightValue with the right operand's location before coercing it.
			return leftNumber.CompareTo(right.Replace(ref rightValue).ForceCoerceToNumber());
		} else if (leftValue.IsBoolean(out var leftBoolean)) {
			return leftBoolean.CompareTo(right.Replace(ref rightValue).ForceCoerceToBoolean());
		} else if (leftValue.IsText(out var leftText)) {
			// Uses the current culture, so text ordering can change with the thread's culture
			// settings.
			return string.Compare(leftText, right.Replace(ref rightValue).ForceCoerceToText(), StringComparison.CurrentCulture);
		} else if (leftValue.IsDateTime(out var leftDateTime)) {
			return leftDateTime.CompareTo(right.Replace(ref rightValue).ForceCoerceToDateTime());
		} else {
			// Any other left kind, such as a record, yields -1 even when both sides are equal.
			return -1;
		}
	}

	async ValueTask<Value> IInterpreter<ValueTask<Value>, EvalContext>.Composition(
		EvalContext context,
		Located<ISynExpr> left,
		Located<ISynExpr> right
	) {
		var leftValue = await left.Item.Interpret(this, context);
		var rightValue = await right.Item.Interpret(this, context);

		// The && stops early, so the right value is only converted when the left one is a
		// function. The error below spans both operands.
		if (leftValue.ToFunction().TryGetValue(out var lf) && rightValue.ToFunction().TryGetValue(out var rf)) {
			return new Values.FunctionValue(new CompositionFunctionImplementation(lf, rf));
		} else {
			var location = Located.Union(left, right);
			var message = "Not a function.";
			throw new ScriptException(location.Replace(ref message));
		}
	}

	public async ValueTask<Value> Dot(
		EvalContext context,
		Located<ISynExpr> container,
		Located<Maybe<string>> member,
		Located<Unit> dotCharacter
	) {
		// Covers input like "a." with no name after the dot; the error points at the member
		// position.
		if (!member.Item.TryGetValue(out var memberName)) {
			var missingMessage = "missing a member name";
			throw new ScriptException(member.Replace(ref missingMessage));
		}

		// First check if it's a module.
		if (this.GetModule(in container).TryGetValue(out var module)) {
			return module.Environment.Get(memberName).Otherwise(() => {
				var moduleMessage = $"Unknown member '{memberName}'";
				throw new ScriptException(member.Replace(ref moduleMessage));
			});
		}

		var containerValue = await container.Item.Interpret(this, context);

		// A null container yields null rather than an error, so a chain on a null value stays
		// null.
		if (ValueExtensions.IsNull(containerValue)) {
			return Value.Null;
		} else if (containerValue.ToRecord().TryGetValue(out var record)) {

			// A record without this member falls through to the unknown-member error below.
			if (record.Member(memberName).TryGetValue(out var memberValue)) {
				return memberValue;
			}

		} else if (containerValue.ToSequence().TryGetValue(out var sequence)) {

			// Keeps only rows that are records and have the member. Other rows are dropped, so the
			// result can be shorter than the source.
			return Value.CreateSequence(new Sequence(
				sequence
					.Rows()
					.Choose(v => v.ToRecord())
					.Choose(r => r.Member(memberName)),
				Tau.Unknown
			));
		}

		var unknownMessage = $"Unknown member '{member.Item}'";
		throw new ScriptException(member.Replace(ref unknownMessage));
	}

	/// <summary>
	/// Parameters mirror the parts of a selection expression. alias names the row when the
	/// selection binds one. Nested calls pass none.
	/// </summary>
	async ValueTask<Value> CreateQuerySpec(
		EvalContext context,
		IReadOnlyList<Located<SynFieldWithAlias>> fields,
		Maybe<Located<ISynExpr>> filter,
		IReadOnlyList<Located<SynFieldWithAlias>> groupByFields,
		IReadOnlyList<Located<SynOrderByField>> orderByFields,
		IReadOnlyList<Located<ISynExpr>> expansions,
		Record translation,
		IComplexContents rowType,
		Maybe<string> alias
	) {
		// Fields whose expression has no implicit name are left out of selections.
		var fieldExprs = fields.Choose(f =>
			ToImplicitNameStrippingAlias(f.Item.Expression)
		).Select(Value.CreateText).ToArray();

		var selections = Value.CreateSequence(new Sequence(
			fieldExprs.ToArray(),
			Tau.Text
		));

		var selectedFields = fields.Choose(f =>
			SelectionExpression.TryCreate(f.Item, alias)
		);

		var selection = Value.CreateSequence(new Sequence(
			selectedFields.Select(ToSelectionRecord).ToArray(),
			Tau.Unknown
		));

		// Each alias is added to the row type as an unknown primitive, so the filter can refer to
		// it.
		rowType = selectedFields.Choose(s => s.Alias).Aggregate(
			rowType,
			(acc, sel) => acc.ExtendWith(sel, Tau.UnknownPrimitive)
		);

		var groupBy = groupByFields.Choose(gf =>
			ToImplicitNameStrippingAlias(gf.Item.Expression)
		).Select(Value.CreateText);

		var groupByValue = Value.CreateSequence(new Sequence(
			groupBy.ToArray(),
			Tau.Text
		));

		// An order field with no implicit name becomes "Field". A missing direction counts as
		// ascending.
		var orderFieldValues = orderByFields.Select(r => new Dictionary<string, Value>() {
			{ "field", Value.CreateText(ToImplicitNameStrippingAlias(r.Item.Field).Otherwise("Field")) },
			{ "descending", Value.CreateBoolean(r.Item.Direction.SelectOrFalse(d => d == SortDirection.Desc)) },
		}).Select(d => Value.CreateRecord(new Record(d))).ToArray();

		var orderBy = Value.CreateSequence(new Sequence(
			orderFieldValues,
			Tau.Text
		));

		var expansionValues = new List<Value>();

		foreach (var expansion in expansions) {
			var (expansionName, expansionType) = await this.ExpansionRowType(expansion, context, alias);

			MemberPath path = default;
			Located<ISynExpr> source = default;
			IReadOnlyList<Located<SynFieldWithAlias>> subFields = default;
			Maybe<Located<ISynExpr>> subFilter = default;
			IReadOnlyList<Located<SynFieldWithAlias>> subGroupByFields = default;
			IReadOnlyList<Located<SynOrderByField>> subOrderByFields = default;
			IReadOnlyList<Located<ISynExpr>> subExpansions = default;

			// A bare member path expands the related rows with a null query. A nested selection
			// gets its own query spec.
			if (expansion.Item.PeelParentheses().IsMemberPath(out path)) {
				expansionValues.Add(Value.CreateRecord(new Record(new Dictionary<string, Value>() {
					{ "name", Value.CreateText(expansionName) },
					{ "query", Value.Null },
				})));
			} else if (
				expansion.Item.PeelParentheses().IsSelection(out source, out subFields, out subFilter, out subGroupByFields, out subOrderByFields, out subExpansions)
				&& source.Item.IsMemberPath(out path)
			) {
				// Recurses with the expansion's row type and the same translation record.
				var query = await this.CreateQuerySpec(
					context,
					subFields,
					subFilter,
					subGroupByFields,
					subOrderByFields,
					subExpansions,
					translation,
					expansionType,
					Maybe.None
				);

				expansionValues.Add(Value.CreateRecord(new Record(new Dictionary<string, Value>() {
					{ "name", Value.CreateText(expansionName) },
					{ "query", query },
				})));
			} else {
				var invalidMessage = "Invalid expansion";
				throw new ScriptException(expansion.Replace(ref invalidMessage));
			}

			// Runs after each expansion, so the filter below can reach expanded members as
			// records.
			rowType = rowType.ExtendWith(expansionName, Tau.Record(expansionType));
		}

		var translatedFilterValue = Value.Null;

		// Without a filter, "filter" stays null.
		if (filter.TryGetValue(out var translatedFilter)) {

			// When an alias is set, the filter folds against that member's row type. OrThrow
			// throws if the member or its row type is absent.
			var translatedPredicate = await ConstantFolder.ConstantFold(
				translatedFilter.Item,
				this,
				context,
				alias.Select(a => rowType.Member(a).OrThrow().RowTypeViaField().OrThrow()).Otherwise(rowType)
			);

			// The folded predicate is interpreted by a translation interpreter, with the
			// translation record as its context.
			translatedFilterValue = await translatedPredicate.Interpret(
				new Translation.TranslationInterpreter(this, alias),
				translation
			);
		}

		return Value.CreateRecord(new Record(new Dictionary<string, Value>() {
			{ "selections", selections },
			{ "selection", selection },
			{ "filter", translatedFilterValue },
			{ "orderBy", orderBy },
			{ "groupBy", groupByValue },
			{ "expansions", Value.CreateSequence(new Sequence(expansionValues, Tau.Unknown)) },
		}));
	}
}
