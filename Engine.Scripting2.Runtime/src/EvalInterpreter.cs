using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using System.Runtime.ExceptionServices;
using System.Text;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Runtime.Lib.ContextParams;
using Engine.Scripting2.Runtime.Util;
using Engine.Scripting2.Syntax;
using Engine.Scripting2.Syntax.Programs;
using Engine.Scripting2.Typing;
#pragma warning disable CS1998

namespace Engine.Scripting2.Runtime;

/// <summary>
/// An interpreter for Engine Scripting 2.
/// Can evaluate expressions to produce a <see cref="Value"/> result.
/// </summary>
internal sealed partial class EvalInterpreter : Engine.Scripting2.Syntax.IInterpreter<ValueTask<Value>, EvalContext>,
	IFunctionCallContext
{
	private readonly IEnvironment<Value> _env;
	private readonly IEnvironment<TypeConstructor> _universe;
	private readonly IEnvironment<IModule<Value>> _modules;
	private readonly DisposalBag _disposalBag;
	private readonly CallDepthGuard _callDepthGuard;

	/// <inheritdoc />
	public EvalInterpreter(IEnvironment<Value> env, IEnvironment<TypeConstructor> universe,
		IEnvironment<IModule<Value>> modules, RuntimeOptions options, DisposalBag disposalBag, IContextParams contextParams,
		CallDepthGuard callDepthGuard, CancellationToken cancellationToken)
	{
		_env = env;
		_universe = universe;
		_modules = modules;
		_disposalBag = disposalBag;
		_callDepthGuard = callDepthGuard;
		CancellationToken = cancellationToken;
		ContextParams = contextParams;
		Options = options;
	}

	/// <summary>
	/// The scripting options this interpreter was constructed with.
	/// </summary>
	public RuntimeOptions Options { get; }

	/// <summary>
	/// The cancellation token that is considered when executing language constructs here.
	/// </summary>
	public CancellationToken CancellationToken { get; }

	/// <summary>
	/// Context parameters injected by the host for use by built-in functions.
	/// </summary>
	public IContextParams ContextParams { get; }

	/// <inheritdoc cref="Engine.Scripting2.Syntax.IInterpreter{TInterpretation, TContext}.ExtendScope" />
	private EvalInterpreter ExtendScope(IEnvironment<Value> scope)
	{
		return new EvalInterpreter(
			_env.Extend(scope), _universe, _modules, Options, _disposalBag, ContextParams, _callDepthGuard, CancellationToken);
	}

	public EvalInterpreter ExtendScopeAndWithFallbackScope(IEnvironment<Value> scope, IEnvironment<Value> fallbackScope)
	{
		return new EvalInterpreter(
			fallbackScope.Extend(_env.Extend(scope)), _universe, _modules, Options, _disposalBag, ContextParams, _callDepthGuard, CancellationToken);
	}

	/// <inheritdoc />
	public ValueTask<Value> Identifier(EvalContext context, Located<string> name)
	{
		if (_env.Get(name.Item).TryGetValue(out var found))
		{
			return found.ToValueTask();
		}

		throw new ScriptException(name.Replace($"Cannot resolve identifier '{name}'."));
	}

	/// <inheritdoc />
	public ValueTask<Value> Number(EvalContext context, Located<decimal> value)
	{
		return Value.CreateNumber(value.Item).ToValueTask();
	}

	/// <inheritdoc />
	IEnvironment<Value> IFunctionCallContext.Environment => _env;

	/// <inheritdoc />
	IEnvironment<TypeConstructor> IFunctionCallContext.Universe => _universe;

	/// <inheritdoc />
	IEnvironment<IModule<Value>> IFunctionCallContext.Modules => _modules;

	/// <inheritdoc />
	DisposalBag IFunctionCallContext.DisposalBag => _disposalBag;

	/// <inheritdoc />
	CallDepthGuard IFunctionCallContext.CallDepthGuard => _callDepthGuard;

	/// <inheritdoc />
	public ValueTask<Value> Text(EvalContext context, string value)
	{
		return value.Length == 0 ?
			EmptyString.ToValueTask() :
			Value.CreateText(value).ToValueTask();
	}

	/// <inheritdoc />
	public ValueTask<Value> Boolean(EvalContext context, Located<bool> value)
	{
		return Value.CreateBoolean(value.Item).ToValueTask();
	}

	/// <inheritdoc />
	public ValueTask<Value> Null(EvalContext context)
	{
		return Value.Null.ToValueTask();
	}

#if false // duplicate: the copy in EvalInterpreter.PlusRecordsAndSelection.cs is built
	/// <inheritdoc />
	public async ValueTask<Value> Plus(EvalContext context,
		Located<ISynExpr> left,
		Located<ISynExpr> right)
	{
		var leftResult = await left.Item.Interpret(this, context).Defer();
		var rightResult = await right.Item.Interpret(this, context).Defer();

		return leftResult.Plus(rightResult, CancellationToken);
	}
#endif

#if false // duplicate: the copy in EvalInterpreter.MultiplyDivideAndWith.cs is built
	/// <inheritdoc />
	public async ValueTask<Value> Times(EvalContext context,
		Located<ISynExpr> left,
		Located<ISynExpr> right)
	{
		var leftResult = await left.Item.Interpret(this, context).Defer();
		var rightResult = await right.Item.Interpret(this, context).Defer();

		return leftResult.Times(rightResult, CancellationToken);
	}
#endif

#if false // duplicate: the copy in EvalInterpreter.MapMemberCallAndOperators.cs is built
	/// <inheritdoc />
	public async ValueTask<Value> Minus(EvalContext context,
		Located<ISynExpr> left,
		Located<ISynExpr> right)
	{
		var leftResult = await left.Item.Interpret(this, context).Defer();
		var rightResult = await right.Item.Interpret(this, context).Defer();

		return leftResult.Minus(rightResult, CancellationToken);
	}
#endif

#if false // duplicate: the copy in EvalInterpreter.MapMemberCallAndOperators.cs is built
	/// <inheritdoc />
	public async ValueTask<Value> Mod(EvalContext context,
		Located<ISynExpr> left,
		Located<ISynExpr> right)
	{
		var leftResult = await left.Item.Interpret(this, context).Defer();
		var rightResult = await right.Item.Interpret(this, context).Defer();

		return leftResult.Mod(rightResult, CancellationToken);
	}
#endif

#if false // duplicate: the copy in EvalInterpreter.MultiplyDivideAndWith.cs is built
	/// <inheritdoc />
	public async ValueTask<Value> Through(EvalContext context,
		Located<ISynExpr> left,
		Located<ISynExpr> right)
	{
		var leftResult = await left.Item.Interpret(this, context).Defer();
		var rightResult = await right.Item.Interpret(this, context).Defer();

		return leftResult.Through(rightResult, CancellationToken);
	}
#endif

	/// <inheritdoc />
	public async ValueTask<Value> Equal(EvalContext context,
		Located<ISynExpr> left,
		Located<ISynExpr> right)
	{
		var leftResult = await left.Item.Interpret(this, context);
		var rightResult = await right.Item.Interpret(this, context);

		// Primitives compare synchronously; other values may need asynchronous comparison, for
		// example sequences that must be enumerated.
		if (leftResult.IsPrimitive())
		{
			return Value.CreateBoolean(ValueComparer.Instance.ValueEquals(leftResult, rightResult));
		}

		return Value.CreateBoolean(await ValueComparer.EqualsAwait(leftResult, rightResult));
	}

	/// <inheritdoc />
	public async ValueTask<Value> NotEqual(EvalContext context,
		Located<ISynExpr> left,
		Located<ISynExpr> right)
	{
		var leftResult = await left.Item.Interpret(this, context);
		var rightResult = await right.Item.Interpret(this, context);

		if (leftResult.IsPrimitive())
		{
			return Value.CreateBoolean(!ValueComparer.Instance.ValueEquals(leftResult, rightResult));
		}

		return Value.CreateBoolean(!await ValueComparer.EqualsAwait(leftResult, rightResult));
	}

#if false // duplicate: the copy in EvalInterpreter.BranchingAndQuerySource.cs is built
	/// <inheritdoc />
	public async ValueTask<Value> And(EvalContext context,
		Located<ISynExpr> left,
		Located<ISynExpr> right)
	{
		var leftResult = await left.Item.Interpret(this, context).Defer();
		// Short-circuits: the right side is evaluated only when the left is not falsey, and the
		// result is always a boolean rather than either operand.
		if (!leftResult.Falsey(CancellationToken))
		{
			var rightResult = await right.Item.Interpret(this, context).Defer();

			return Value.CreateBoolean(rightResult.Truthy(CancellationToken));
		}

		return Value.FalseV;
	}
#endif

#if false // duplicate: the copy in EvalInterpreter.MapMemberCallAndOperators.cs is built
	/// <inheritdoc />
	public async ValueTask<Value> Or(EvalContext context,
		Located<ISynExpr> left,
		Located<ISynExpr> right)
	{
		var leftResult = await left.Item.Interpret(this, context).Defer();
		// Short-circuits: a truthy left side skips evaluating the right side entirely.
		if (leftResult.Truthy(CancellationToken))
		{
			return Value.TrueV;
		}

		var rightResult = await right.Item.Interpret(this, context).Defer();

		return Value.CreateBoolean(rightResult.Truthy(CancellationToken));
	}
#endif

	/// <inheritdoc />
	public async ValueTask<Value> Where(EvalContext context,
		Located<ISynExpr> source,
		Located<ISynExpr> filter,
		Maybe<string> alias)
	{
		var sourceResult = (await source.Item.Interpret(this, context)).ForceToSequence(source.Location);

		// The filter's outside identifiers are snapshotted now, so rows evaluated lazily later see
		// the values current at this point, not later rebindings; the row alias is left out so it
		// is never captured from the outer scope.
		var envFrozen = FreezeEnvironment(_env, GetAllOutsideIdentifiers(filter.Item, alias));
		// One replaceable scope is shared by every row: the helper swaps the current row's
		// bindings into it before each filter evaluation, so row evaluations must not overlap.
		var dummyContext = new ReplaceableEnvironment<Value>();
		var interpreter = new EvalInterpreter(
			envFrozen.Extend(dummyContext), _universe, _modules, Options, _disposalBag, ContextParams,
			_callDepthGuard,
			CancellationToken);

		var filtered = WhereQueryHelper.WhereRows(
			context, sourceResult, filter.Item, alias, dummyContext, interpreter);

		return Value.CreateSequence(new Sequence(filtered, sourceResult.ElementType));
	}

	/// <summary>
	/// Collects the identifiers used by an expression, leaving out the row alias if there is one
	/// </summary>
	private static IEnumerable<string> GetAllOutsideIdentifiers(ISynExpr expression, in Maybe<string> alias)
	{
		var identifiers = expression.AllIdentifiers();
		if (alias.TryGetValue(out var aliasValue))
		{
			return identifiers.Where(x => x != aliasValue);
		}

		return identifiers;
	}

	/// <summary>
	/// Captures the current values of all identifiers used by the given expressions
	/// </summary>
	private DictionaryEnvironment<Value> FreezeEnvironment(IEnumerable<ISynExpr> expressions)
	{
		var frozen = expressions
			.SelectMany(e => e.AllIdentifiers())
			.Distinct()
			.Select(i => _env.Get(i).TryGetValue(out var value) ? (Maybe<(string, Value)>)(i, value) : default)
			.Choose(x => x)
			.ToDictionary(x => x.Item1, x => x.Item2);

		return new DictionaryEnvironment<Value>(frozen, true);
	}

	/// <summary>
	/// Extends the environment with a snapshot of the current values of the given variables
	/// </summary>
	private static IEnvironment<Value> FreezeEnvironment(IEnvironment<Value> env, IEnumerable<string> variables)
	{
		var frozen = variables
			.Distinct()
			.Select(x => env.Get(x).TryGetValue(out var value) ? (Maybe<(string, Value)>)(x, value) : default)
			.Choose(x => x)
			.ToDictionary(x => x.Item1, x => x.Item2);

		return env.Extend(new DictionaryEnvironment<Value>(frozen, true));
	}

#if false // duplicate: the copy in EvalInterpreter.ErrorsExceptAndFunctionCalls.cs is built
	/// <inheritdoc />
	public async ValueTask<Value> ExceptWhere(EvalContext context,
		Located<ISynExpr> source,
		Located<ISynExpr> filter,
		Maybe<string> alias)
	{
		var sourceResult = (await source.Item.Interpret(this, context)).ForceToSequence(source.Location);

		var envFrozen = FreezeEnvironment(_env, GetAllOutsideIdentifiers(filter.Item, alias));
		var dummyContext = new ReplaceableEnvironment<Value>();
		var interpreter = new EvalInterpreter(
			envFrozen.Extend(dummyContext), _universe, _modules, Options, _disposalBag, ContextParams,
			_callDepthGuard,
			CancellationToken);
		// An empty source is returned as is, so the filter is never evaluated and no per-row query
		// is built.
		var anyResult = await sourceResult.Rows.AnyAsync(
			context.CancellationToken).Defer();
		Sequence filtered;
		if (anyResult)
		{
			filtered = new Sequence(
				sourceResult.Rows.ExceptWhereQueryHelper(
					context, sourceResult, filter.Item, alias, dummyContext, interpreter),
				sourceResult.ElementType);
		}
		else
		{
			filtered = sourceResult;
		}

		return Value.CreateSequence(filtered);
	}
#endif

#if false // duplicate: the copy in EvalInterpreter.ErrorsExceptAndFunctionCalls.cs is built
	/// <inheritdoc />
	public async ValueTask<Value> Except(EvalContext context,
		Located<ISynExpr> source,
		Located<ISynExpr> except)
	{
		var sourceResult = (await source.Item.Interpret(this, context).Defer()).ForceToSequence(source.Location);
		var toRemoveResult = (await except.Item.Interpret(this, context).Defer()).ForceToSequence(except.Location);

		// With an empty source the removal sequence is still evaluated above but never enumerated.
		var anyResult = await sourceResult.Rows.AnyAsync(context.CancellationToken).Defer();
		Sequence sequence;
		if (anyResult)
		{
			// The removal rows are materialised once into a set, then walked linearly per source
			// row, because matching uses IsExempt rather than hash equality; cost is source rows
			// times removal rows.
			var toRemove = await toRemoveResult.Rows.ToHashSetAsync(context.CancellationToken).Defer();

			var filtered = sourceResult.Rows.WhereNotAwaitWithCancellation(
				async (value, cancellationToken) =>
				{
					foreach (var valueToRemove in toRemove!)
					{
						if (await IsExempt(value, valueToRemove))
						{
							return false;
						}
					}

					return true;
				});
			sequence = new Sequence(filtered, sourceResult.ElementType);
		}
		else
		{
			sequence = sourceResult;
		}

		return Value.CreateSequence(sequence);
	}
#endif

	/// <summary>
	/// Two records match when every member of the removal record exists in the source record with
	/// an equal value; extra source members are ignored. For example {a:1, b:2} matches {a:1} but
	/// not {a:1, c:3}. An empty removal record matches every record, since All over no members is
	/// true. Non-record pairs fall back to plain value equality.
	/// </summary>
	private static async ValueTask<bool> IsExempt(Value value, Value valueToRemove)
	{
		if (value.ToRecord().TryGetValue(out var leftRec) &&
		    valueToRemove.ToRecord().TryGetValue(out var rightRec))
		{
			return await rightRec
				.Members
				.ToAsyncEnumerable()
				.AllAsync(
					async (pair, _) =>
					{
						if (!leftRec.Member(pair.Key).TryGetValue(out var f))
						{
							return false;
						}

						return await ValueComparer.EqualsAwait(pair.Value, f);
					});
		}

		return await ValueComparer.EqualsAwait(value, valueToRemove);
	}

	/// <inheritdoc />
	public async ValueTask<Value> Concat(EvalContext context, IReadOnlyList<Located<ISynExpr>> operands)
	{
		// Evaluate first operand
		var firstResult = await operands[0].Item.Interpret(this, context);
		var accValue = firstResult;

		// If first operand is text, use optimized text concatenation
		if (accValue.AsText(out var text))
		{
			return await ConcatTextValues(text, operands, context);
		}

		// Otherwise, evaluate remaining operands and concatenate pairwise
		for (var i = 1; i < operands.Count; i++)
		{
			var rightResult = await operands[i].Item.Interpret(this, context);

			accValue = ConcatPair(accValue, rightResult);
		}

		return accValue;
	}

	/// <summary>
	/// Concatenates multiple values as text
	/// Uses StringBuilder for efficient text concatenation
	/// </summary>
	private async ValueTask<Value> ConcatTextValues(string first, IReadOnlyList<Located<ISynExpr>> allTerms,
		EvalContext context)
	{
		// Use StringBuilder for efficient text concatenation
		var builder = new StringBuilder(first);

		for (var i = 1; i < allTerms.Count; i++)
		{
			var result = await allTerms[i].Item.Interpret(this, context);
			builder.Append(result.AsText(out var text) ? text : "");
		}

		return Value.CreateText(builder.ToString());
	}

	private static Value ConcatPair(Value leftValue, Value rightValue)
	{
		// If left is a sequence, append right to it
		if (leftValue.ToSequence().TryGetValue(out var leftSeq))
		{
			if (rightValue.ToSequence().TryGetValue(out var rightSeq))
			{
				// Sequence ++ Sequence: concatenate them
				return Value.CreateSequence(leftSeq.Concat(rightSeq));
			}

			// Sequence ++ value: append value
			return Value.CreateSequence(leftSeq.Append(rightValue));
		}

		// If left value is a record, and right is a record, concatenate them into a sequence
		if (leftValue.ToRecord().TryGetValue(out _) && rightValue.ToRecord().TryGetValue(out _))
		{
			// Two records become a two-row sequence of unknown element type.
			return Value.CreateSequence(new Sequence([leftValue, rightValue], Tau.Unknown));
		}

		// If left value is a record and right is a sequence, concatenate the record to the seq
		if (leftValue.ToRecord().TryGetValue(out _) && rightValue.ToSequence().TryGetValue(out var rightSequence))
		{
			return Value.CreateSequence(rightSequence.Prepend(leftValue));
		}

		// Value ++ Value: return left value (shouldn't happen in normal usage)
		return leftValue;
	}

#if false // duplicate: the copy in EvalInterpreter.IndexingGroupingAndLambdas.cs is built
	/// <inheritdoc />
	public async ValueTask<Value> Lambda(EvalContext context, Located<IReadOnlyList<Located<SynFunctionArgument>>> arguments,
		IReadOnlyList<Located<string>> typeArguments, bool isSelfFunction, Program body)
	{
		var signature = CreateSignature(arguments.Item, typeArguments,
			isSelfFunction);

		return Value.CreateFunction(signature,
			new IExecutableUserFunction.Concrete((ctx, vars) => FunctionLibrary.MakeParamsAndComplete(ctx,
				body, arguments, vars)));
	}
#endif

	private UserDefinedFunctionSignature CreateSignature(
		IReadOnlyList<Located<SynFunctionArgument>> arguments,
		IReadOnlyList<Located<string>> typeArguments, bool isSelfFunction)
	{
		var argumentsCount = arguments.Count;
		var runtimeArguments = new List<FunctionArgument>(argumentsCount);
		// Argument names are kept in declaration order for positional binding; all argument types
		// are Unknown at runtime.
		var functionArgumentNames = new string[argumentsCount];
		for (var i = 0; i < argumentsCount; ++i)
		{
			var loc = arguments[i];
			var synArg = loc.Item;
			var functionArgumentName = synArg.Name.Item;
			functionArgumentNames[i] = functionArgumentName;
			runtimeArguments.Add(new FunctionArgument(functionArgumentName, Tau.Unknown,
				synArg.DefaultValue.TryGetValue(out var located) ? located.Item.ToSome() : Maybe.None));
		}

		string[] typeArguments2;
		if (typeArguments.Count > 0)
		{
			typeArguments2 = new string[typeArguments.Count];
			for (var index = 0; index < typeArguments.Count; index++)
			{
				var typeArgument = typeArguments[index];
				typeArguments2[index] = typeArgument.Item;
			}
		}
		else
		{
			typeArguments2 = [];
		}

		var signature =
			new UserDefinedFunctionSignature(returnType: Tau.Any,
				arguments: runtimeArguments,
				declaredArgumentNames: functionArgumentNames,
				typeArgumentNames: typeArguments2,
				scope: TypeVariableScope.New(),
				isSelfFunction: isSelfFunction,
				arguments.Count > 0 && arguments[^1].Item.HasVariadicMarker);
		return signature;
	}

#if false // duplicate: the copy in EvalInterpreter.MultiplyDivideAndWith.cs is built
	/// <inheritdoc />
	public async ValueTask<Value> With(EvalContext context, Located<ISynExpr> source, Maybe<string> alias,
		IReadOnlyList<Located<WithClause>> clauses)
	{
		var sourceValue = await source.Item.Interpret(this, context).Defer();
		var sourceSequence = sourceValue.ForceToSequence(source.Location);

		var rows = GetNewWithRows(context, source.Map(_ => sourceValue), alias, clauses, sourceSequence.Rows,
			new RuntimeEnvironment(_env), this);

		// The sequence keeps its own metadata and only its rows are replaced; rows are computed
		// lazily when enumerated.
		return sourceSequence.WithRows(rows).Located(source.Location).Value;
	}
#endif

	/// <summary>
	/// Creates a query plan that, for each incoming row, creates a new row with updated fields according to the updates specified
	/// </summary>
	private IAsyncEnumerable<Value> GetNewWithRows(EvalContext context, Located<Value> source, Maybe<string> sourceAlias,
		IReadOnlyList<Located<WithClause>> clauses,
		IAsyncEnumerable<Value> rows, RuntimeEnvironment runtimeEnv, EvalInterpreter interpreter)
	{
		return rows.SelectAwaitWithoutCancellation(async value =>
		{
			var rowEnv = new RuntimeEnvironment(runtimeEnv);

			// With an alias, the whole row is bound under that name; without one, a record row's
			// fields become plain identifiers. A non-record row without an alias binds nothing.
			if (sourceAlias.TryGetValue(out var aliasValue))
			{
				rowEnv.Write(aliasValue, value);
			}
			else if (value.ToRecord().TryGetValue(out var record))
			{
				rowEnv.OverwriteFromRecord(record);
			}

			return await EvaluateWithClauses(clauses, interpreter.ExtendScope(rowEnv), context,
				value.ToRecord().Otherwise(Record.Empty), value);
		});
	}

#if false // duplicate: EvaluateWithClauses (EvalInterpreter.IndexingGroupingAndLambdas.cs) is built
	[SuppressMessage("Roslynator", "RCS1046:Asynchronous method name should end with \'Async\'.")]
	private async ValueTask<Value> GetUpdateField(EvalContext context, Value value, IReadOnlyList<Located<WithClause>> clauses,
		EvalInterpreter rowInterpreter, Record rowRecord)
	{
		// Clauses apply in order on the accumulating record, so a later clause sees fields put by
		// earlier ones in the record, though clause expressions still read the original row
		// bindings.
		var newRecord = rowRecord;
		foreach (var clause in clauses)
		{
			var member = clause.Item.Member.Item;
			var existed = newRecord.Member(member);
			// Only plain assignment may add a missing field; compound operators need an existing
			// value, and in that case fail before evaluating the update.
			if (existed.IsNothing() && !clause.Item.OperatorOnRight.IsEquals)
			{
				throw new ScriptException(
					clause.Location.WithItem($"Cannot update {member} because it doesn't exist in {value}"));
			}

			var updated = await clause.Item.Update.Item.Interpret(rowInterpreter, context);

			// Only for plain assignment on a missing field does existing become Null; there it is
			// unused.
			var existing = existed.OrDefault(Value.Null);
			var newValue = clause.Item.OperatorOnRight.AsRightOperator().Match(
				e => e.Match(
					_ => updated, // =
					_ => existing.Plus(updated), // +=
					_ => existing.Minus(updated), // -=
					_ => existing.Times(updated), // *=
					_ => existing.Through(updated), // ~=
					_ => existing.Mod(updated), // %=
					_ => existing.Concat(updated), // ++=
					_ => throw new ScriptException(clause.Item.Update.WithItem(
						$"Cannot use optimal operator ':=' - compiler warning should have been emitted if this is intentional behavior"))),
				e => e.Match(
					_ => updated, // =
					_ => existing.Plus(updated), // +=
					_ => existing.Minus(updated), // -=
					_ => existing.Times(updated), // *=
					_ => existing.Through(updated), // ~=
					_ => existing.Mod(updated), // %=
					_ => existing.Concat(updated), // ++=
					_ => throw new ScriptException(clause.Item.Update.WithItem(
						$"Cannot use default operator ':' - compiler warning should have been emitted if this is intentional behavior"))));

			newRecord = newRecord.Put(member, newValue);
		}

		return Value.CreateRecord(newRecord);
	}
#endif

#if false // duplicate: the copy in EvalInterpreter.ErrorsExceptAndFunctionCalls.cs is built
	private static async ValueTask<Record> EvaluateUpdateToRecord(EvalContext context,
		EvalInterpreter interpreter,
		Record leftRec, Located<ISynExpr> update)
	{
		var evaluated = await update.Item.Interpret(interpreter, context);
		return evaluated.AssertRecord(update);
	}
#endif

#if false // duplicate: the copy in EvalInterpreter.MapMemberCallAndOperators.cs is built
	/// <summary>
	/// Implements a member call (i.e., a function call with additional arguments prepended with the left-hand expression being used as the first argument)
	/// </summary>
	public async ValueTask<Value> MemberCall(EvalContext context,
		Located<ISynExpr> container, Located<string> memberName, IReadOnlyList<Located<ISynExpr>> arguments,
		Located<Unit> dotCharacter)
	{
		var containerResult =
			await container.Item.Interpret(this, context);

		if (containerResult.IsModule)
		{
			throw new ScriptException(container.WithItem("Cannot call a function with a module as the first argument"));
		}

		// The receiver and each argument are evaluated once here, left to right, and bound under
		// generated names, so the synthetic call below re-reads values instead of re-evaluating
		// expressions.
		var evaluatedArguments = new Dictionary<string, Value> { ["value"] = containerResult };
		for (var i = 0; i < arguments.Count; i++)
		{
			var arg = arguments[i];
			var value = await arg.Item.Interpret(this, context);
			// Generated names start at __1 to leave value as the receiver slot, which is passed as
			// the self argument.
			evaluatedArguments[$"__{i + 1}"] = value;
		}

		var evaluationInterpreter = ExtendScope(new DictionaryEnvironment<Value>(evaluatedArguments, true));

		var arguments2 = new List<Located<SynNamedArgument>>
		{
			new Located<ISynExpr>(new SynIdentifier(new Located<string>("value")), container.Location)
				.Map(x => new SynNamedArgument(new SynUnsplatArgument(x), false, new Located<string>("self")))
		};

		arguments2.AddRange(arguments.Select((x, i) => x.Map(_ => new SynNamedArgument(new SynUnsplatArgument(new Located<ISynExpr>(
			new SynIdentifier(new Located<string>($"__{i + 1}")),
			container.Location))))));

		// The member is resolved as an ordinary identifier in scope, so a.f(x) calls whatever
		// function f is visible with a as self.
		var call = new SynCall(new Located<ISynExpr>(new SynIdentifier(memberName), memberName.Location),
			arguments2);

		return await call.Interpret(evaluationInterpreter, context);
	}
#endif

	/// <summary>
	/// Resolves a chain like a.b.c to a nested module only when every step names a module; anything
	/// else returns None so the caller evaluates it as a value.
	/// </summary>
	private Maybe<IModule<Value>> GetModule(in Located<ISynExpr> expr)
	{
		if (expr.Item.IsSingleIdentifier(out var variable))
		{
			if (_modules.Get(variable).TryGetValue(out var module))
			{
				return module.ToSome();
			}
		}

		if (expr.Item.IsDot(out var container, out var member))
		{
			if (GetModule(container).TryGetValue(out var module))
			{
				return module.Modules.Get(member.Item);
			}
		}

		return Maybe.None;
	}

#if false // duplicate: the copy in EvalInterpreter.ComparisonMemberAccessAndQuerySpec.cs is built
	/// <summary>
	/// Implements a dot expression (i.e., a member access where the expression on the right is treated as a constant string)
	/// </summary>
	public async ValueTask<Value> Dot(
		EvalContext context,
		Located<ISynExpr> container,
		Located<Maybe<string>> member,
		Located<Unit> dotCharacter)
	{
		// Module access takes priority over a variable or record member with the same name.
		var module = GetModule(container);
		if (module.TryGetValue(out var v))
		{
			if (member.Item.TryGetValue(out var memberName))
			{
				if (v.Modules.Get(memberName).TryGetValue(out var m))
				{
					return Value.CreateModule(m);
				}
			}
		}

		// A module with no such submodule falls through here and fails as a non-record value.
		var arg1 = await container.Item.Interpret(this, context);
		var leftRec = arg1.AssertRecord(container);

		if (member.Item.TryGetValue(out var key))
		{
			if (!leftRec.Member(key).TryGetValue(out var v1))
			{
				throw new ScriptException(member.WithItem($"Member '{member.Item}' not found in record"));
			}

			return v1;
		}

		// With no member name the dot returns the container record itself.
		return Value.CreateRecord(leftRec);
	}
#endif
}
