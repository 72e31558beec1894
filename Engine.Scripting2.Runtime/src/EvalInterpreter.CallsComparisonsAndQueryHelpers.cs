using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Runtime.Table;
using Engine.Scripting2.Runtime.Util;
using Engine.Scripting2.Runtime.Values;
using Engine.Scripting2.Syntax;
using Engine.Scripting2.Syntax.Types;
using Engine.Scripting2.Typing;
using Jeffijoe.MessageFormat;

namespace Engine.Scripting2.Runtime;

internal sealed partial class EvalInterpreter : IInterpreter<ValueTask<Value>, EvalContext>, IFunctionCallContext
{
#if false // duplicate: the copy in EvalInterpreter.PlusRecordsAndSelection.cs is built
    public async ValueTask<Value> RecordLiteral(
        EvalContext context,
        Maybe<Located<TypeApplication>> type,
        IReadOnlyList<Located<SynRecordField>> fields,
        Lazy<IReadOnlyDictionary<string, int>> positions
    )
    {
        RuntimeTypeResult<IModule<Value>> recordType =
            type.Select(t => t.Item.ToRuntimeRecord(_universe, _modules))
            .Otherwise(TauRuntimeExtensions.Unknown<IModule<Value>>);
        // With no known record type the fields are collected into a plain record in source order.
        // When a name repeats, the later value overwrites the earlier one.
        if (recordType.Type == Tau.Unknown)
        {
            // The dictionary is seeded with every field name first, so the keys exist before any
            // field value is evaluated.
            Dictionary<string, Value> unknownRecord =
                new(fields.Select(f => new KeyValuePair<string, Value>(f.Item.Name, Value.Null)));
            foreach (Located<SynRecordField> field in fields)
            {
                unknownRecord[field.Item.Name] = await field.Item.Value.Item.Interpret(this, context);
            }
            return Value.CreateRecord(new Record(unknownRecord));
        }

        // With a known record type, the fields are applied to that type through TryUpdate. If that
        // yields no type, the literal is an error rather than an untyped record.
        Maybe<Tau> updateResult = await recordType.Type.Fold(
                new TauRuntimeExtensions.ApplyInterpretation<Value>(this)
            )
            .TryUpdate(context, fields);
        return updateResult.Match(
            t => Value.ConstructRecord(t, []),
            () => throw new ScriptException(type.Match(loc => loc.Replace($"Failed to construct record type {recordType.Type}"), () => Location.Nowhere.Replace($"Failed to construct anonymous record type {recordType.Type}")))
        );
    }
#endif

    public async ValueTask<Value> ArrayLiteral(EvalContext context, IReadOnlyList<Located<ISynExpr>> elements)
    {
        // An empty literal gets the element type Nothing. A non-empty one is left as Unknown, to
        // be resolved from its values.
        if (elements.Count == 0) return Value.CreateSequence(new Sequence([], Tau.Nothing));
        Value[] values = new Value[elements.Count];
        for (int i = 0; i < elements.Count; i++)
        {
            // Cancellation is checked between elements, so a long literal can stop partway
            // through.
            CancellationToken.ThrowIfCancellationRequested();
            values[i] = await elements[i].Item.Interpret(this, context);
        }
        return Value.CreateSequence(new Sequence(values, Tau.Unknown));
    }

#if false // duplicate: the copy in EvalInterpreter.ComparisonMemberAccessAndQuerySpec.cs is built
    /// <summary>
    /// The left operand is always evaluated before the right. All four ordering operators share
    /// this one three-way comparison.
    /// </summary>
    private async ValueTask<int> ComparePrimitives(EvalContext context, Located<ISynExpr> left, Located<ISynExpr> right)
    {
        Primitive leftPrimitive = await left.InterpretPrimitiveValue(this, context);
        Primitive rightPrimitive = await right.InterpretPrimitiveValue(this, context);
        return Primitive.Compare(leftPrimitive, rightPrimitive);
    }
#endif

    public async ValueTask<Value> LessThanOrEqual(EvalContext context, Located<ISynExpr> left, Located<ISynExpr> right)
    {
        int cmp = await ComparePrimitives(context, left, right);
        return Value.CreateBoolean(cmp <= 0);
    }

    public async ValueTask<Value> LessThan(EvalContext context, Located<ISynExpr> left, Located<ISynExpr> right)
    {
        int cmp = await ComparePrimitives(context, left, right);
        return Value.CreateBoolean(cmp < 0);
    }

    public async ValueTask<Value> GreaterThanOrEqual(
        EvalContext context,
        Located<ISynExpr> left,
        Located<ISynExpr> right
    )
    {
        int cmp = await ComparePrimitives(context, left, right);
        return Value.CreateBoolean(cmp >= 0);
    }

    public async ValueTask<Value> GreaterThan(EvalContext context, Located<ISynExpr> left, Located<ISynExpr> right)
    {
        int cmp = await ComparePrimitives(context, left, right);
        return Value.CreateBoolean(cmp > 0);
    }

#if false // duplicate: the copy in EvalInterpreter.MapMemberCallAndOperators.cs is built
    public async ValueTask<Value> Not(EvalContext context, Located<ISynExpr> value)
    {
        Primitive prim = await value.InterpretPrimitiveValue(this, context);
        // Negation uses truthiness, so any primitive can be negated, not only booleans.
        return Value.CreateBoolean(!prim.IsTruthy);
    }
#endif

#if false // duplicate: the copy in EvalInterpreter.MapMemberCallAndOperators.cs is built
    public async ValueTask<Value> Negate(EvalContext context, Located<ISynExpr> value)
    {
        Primitive prim = await value.InterpretPrimitiveValue(this, context);
        return prim.Negate().Match(
            Value.CreatePrimitive,
            () => throw new ScriptException(value.Location.Replace($"Cannot negate value of type {prim.AsTau()}"))
        );
    }
#endif

    /// <summary>
    /// A starred expression wraps its single value in a one-element sequence.
    /// </summary>
    public async ValueTask<Value> Star(EvalContext context, Located<ISynExpr> value)
    {
        Value x = await value.Item.Interpret(this, context);
        return Value.CreateSequence(new Sequence([x], Tau.Unknown));
    }

#if false // duplicate: the copy in EvalInterpreter.ErrorsExceptAndFunctionCalls.cs is built
    public async ValueTask<Value> FunctionCall(
        EvalContext context,
        Located<ISynExpr> function,
        IReadOnlyList<Located<ISynExpr>> arguments
    )
    {
        IFunctionImplementation func = await function.Item.InterpretFunctionValue(this, context);
        return await CallFunction(context, function.Location, func, arguments);
    }
#endif

    private static bool IsDiscard(ISynExpr expr)
    {
        return expr.IsSingleIdentifier(out string? ident) && ident == "_";
    }

    private async ValueTask<Value> PartiallyApplyFunction(
        EvalContext context,
        IFunctionImplementation func,
        IReadOnlyList<Located<ISynExpr>> arguments
    )
    {
        List<Value> argumentValues = new(arguments.Count);
        FunctionSignatureBuilder newSignature = new FunctionSignatureBuilder().SetReturnType(func.Signature.ReturnType);
        List<int> discardMapping = [];
        int position = 0;
        foreach (Located<ISynExpr> argument in arguments)
        {
            if (IsDiscard(argument.Item))
            {
                // A variadic signature may have no name for this position. The fallback name is
                // "a" plus the position, so a discard in the third slot (position 2) becomes
                // argument "a2".
                _ = func.Signature.GetVariadicArgumentName(position).TryGetValue(out string? name);
                newSignature.AddArgument(
                    name ?? $"a{position}",
                    func.Signature.GetVariadicArgumentType(position),
                    Maybe.None
                );
                // Value.Null only holds the slot open. It is always replaced when the partial
                // function runs with enough arguments.
                argumentValues.Add(Value.Null);
                discardMapping.Add(position);
            }
            else
            {
                argumentValues.Add(await argument.Item.Interpret(this, context));
            }
            position++;
        }

        return new FunctionValue(new FuncFunctionImplementation(
            newSignature.Build(),
            (args, funcContext, signature) =>
            {
                // Each call copies the captured argument list, so the partial function can be
                // called many times without earlier calls leaking into later ones.
                List<Value> newArgs = new(argumentValues);
                // Arguments map in order onto the discard positions: the i-th supplied argument
                // fills the i-th "_" slot. A call with more arguments than discards fails on
                // discardMapping[i].
                for (int i = 0; i < args.Count; i++)
                {
                    newArgs[discardMapping[i]] = args[i];
                }
                return func.Call(newArgs, funcContext, signature);
            }
        ));
    }

    private async ValueTask<Value> ResolveArgument(EvalContext context, ISynExpr argument)
    {
        return await argument.Interpret(this, context);
    }

    private async ValueTask<Value> CallFunction(
        EvalContext context,
        Location functionLocation,
        IFunctionImplementation func,
        IReadOnlyList<Located<ISynExpr>> arguments
    )
    {
        // Any "_" among the arguments turns the call into a partial application. In that case no
        // arity check runs and the function is not called yet.
        if (arguments.Any(a => IsDiscard(a.Item)))
        {
            return await PartiallyApplyFunction(context, func, arguments);
        }

        // For a variadic signature the last declared argument collects the rest, so only the
        // arguments before it are required. Three declared args give a minimum of two.
        int requiredArgumentCount = func.Signature.IsVariadic
            ? func.Signature.Args.Count - 1
            : func.Signature.GetRequiredArgumentCount();

        if (arguments.Count < requiredArgumentCount)
        {
            throw new ScriptException(functionLocation.Replace($"Function expects at least {requiredArgumentCount} arguments, but was called with {arguments.Count}."));
        }

        Value[] args = new Value[arguments.Count];

        // Arguments are evaluated one after another, left to right, before the call. Side effects
        // in argument expressions therefore happen in source order.
        for (int i = 0; i < arguments.Count; i++)
        {
            args[i] = await this.ResolveArgument(context, arguments[i].Item);
        }

        try
        {
            return await func.Call(args, this, func.Signature);
        }
        catch (Exception ex) when (ex is not ScriptException and not OperationCanceledException)
        {
            throw new ScriptException(functionLocation.Replace(ex.Message), ex);
        }
    }

#if false // duplicate: the copy in EvalInterpreter.BranchingAndQuerySource.cs is built
    public async ValueTask<Value> Case(
        EvalContext context,
        IReadOnlyList<Located<SynCase>> cases,
        Located<ISynExpr> defaultCase
    )
    {
        // Cases are tested in order and the first one whose value is exactly True wins. Truthy
        // values other than True do not select a case.
        foreach (Located<SynCase> @case in cases)
        {
            Primitive prim = await @case.Item.CaseValue.Item.InterpretPrimitiveValue(this, context);
            if (prim == Primitive.True) return await @case.Item.Expression.Item.Interpret(this, context);
        }
        // The default branch is evaluated only when no case matched.
        return await defaultCase.Item.Interpret(this, context);
    }
#endif

    public async ValueTask<Value> TypeNarrowing(
        EvalContext context,
        Located<ISynExpr> value,
        Located<TypeExpression> typeExpression,
        bool isNegated
    )
    {
        Tau targetType = typeExpression.Item.ToRuntimeTypeResult(_universe, _modules).Type;
        bool result = (await (await value.Item.Interpret(this, context)).Satisfies(targetType));
        // The same type test serves both "is" and its negated form; isNegated just flips the
        // result.
        return Value.CreateBoolean(isNegated ? !result : result);
    }

#if false // duplicate: the copy in EvalInterpreter.ErrorsExceptAndFunctionCalls.cs is built
    public async ValueTask<Value> FunctionSpecialization(
        EvalContext context,
        Located<ISynExpr> function,
        IEnumerable<Located<TypeExpression>> arguments
    )
    {
        Value value = await function.Item.Interpret(this, context);
        if (value is not IFunctionValue funcValue)
        {
            throw new ScriptException(function.Location.Replace("Value is not a function, so function specialization does not apply."));
        }

        RuntimeTypeResult<IModule<Value>>[] specializations =
        [
            .. arguments.Map(a => a.Item.ToRuntimeTypeResult(_universe, _modules))
        ];

        FunctionSignatureBuilder newSignature = new FunctionSignatureBuilder()
            .SetDescription(funcValue.Implementation.Description)
            .SetIsAsync(funcValue.Implementation.IsAsync)
            .SetReturnType(funcValue.Implementation.Signature.ReturnType);

        // Leading arguments take the given specialization types in order. Any arguments beyond the
        // supplied types keep their original name, type and default value.
        for (int i = 0; i < funcValue.Implementation.Signature.Args.Count; i++)
        {
            IFunctionArg arg = funcValue.Implementation.Signature.Args[i];
            if (i < specializations.Length)
            {
                // Specialized arguments get an empty name.
                newSignature.AddArgument("", specializations[i].Type, Maybe.None);
            }
            else
            {
                newSignature.AddArgument(
                    arg.Name,
                    arg.Type,
                    arg.DefaultValue.ToMaybe()
                );
            }
        }

        IFunctionSignature newSig = newSignature.Build();
        FuncFunctionImplementation newImpl = new FuncFunctionImplementation(
            newSig,
            (args, callContext, signature) =>
            {
                // Each runtime argument is wrapped as a typed value literal, so CallFunction sees
                // syntax nodes and reuses the usual evaluation and arity checks. The type comes
                // from the specialization when one exists for that index.
                IEnumerable<Located<ISynExpr>> wrapped = [
                    ..args.Select((a, i) => new Located<ISynExpr>(
                        new SynValueLiteral(TypeApplication.Nullary(
                            i < specializations.Length
                                ? specializations[i].ContentName
                                : funcValue.Implementation.Signature.Args[i].Type.Name
                        ), a),
                        Location.Nowhere
                    )),
                ];
                // The outer context and function location are captured here, so errors report the
                // specialization site and not the later call site.
                return CallFunction(context, function.Location, funcValue.Implementation, [.. wrapped]);
            }
        );
        return Value.CreateFunction(newImpl);
    }
#endif

    public ValueTask<Value> Default(EvalContext context, Located<TypeExpression> type)
    {
        var result = type.Item.ToRuntimeTypeResult(_universe, _modules);
        // A type without a default is reported as a script error, using the type's inline source
        // text.
        return result.Type
            .ToDefault()
            .Otherwise(() => throw new ScriptException(type.Location.Replace($"Type {type.Item.Interpret(Engine.Scripting2.Printing.TypePrintInterpreter.Instance).ToString(int.MaxValue)} has no default value.")))
            .ToValueTask();
    }

    public async ValueTask<Value> Like(
        EvalContext context,
        Located<ISynExpr> source,
        Located<ISynExpr> pattern
    )
    {
        // Both sides are forced to text before matching, so non-text operands are coerced or
        // rejected at their own locations.
        string sourceText = (await source.Item.Interpret(this, context)).ForceCoerceToText(source.Location);
        string patternText = (await pattern.Item.Interpret(this, context)).ForceCoerceToText(pattern.Location);
        // The LIKE pattern is compiled anew on every evaluation.
        var sqlPattern = SqlLikePatternCompiler.Compile(patternText);
        return Value.CreateBoolean(sqlPattern.IsMatch(sourceText));
    }

    public ValueTask<Value> Hole(EvalContext context, Located<Unit> location)
    {
        throw new ScriptException(location.Replace("Parse error."));
    }

    public async ValueTask<Value> In(
        EvalContext context,
        Located<ISynExpr> value,
        Located<ISynExpr> sequence
    )
    {
        Value target = await value.Item.Interpret(this, context);
        Value seq = await sequence.Item.Interpret(this, context);
        // Membership uses ValueComparer equality rather than reference equality. The search stops
        // at the first match.
        return Value.CreateBoolean(
            await seq.ForceToSequence(value.Location)
                .Rows()
                .Select(x => x)
            .AnyAsync(
                (x, _) => ValueComparer.EqualsAwait(target, x),
                CancellationToken
            )
        );
    }

    public async ValueTask<Value> NotIn(
        EvalContext context,
        Located<ISynExpr> value,
        Located<ISynExpr> sequence
    )
    {
        Value target = await value.Item.Interpret(this, context);
        Value seq = await sequence.Item.Interpret(this, context);
        return Value.CreateBoolean(
            !await seq.ForceToSequence(value.Location)
                .Rows()
                .Select(x => x)
            .AnyAsync(
                (x, _) => ValueComparer.EqualsAwait(target, x),
                CancellationToken
            )
        );
    }

#if false // duplicate: the copy in EvalInterpreter.BranchingAndQuerySource.cs is built
    private async ValueTask<IAsyncEnumerable<QueryRow>?> BeginQuery(
        EvalContext context,
        Located<Sequence> source,
        Maybe<string> sourceAlias,
        Maybe<Located<ISynExpr>> other,
        Maybe<string> otherAlias,
        Maybe<IReadOnlyList<Located<SynJoinOnField>>> joinOnFields,
        JoinOnType joinType,
        IReadOnlyList<Located<ISynExpr>> expansions
    )
    {
        // Every source row is tagged with the source alias, so later steps can tell source columns
        // from joined ones.
        IAsyncEnumerable<QueryRow> rows = source.Item.Rows().Select(row => row.Prepend((sourceAlias, Value.CreateRecord(row.SourceRow))));
        if (!other.TryGetValue(out Located<ISynExpr> otherValue))
        {
            // Without a join the rows pass straight to expansion, or are returned untouched if
            // there are no expansions.
            return expansions.Count != 0 ? await this.ExpandQueryRows(context, rows, expansions) : rows;
        }

        if (!otherAlias.TryGetValue(out string? otherAliasValue))
        {
            throw new ScriptException($"No other alias for join {otherValue}");
        }

        IAsyncEnumerable<QueryRow> otherRows = (await otherValue.Item.Interpret(this, context)).ForceToQuery(otherValue.Location, _ => { }).Run(this).Select(row => row.Prepend((otherAlias, Value.CreateRecord(row.SourceRow))));
        // The unmatched set keys rows by their JSON text. Rows with identical JSON therefore count
        // as one, and a single match removes both.
        HashSet<string> unmatched = [
            .. otherRows.ToEnumerable()
            .Where(r => r.TryGet((Maybe<string>)otherAlias, out _))
            .Select(r => r.Get((Maybe<string>)otherAliasValue).ToJson().ToJsonString())
        ];

        // A full join also tracks source rows, so source rows with no partner are emitted as well
        // as unmatched other rows.
        if (joinType == JoinOnType.Full)
        {
            unmatched = [.. unmatched, .. rows.ToEnumerable().Select(
                    r => r.Get((Maybe<string>)sourceAlias).ToJson().ToJsonString()
                )];
        }

        IEnumerable<ISynExpr> expressions = joinOnFields.Or([]).SelectMany(f => AllExpressions(f.Item));
        HashSet<string> sourceFields = [.. FindUsedIdentifiers(expressions)];
        // Identifiers used in the join conditions are checked against each source row. Identifiers
        // from expansions are checked against each other row. A missing name is a script error,
        // not a silent false match.
        HashSet<string> otherFields = [..expansions.SelectMany(e => e.Item.AllIdentifiers())];

        IAsyncEnumerable<QueryRow> joined = rows.SelectManyAwait(
        async x =>
        {
            Record rRecord = x.Get((Maybe<string>)sourceAlias);
            List<QueryRow> results = [];
            // This is a nested-loop join: every source row is compared with every other row. The
            // other rows are enumerated again for each source row.
            foreach (QueryRow o in otherRows.ToEnumerable())
            {
                Record oRecord = o.Get((Maybe<string>)otherAliasValue);
                Maybe<string> skip = sourceFields.FirstOrNone(f => !rRecord.Has(f) && !x.Has(f));
                if (skip.HasValue)
                {
                    throw new ScriptException(source.Location.Replace($"Unknown source field in join {skip.ValueOrFailure()}"));
                }
                skip = otherFields.FirstOrNone(f => !oRecord.Has(f) && !o.Has(f));
                if (skip.HasValue)
                {
                    throw new ScriptException(otherValue.Location.Replace($"Unknown other field in join {skip.ValueOrFailure()}"));
                }

                IReadOnlyDictionary<string, Value> sourceMatches = rRecord.ToDictionary();
                QualifiedIdentifierLookup sourceLookup = new QualifiedIdentifierLookup(sourceLocals: sourceMatches, PerspectiveAlias: sourceAlias);
                IReadOnlyDictionary<string, Value> otherMatches = oRecord.ToDictionary();
                QualifiedIdentifierLookup otherLookup = new QualifiedIdentifierLookup(otherLocals: otherMatches, PerspectiveAlias: otherAliasValue);

                EvalContext matchContext = new EvalContext(BuildQualifiedContext(context.RecordContext, sourceLookup));
                bool allEqual = joinOnFields.Or([]).Count > 0;

                foreach (Located<SynJoinOnField> field in joinOnFields.Or([]))
                {
                    // The other row's names are layered over the source lookup for each join
                    // condition.
                    matchContext = new EvalContext(BuildQualifiedContext(matchContext.RecordContext, otherLookup));
                    Value left = await field.Item.Left.Item.Interpret(this, matchContext),
                        right = await field.Item.Right.Item.Interpret(this, matchContext);
                    bool areEqual = await ValueComparer.EqualsAwait(left, right);
                    // A pair is emitted once, and only when it satisfies every join condition.
                    if (!areEqual)
                    {
                        allEqual = false;
                        break;
                    }
                }
                if (allEqual)
                {
                    List<(Maybe<string>, Value)> rows = [
                        (sourceAlias, Value.CreateRecord(rRecord)),
                        (otherAliasValue, Value.CreateRecord(oRecord)),
                        ..x.Except(e => e.Alias),
                        ..o.Except(e => e.Alias)
                    ];
                    results.Add([.. rows]);
                    unmatched.Remove(oRecord.ToJson().ToJsonString());
                    unmatched.Remove(rRecord.ToJson().ToJsonString());
                }
            }
            return results.AsAsyncEnumerable();
        });

        // Unmatched rows are rebuilt from their JSON keys and emitted after all matched rows, with
        // a null in the source alias slot.
        IAsyncEnumerable<QueryRow> pivoted = unmatched.Select(x => Value.ReadJson(JsonNode.Parse(x)!).ForceToRecord(source.Location).Prepend((sourceAlias, Value.Null)).Select(x => x)).ToAsyncEnumerable();
        IAsyncEnumerable<QueryRow> full = joined.Concat(pivoted);
        return expansions.Count > 0 ? await this.ExpandQueryRows(context, full, expansions) : full;
    }
#endif

    private static IEnumerable<ISynExpr> AllExpressions(SynJoinOnField field)
    {
        return EnumerableExtensions.Yield(field.Left.Item).And(field.Right.Item);
    }

    private static IEnumerable<string> FindUsedIdentifiers(IEnumerable<ISynExpr> expressions)
    {
        return expressions.SelectMany(e => e.AllIdentifiers());
    }

#if false // duplicate: the copy in EvalInterpreter.PlusRecordsAndSelection.cs is built
    public async ValueTask<Value> Selection(
        EvalContext context,
        Located<ISynExpr> source,
        Maybe<string> sourceAlias,
        Maybe<Located<ISynExpr>> other,
        Maybe<string> otherAlias,
        Maybe<IReadOnlyList<Located<SynJoinOnField>>> joinOnFields,
        JoinOnType joinType,
        bool distinct,
        IReadOnlyList<Location> wildcards,
        IReadOnlyList<Located<SynFieldWithAlias>> fields,
        Maybe<Located<ISynExpr>> filter,
        IReadOnlyList<Located<SynFieldWithAlias>> groupByFields,
        IReadOnlyList<Located<SynOrderByField>> orderByFields,
        IReadOnlyList<Located<ISynExpr>> expansions
    )
    {
        Sequence src = (await source.Item.Interpret(this, context)).ForceCoerceToSequence(source.Location);
        IAsyncEnumerable<QueryRow>? joinedRows = await this.BeginQuery(context, source.Replace(src), sourceAlias, other, otherAlias, joinOnFields, joinType, expansions);
        // Every source column is bound to null here. Expansion expressions can then be checked for
        // what they expand to without reading real row values.
        QualifiedIdentifierLookup denestedLookup = new QualifiedIdentifierLookup(sourceLocals: src.Type.AllNames.ToDictionary(x => x, x => Value.Null), PerspectiveAlias: sourceAlias);
        EvalContext expansionDetectionContext = new EvalContext(RecordContext: BuildQualifiedContext(EmptyContext.Instance, denestedLookup));
        Located<Sequence> expanded = await expansions.TraverseAsync(async x => (x, await x.InterpretExpandsTo(this, expansionDetectionContext))).ContinueWith(x => source.Replace<Sequence>(new ExpandedSequence(src, x.Result.ToList())));
        IAsyncEnumerable<QueryRow> denestedRows = await this.SelectDenested(context, wildcards, fields, expanded, sourceAlias);

        // Distinct keeps the first occurrence of each row under the query-row comparer. The set is
        // created once and filled as the rows stream through.
        if (distinct)
        {
            EqualityComparer<QueryRow> comparer = EqualityComparer<QueryRow>.Create(UtilReferences.QueryRowsEqual, UtilReferences.QueryRowsHash);
            HashSet<QueryRow> unique = new HashSet<QueryRow>(comparer);
            denestedRows = denestedRows.Where(unique.Add);
        }
        if (orderByFields.Count > 0)
        {
            QualifiedIdentifierLookup orderByLookup = new QualifiedIdentifierLookup(sourceLocals: src.Type.AllNames.ToDictionary(x => x, x => Value.Null), aliased: fields.AsEnumerable().Select(f => (ToImplicitNameStrippingAlias(f.Item.Field.Item), Value.Null)).ToDictionary(), PerspectiveAlias: sourceAlias);
            EvalContext orderByContext = new EvalContext(RecordContext: BuildQualifiedContext(context.RecordContext, orderByLookup));
            // Ordering needs every row, so the stream is materialized here. The sort is stable, so
            // rows with equal keys keep their earlier order.
            IReadOnlyList<QueryRow> materialized = await denestedRows.ToListAsync(CancellationToken);
            denestedRows = (await orderByFields
                .Select(f => f.Item.Field.Item.Interpret(this, orderByContext))
                .ToAsyncEnumerableLazy()
                .Select((v, i) => (Value: v, Index: i))
                .StableOrderByAsync(
                    async (a, b) =>
                        materialized.Select((row, i) => (Index: a.Index, Value: a.Value, Row: row))
                            .ResolveOrdering(
                                orderByFields.Select((f, i) => (f.Item.IsDescending, b.Value[i])),
                                location: expanded.Location
                            )
                ))
                .Select(row => materialized[row.Index]);
        }
        // The filter runs after ordering. Unaliased columns are exposed as bare names and aliased
        // columns under their aliases; a row with more than one unaliased column fails
        // SingleOrNone.
        if (filter.HasValue)
        {
            denestedRows = await denestedRows.FilterAsync(async row => await filter.Map(r => r.Item).ValueOrThrow().InterpretHasTruthiness(
                this,
                new EvalContext(RecordContext: BuildQualifiedContext(context.RecordContext, new QualifiedIdentifierLookup(PerspectiveAlias: sourceAlias, aliased: row.Where(x => x.Alias.HasValue).ToDictionary(x => x.Alias!, x => x.Value), sourceLocals: row.SingleOrNone(x => !x.Alias.HasValue).Select(f => (IReadOnlyDictionary<string, Value>)f.Value.ForceToRecord(source.Location).ToDictionary()).ValueOr(new Dictionary<string, Value>())))))
            );
        }
        if (groupByFields.Count > 0)
        {
            // Group-by outputs and selected names start as nulls. Each fold step overwrites them,
            // so every emitted row shows the values computed so far.
            Dictionary<string, Value> outputLocals = groupByFields.ToDictionary(x => x.Item.Identifier, x => Value.Null);
            Dictionary<string, Value> aliases = fields.Where(x => x.Item.Alias.HasValue).ToDictionary(x => x.Item.Alias.ValueOrFailure(), x => Value.Null);
            // Unaliased fields use their implicit name. A field with no implicit name fails
            // ValueOrFailure, and a name already present fails AddUnique.
            aliases.AddUnique(fields.Where(x => !x.Item.Alias.HasValue).ToDictionary(x => ToImplicitNameStrippingAlias(x.Item.Field.Item).ValueOrFailure(), x => Value.Null));
            IEnumerable<IAsyncEnumerable<QueryRow>> aggregatedRows = await denestedRows
                .FoldAsync(
                    (x, o) => [o, x],
                    async (f, x) =>
                    {
                        // The first fold step has no earlier row, so its rows carry the initial
                        // null group values.
                        if (f.Empty())
                        {
                            return x
                                .Select(x => (x, x.Append((null, Value.CreateRecord(outputLocals.ToRecord()))).Concat(aliases.Select(x => ((string?)x.Key, x.Value)))))
                                .ToAsyncEnumerable();
                        }
                        QueryRow o = f.Single();
                        QualifiedIdentifierLookup lookup = new(
                            sourceLocals: o.ToDictionary(x => x.Alias.Or(FieldKeyword), x => x.Value.ForceToRecord(source.Location).ToDictionary()),
                            PerspectiveAlias: o.Select(x => (Maybe<string>)x.Alias).FirstOrDefault(x => x.HasValue).ValueOrFailure("No named fields."));
                        EvalContext c = new(RecordContext: BuildQualifiedContext(context.RecordContext, lookup));
                        foreach (Located<SynFieldWithAlias> field in groupByFields)
                        {
                            outputLocals[field.Item.Identifier] = await field.Item.Field.Item.Interpret(this, c);
                        }
                        foreach (QueryRow entry in x)
                        {
                            foreach ((Maybe<string> Alias, Value Value) col in entry)
                            {
                                if (col.Alias.TryGetValue(out string? alias)) aliases[alias] = col.Value;
                            }
                        }
                        return f.PrependValue(x
                            .Select(x => (x, x.Append((null, Value.CreateRecord(outputLocals.ToRecord()))).Concat(aliases.Select(x => ((string?)x.Key, x.Value))))).ToAsyncEnumerable());
                    }
                ).ToResult();
            denestedRows = aggregatedRows.ToAsyncEnumerable().SelectManyAwait(x => x);
        }
        // Output column names are the fields' implicit names. A field without one gets an empty
        // name.
        return Value.CreateQueryable(new Queryable(t => t, denestedRows, source.Replace(new ResidentExecutableRows(denestedRows, fields.Select(f => ToImplicitNameStrippingAlias(f.Item.Field.Item).Or(string.Empty)).ToArray()))));
    }
#endif

#if false // duplicate: the copy in EvalInterpreter.ErrorsExceptAndFunctionCalls.cs is built
    private async ValueTask<(string, IComplexContents)> ExpansionRowType(Located<ISynExpr> expansion, EvalContext context, Maybe<string> sourceAlias)
    {
        // An expansion must evaluate to an Expandable. Anything else fails the cast here.
        Expandable expandable = (Expandable)await expansion.Item.Interpret(this, context);
        IComplexContents expandedSource = await expandable.ExpandsTo(this, sourceAlias);
        return (expandable.ContentName, expandedSource);
    }
#endif

    private static Value ToSelectionRecord(SelectionExpression selection)
    {
        return new RecordValue(new Record(new Dictionary<string, Value>{
            {"name", Value.CreateText(selection.Identifier)},
            {"aggregation", selection.Aggregation.Select(Value.CreateText).Otherwise(Value.Null)},
            {"alias", selection.Alias.Select(Value.CreateText).Otherwise(Value.Null)},
        }));
    }

    private static Maybe<string> ToImplicitNameStrippingAlias(ISynExpr expr)
    {
        return expr.ToImplicitName();
    }

#if false // duplicate: the copy in EvalInterpreter.ComparisonMemberAccessAndQuerySpec.cs is built
    private async ValueTask<Value> CreateQuerySpec(
        EvalContext context,
        IReadOnlyList<Located<SynFieldWithAlias>> fields,
        Maybe<Located<ISynExpr>> filter,
        IReadOnlyList<Located<SynFieldWithAlias>> groupByFields,
        IReadOnlyList<Located<SynOrderByField>> orderByFields,
        IReadOnlyList<Located<ISynExpr>> expansions,
        Record translation,
        IComplexContents rowType,
        Maybe<string> alias
    )
    {
        // The query spec describes the query as data: field syntax objects, filter, grouping and
        // ordering. The queryable's own Run function then decides how to execute it.
        Value fieldsSequence = Value.CreateSequence(new Sequence(fields.Map(f => Value.CreateRecord(new Record(new Dictionary<string, Value>{
            {"name", Value.CreateText(f.Item.Identifier)},
            {"field", Value.CreateSyntaxObject(f.Item.Field.Item.ToSyntaxType())},
        }))), Tau.Unknown));
        Value filterValue = filter
            .Select(f => Value.CreateSyntaxObject(f.Item.ToSyntaxType()))
            .Otherwise(Value.Null);
        Value groupByFieldsSequence = Value.CreateSequence(new Sequence(groupByFields.Map(f => Value.CreateRecord(new Record(new Dictionary<string, Value>{
            {"name", Value.CreateText(f.Item.Identifier)},
            {"field", Value.CreateSyntaxObject(f.Item.Field.Item.ToSyntaxType())},
        }))), Tau.Unknown));
        Value orderByFieldsSequence = Value.CreateSequence(new Sequence(orderByFields.Map(f => Value.CreateRecord(new Record(new Dictionary<string, Value>{
            {"field", Value.CreateSyntaxObject(f.Item.Field.Item.ToSyntaxType())},
            {"is_descending", Value.CreateBoolean(f.Item.IsDescending)},
        }))), Tau.Unknown));

        Record spec = new Record(new Dictionary<string, Value>
        {
            {"fields", fieldsSequence},
            {"filter", filterValue},
            {"group_by_fields", groupByFieldsSequence},
            {"order_by_fields", orderByFieldsSequence},
            {"translation", Value.CreateRecord(translation)},
            {"row_type", Value.CreateSyntaxObject(rowType.ToSyntaxType())},
            {"alias", alias.Select(Value.CreateText).Otherwise(Value.Null)},
            {"expansions", Value.CreateSequence(new Sequence(await expansions.ToAsyncEnumerable()
                .Select(async (Located<ISynExpr> expr, CancellationToken _) => expr.Location.Replace(await this.ExpansionRowType(expr, context, alias)))
                .Select(x => Value.CreateRecord(new Record(new Dictionary<string, Value>{
                    {"input_type", Value.CreateSyntaxObject(x.Item.Item2.ToSyntaxType())},
                    {"content_name", Value.CreateSyntaxObject(TypeApplication.Nullary(x.Item.Item1).ToSyntaxType())},
                })))
                .ToListAsync(this.CancellationToken), Tau.Unknown))},
        });

        return Value.CreateRecord(spec);
    }
#endif

    private async ValueTask<Value> RunQueryable(
        EvalContext context,
        IReadOnlyList<Located<SynFieldWithAlias>> fields,
        Maybe<Located<ISynExpr>> filter,
        IReadOnlyList<Located<SynFieldWithAlias>> groupByFields,
        IReadOnlyList<Located<SynOrderByField>> orderByFields,
        IReadOnlyList<Located<ISynExpr>> expansions,
        Queryable queryable,
        Maybe<string> sourceAlias
    )
    {
        Value queryOptions = await CreateQuerySpec(context, fields, filter, groupByFields, orderByFields, expansions, queryable.Translation, queryable.RowType, sourceAlias);
        return await queryable.Run.Call(queryOptions, this);
    }
}
