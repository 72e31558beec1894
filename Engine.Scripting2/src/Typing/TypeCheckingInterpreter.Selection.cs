/*
 * Type-checks one query selection and returns a best-effort type: a sequence of records holding
 * the selected columns. Errors go into the shared _diagnostics instead of stopping the check, so
 * checking goes on after an error. A queryable source is first checked for translatability and
 * then treated as a plain sequence. A function that returns a sequence is unwrapped here and
 * wrapped again at the end. Names come into scope in a fixed order: source or join members, then
 * expansions, group keys, filter narrowing, and finally the output columns used by the ordering
 * fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax;
using Engine.Scripting2.Translation;

namespace Engine.Scripting2.Typing;

internal partial class TypeCheckingInterpreter : IInterpreter<TypeResult, TypeCheckingContext>
{
    public TypeResult Selection
    (
        TypeCheckingContext        context,
        Located<ISynExpr>          source,
        Maybe<string>              sourceAlias,
        Maybe<Located<ISynExpr>>   other,
        Maybe<string>              otherAlias,
        Maybe<IReadOnlyList<Located<SynJoinOnField>>> joinOnFields,
        JoinOnType                 joinType,
        bool                       distinct,
        IReadOnlyList<Location>    wildcards,
        IReadOnlyList<Located<SynFieldWithAlias>>       fields,
        Maybe<Located<ISynExpr>>    filter,
        IReadOnlyList<Located<SynFieldWithAlias>>       groupByFields,
        IReadOnlyList<Located<SynOrderByField>>         orderByFields,
        IReadOnlyList<Located<ISynExpr>>                expansions
    )
    {
        // The source is typed with no target type. result starts from the source's result, and
        // later Include calls add the other parts of the selection to it.
        var sourceResult = source.Item.Interpret(this, context.WithNoTargetType());
        var result       = sourceResult;
        var origin = new BoundOrigin(source.Location);
        // Only a queryable source gets the translatability checks below. complexSource and
        // queryElementType come from this test and are used again at the end.
        if (sourceResult.Type.IsQueryable(out var queryElementType, out var complexSource))
        {
            result = sourceResult;
            // Against a queryable source, group-by fields and selected fields must be plain member
            // references, and a second joined source is always reported as not translatable.
            _diagnostics.AddErrors(groupByFields.Where(t => t.Item.Expression is not SynIdentifier).Select(t => t.Replace(TypeError.ExpectedAMemberReference())));
            if (other.TryGetValue(out var o))
            {
                _diagnostics.AddError(o.Replace(TypeError.ExpressionNotTranslatable()));
            }
            _diagnostics.AddErrors(fields.Where(t => t.Item.Expression is not SynIdentifier).Select(t => t.Replace(TypeError.ExpectedAMemberReference())));
            // Either side that is not a record falls back to EmptyComplexContents.Instance, so a
            // later member lookup finds nothing instead of failing.
            var translationContext = new TranslationContext
                (complexSource.ToRecord().Otherwise(EmptyComplexContents.Instance),
                 queryElementType.ToRecord().Otherwise(EmptyComplexContents.Instance)
                );
            // Each alias must name a member of the row type. For example, a field aliased "Total"
            // over a row with no Total member is reported as UnknownMember("Total").
            _diagnostics.AddErrors(fields.Choose(t => t.Item.Alias.Select(aliasName => t.Replace(aliasName))).Where(s => translationContext.RowType.Member(s.Item).IsNone).Select(s => s.Replace(TypeError.UnknownMember(s.Item))));
            // Untranslatable subexpressions are reported one by one. The filter as a whole is
            // checked only when none were found, so the same filter is not reported twice.
            var untranslatable = filter.SelectOrEmpty(t => t.FindUntranslatables(translationContext)).ToArray();
            _diagnostics.AddErrors(untranslatable.Select(location => location.Replace(TypeError.ExpressionNotTranslatable())));
            if (!untranslatable.Any() && filter.TryGetValue(out var f) && !f.Item.IsTranslatable(translationContext))
            {
                _diagnostics.AddError(f.Replace(TypeError.ExpressionNotTranslatable()));
            }
            // From here on the queryable is a Sequence of complexSource. sourceResult is updated
            // as well, so the sequence branch below takes this path.
            result = result.WithType(Tau.Sequence(complexSource));
            sourceResult = sourceResult.WithType(result.Type);
        }
        // A join needs both a second source and on-fields. Without on-fields the second source is
        // still typed at the next step, but SelectJoinOn is not called.
        if (other.TryGetValue(out var otherSource) && joinOnFields.TryGetValue(out var onFields))
        {
            result = SelectJoinOn(context, source, sourceAlias, otherSource, otherAlias, onFields, joinType);
        }
        // This is Some only when a second source was given. It selects the join handling further
        // down.
        var groupedResult = other.Select(t => t.Select(x => x.Interpret(this, context.WithNoTargetType())));
        Dictionary<string, ISynExpr> namedFields = new Dictionary<string, ISynExpr>();
        // A column's name is its alias, otherwise the identifier's name, otherwise empty. For
        // example, "Price" gives "Price", while an unaliased non-identifier expression gives empty
        // and is reported. On a duplicate, the first field keeps the name.
        foreach (Located<SynFieldWithAlias> field in fields)
        {
            string s;
            if (String.IsNullOrEmpty(s = field.Item.Alias.Otherwise(() => (field.Item.Expression as SynIdentifier)?.Name.Item ?? String.Empty)))
            {
                _diagnostics.AddError(field.Replace(TypeError.FieldWithMissingAlias()));
                continue;
            }
            if (namedFields.ContainsKey(s))
            {
                _diagnostics.AddError(field.Replace(TypeError.DuplicateField(s)));
                continue;
            }
            namedFields.Add(s, field.Item.Expression);
        }

        // Group-by keys are named by the same rules, in a dictionary of their own.
        var namedGroupFields = new Dictionary<string, ISynExpr>();
        foreach (Located<SynFieldWithAlias> field in groupByFields)
        {
            string s;
            if (String.IsNullOrEmpty(s = field.Item.Alias.Otherwise
                                     (() => (field.Item.Expression as SynIdentifier)?.Name.Item ?? String.Empty)))
            {
                _diagnostics.AddError(field.Replace(TypeError.FieldWithMissingAlias()));
                continue;
            }
            if (namedGroupFields.ContainsKey(s))
            {
                _diagnostics.AddError(field.Replace(TypeError.DuplicateField(s)));
                continue;
            }
            namedGroupFields.Add(s, field.Item.Expression);
        }
        Maybe<IFunctionSignature> selectorSignature = default;
        var                       type          = sourceResult.Type;
        // The signature is kept so that the final sequence type can be wrapped back into a
        // function with the same arguments.
        if (type.IsFunction(out var signature) && signature.ReturnType.IsSequence(out _))
        {
            type = signature.ReturnType;
            selectorSignature = signature.ToSome();
        }
        if (type.IsSequence(out var elementType))
        {
            var  otherMembers   = Maybe<IComplexContents>.None;
            var  sourceMembers  = Maybe<IComplexContents>.None;
            IEnvironment<Symbol> fieldEnvironment = EmptyEnvironment<Symbol>.Instance;
            // Each expansion must be usable as a function of one "row" argument of the element
            // type. Any return type is accepted.
            var  expansionRecordSignature = Tau.Function(new FunctionSignatureBuilder().AddArgument("row", elementType).SetReturnType(Tau.Unknown).Build());
            var  expandedFields = new List<ValueTuple<string, Tau>>();
            // This context is built once, so every expansion sees the row alias at the element
            // type from before any expansion.
            var  expansionContext = sourceAlias.Select(aliasName => context.WithEnvironment(context.Environment.Extend(aliasName, elementType.ToSymbol(origin)))).Otherwise(context);
            foreach (var e in expansions)
            {
                TypeResult r               = e.Item.Interpret(this, expansionContext);
                var        name            = ImplicitNameForExpansion(e.Item);
                if (name.TryGetValue(out var expansionName))
                {
                    if (!r.Type.Satisfies(expansionRecordSignature, true))
                    {
                        _diagnostics.AddError(e.Replace(TypeError.TypeMismatch(expansionRecordSignature, r.Type)));
                    }
                    if (r.Type.IsFunction(out var rf))
                    {
                        var recordWithExpandedField = Tau.ClosedRecord(new ValueTuple<string, Tau>(expansionName, rf.ReturnType));
                        // Only a record element gains the expanded field. For example, element
                        // {A:int} with expansion "B" returning string becomes {A:int, B:string}.
                        // The field is always recorded in expandedFields.
                        elementType = elementType.ToRecord().Select(_ => elementType.Extend(recordWithExpandedField)).Otherwise(elementType);
                        expandedFields.Add(new ValueTuple<string, Tau>(expansionName, rf.ReturnType));
                    }
                }
                else
                {
                    _diagnostics.AddError(e.Replace(TypeError.FieldWithMissingAlias()));
                }
            }
            if (groupedResult.TryGetValue(out var tr))
            {
                if (wildcards.Any())
                {
                    _diagnostics.AddError(wildcards[0].Replace(TypeError.WildcardInJointSelection()));
                }
                if (tr.Item.Type.IsSequence(out var seqType) && seqType.IsRecord(out var complexGroup))
                {
                    // In a join, each member of the second source is passed through Groupize, and
                    // each source member at 151 through Ungroupize, before being bound under its
                    // alias.
                    var j = new DictionaryComplexContents(complexGroup.Members.ToDictionary(t => t.Key, t => t.Value.Groupize()));
                    otherMembers    = j;
                    fieldEnvironment = fieldEnvironment.Extend(j.ToEnvironment(otherAlias, new BoundOrigin(other.Select(t => t.Location).Otherwise(source.Location))));
                }
                else
                {
                    _diagnostics.AddError(tr.Replace(TypeError.NotASequenceOfRecords(tr.Item.Type)));
                }
                if (elementType.IsRecord(out var complexElementType))
                {
                    var j = new DictionaryComplexContents(complexElementType.Members.ToDictionary(t => t.Key, t => t.Value.Ungroupize()));
                    sourceMembers = j;
                    fieldEnvironment = fieldEnvironment.Extend(j.ToEnvironment(sourceAlias, origin));
                }
                else
                {
                    // This reports result.Type, which after SelectJoinOn is the join's type rather
                    // than the source's.
                    _diagnostics.AddError(source.Replace(TypeError.NotASequenceOfRecords(result.Type)));
                }
            }
            else if (elementType.IsRecord(out var recordType))
            {
                // Without a join, a record element puts its members in scope. Otherwise the alias
                // alone, if there is one, names the whole element.
                fieldEnvironment = recordType.ToEnvironment(sourceAlias, origin);
                sourceMembers    = recordType.ToSome();
            }
            else if (sourceAlias.TryGetValue(out var alias))
            {
                fieldEnvironment = new SingletonEnvironment<Symbol>(alias, elementType.ToSymbol(origin));
            }
            // Expanded fields are layered over the member scope. They are kept out of
            // fieldEnvironment, which grouping rebuilds from.
            var selectionEnvironment = fieldEnvironment;
            foreach (var (key, value) in expandedFields)
            {
                selectionEnvironment = selectionEnvironment.Extend(key, value.ToSymbol(origin));
            }
            var isGrouped = groupByFields.Any();
            if (isGrouped)
            {
                if (wildcards.Any())
                {
                    _diagnostics.AddError(wildcards[0].Replace(TypeError.WildcardInGroupedSelection()));
                }
                // Group keys are typed in the full selection scope, including the expanded fields.
                var groupKeysTypes = namedGroupFields.Select(t => (Name: t.Key, Result: t.Value.Interpret(this, context.WithEnvironment(selectionEnvironment).WithNoTargetType()))).ToArray();
                result = result.Include(groupKeysTypes.Select(t => t.Result));
                _diagnostics.AddErrors(groupByFields.Choose(t => !t.Item.Alias.TryGetValue(out _) && t.Item.Expression is not SynIdentifier
                                                                 ? t.Replace(TypeError.Expected("an alias for a field"))
                                                                 : Maybe<Located<TypeError>>.None)
                                      );
                var groupKeysEnv = new DictionaryEnvironment<Symbol>(groupKeysTypes.ToDictionary(t => t.Name, t => t.Result.Type.ToSymbol(origin)));
                // After grouping, each source symbol that is not already a sequence becomes a
                // sequence. For example, Price:int becomes Sequence(int). The group keys are then
                // added at their own types. This scope is rebuilt from fieldEnvironment, so the
                // expanded fields are no longer in it.
                selectionEnvironment = EnvironmentExtensions.Select(fieldEnvironment, (_, sourceSymbol) => sourceSymbol.Type.IsSequence() ? sourceSymbol : Tau.Sequence(sourceSymbol.Type).ToSymbol(origin)).Extend(groupKeysEnv);
            }
            if (filter.TryGetValue(out var filterExpr))
            {
                // "It" is treated as a special name here. Every member name counts as a possible
                // ambiguity in the filter.
                if (IsAmbiguousReference(filterExpr.Item, sourceAlias, otherAlias, sourceMembers, otherMembers, t => t == "It", t => true))
                {
                    _diagnostics.AddError(filterExpr.Replace(TypeError.AmbiguousReference()));
                }
                var filterType = filterExpr.Select(t => t.Interpret(this, context.WithEnvironment(selectionEnvironment)));
                // When the filter carries an implication, the scope is replaced by its consequent
                // for the true case. The fields and orderings typed after this see the narrowed
                // types.
                var filterCondition = filterType.Item.Implication;
                if (filterCondition.TryGetValue(out var filterTypingImplication))
                {
                    selectionEnvironment = filterTypingImplication.ConsequentWhenTrue(selectionEnvironment);
                }
                result = result.Include(filterType.RequireType(Tau.Boolean, _diagnostics).Item);
            }
            var namedResult = namedFields.Select(t => (Name: t.Key, Result: t.Value.Interpret(this, context.WithEnvironment(selectionEnvironment))));
            _diagnostics.AddErrors(fields.Choose(t => !t.Item.Alias.TryGetValue(out _) && t.Item.Expression is not SynIdentifier
                                                      ? t.Replace(TypeError.FieldWithMissingAlias())
                                                      : Maybe<Located<TypeError>>.None));
            var selectionDictionary = namedResult.ToDictionary(t => t.Name, t => t.Result.Type);
            // A wildcard adds source members that no explicit field already names, so explicit
            // fields win. When grouped, the members are passed through Groupize.
            if (wildcards.Any())
            {
                if (sourceMembers.TryGetValue(out var s))
                {
                    foreach (KeyValuePair<string, Tau> keyValuePair in isGrouped ? s.Members.Select(t => new KeyValuePair<string, Tau>(t.Key, t.Value.Groupize())) : s.Members)
                    {
                        if (!selectionDictionary.ContainsKey(keyValuePair.Key))
                        {
                            selectionDictionary.Add(keyValuePair.Key, keyValuePair.Value);
                        }
                    }
                }
                else if (sourceAlias.TryGetValue(out var wildcardAlias) && !selectionDictionary.ContainsKey(wildcardAlias))
                {
                    // With no record members, the alias itself becomes a column. It is a sequence
                    // of the element type when grouped, unless the alias is also a group key.
                    selectionDictionary.Add(wildcardAlias, !isGrouped || namedGroupFields.ContainsKey(wildcardAlias) ? elementType : Tau.Sequence(elementType));
                }
            }
            var fs = new DictionaryComplexContents(selectionDictionary);
            // A null complexSource, meaning the source was not queryable, gives a lazy sequence. A
            // queryable source gives a plain sequence.
            var incomingType = complexSource is null
                             ? Tau.LazySequence(Tau.Record(fs))
                             : Tau.Sequence(Tau.Record(fs));
            var incomingEnvironment = selectionEnvironment.Extend(fs.ToEnvironment(Maybe.None, origin));
            // Live symbols are removed from the outer scope. The selection scope and the unaliased
            // output columns are added, so orderings can refer to selected columns by name.
            var currentContext = context.WithEnvironment(context.Environment.Where(t => !t.IsLive()).Extend(incomingEnvironment));
            foreach (Located<SynOrderByField> field in orderByFields)
            {
                var realResult = field.Item.Field.Interpret(this, currentContext.WithNoTargetType());
                // Names that are selected columns are excluded from the ambiguity check, since
                // they resolve to the output.
                if (IsAmbiguousReference(field.Item.Field, sourceAlias, otherAlias, sourceMembers, otherMembers, t => t == "It", t => !namedFields.ContainsKey(t)))
                {
                    _diagnostics.AddError(field.Replace(TypeError.AmbiguousReference()));
                }
                // Ordering keys must have a simple type.
                if (!realResult.Type.IsSimpleType())
                {
                    _diagnostics.AddError(field.Replace(TypeError.NonSimpleType(realResult.Type)));
                }
                result = result.Include(realResult);
            }
            if (selectorSignature.TryGetValue(out var ss))
            {
                incomingType = Tau.Function(FunctionSignatureExtensions.ChangeReturnType(ss, incomingType));
            }
            return result.WithType(incomingType);
        }
        // Reached when the type, after any function unwrapping, is not a sequence. The result
        // carries the source's or join's type unchanged.
        _diagnostics.AddError(source.Replace(TypeError.TypeIsNotQueryable(sourceResult.Type)));
        return result;
    }
}
