using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax;
using Engine.Scripting2.Typing.Tooling;

namespace Engine.Scripting2.Typing;

/// <summary>
///     Interpreter that type checks an AST.
/// </summary>
/// <param name="universe">Type declarations that are in scope.</param>
/// <param name="modules">Modules that are in scope.</param>
/// <param name="diagnostics">Where to deposit diagnostics.</param>
/// <param name="diagnosticMode">Determines which diagnostics to create.</param>
/// <param name="onModuleAccess">
///     Action to perform when a module is accessed (module name e.g. "std"), for example to return an error when deprecated
///     modules are used.
/// </param>
internal partial class TypeCheckingInterpreter(
    IEnvironment<TypeConstructor> universe,
    IEnvironment<IModule<Symbol>> modules,
    IDiagnostics diagnostics,
    Analysis.DiagnosticMode diagnosticMode,
    Func<string, Maybe<TypeError>>? onModuleAccess = null)
    : IInterpreter<TypeResult, TypeCheckingContext>
{
    private readonly IEnvironment<TypeConstructor> _universe = universe;
    private readonly IEnvironment<IModule<Symbol>> _modules = modules;
    private readonly IDiagnostics _diagnostics = diagnostics;
    private readonly Analysis.DiagnosticMode _diagnosticMode = diagnosticMode;
    private readonly Func<string, Maybe<TypeError>>? _onModuleAccess = onModuleAccess;

    /// <summary>Shared consumption state for linear sequence checks (SEQ001).</summary>
    private readonly SequenceConsumptionTracker? _consumptionTracker =
        diagnosticMode == Analysis.DiagnosticMode.All
            ? new SequenceConsumptionTracker(diagnostics)
            : null;

    /// <summary>Records that an expression consumes a lazy sequence. Used by the dedicated <c>filter</c>/<c>map</c> item-interpreter cases.</summary>
    public void RecordSequenceConsumption(Located<ISynExpr> expr, Tau sequenceType) =>
        _consumptionTracker?.RecordConsumption(expr, sequenceType);

    /// <summary>Clears the consumed state of <paramref name="name" />.</summary>
    public void ResetSequenceConsumption(string name) =>
        _consumptionTracker?.ResetConsumption(name);

    /// <summary>
    ///     Records that <paramref name="derivedName" /> was bound to a lazy-sequence-derived value (e.g. <c>let x = y |> filter(...)</c>).
    ///     The check inspects the value expression for the lazy-source root of any <c>filter</c>/<c>map</c> chains.
    /// </summary>
    /// <param name="derivedName">Name being bound by the let.</param>
    /// <param name="valueExpr">Right-hand side of the let (the lazy-derived expression).</param>
    /// <param name="environment">Current typing environment, used to detect when the named root is itself a lazy sequence.</param>
    public void RecordSequenceDerivation(string derivedName, ISynExpr valueExpr, IEnvironment<Symbol> environment)
    {
        // The tracker exists only in DiagnosticMode.All, so every consumption method does nothing
        // in other modes.
        if (_consumptionTracker == null)
        {
            return;
        }

        // One value expression can draw on several lazy roots, such as a chain joining two
        // sequences. Each root is recorded on its own.
        foreach (var root in SynExprExtensions.FindLazySourceIdentifiers(valueExpr))
        {
            // A rebinding such as let x = x |> filter(...) would otherwise make x derived from
            // itself.
            if (root == derivedName)
            {
                continue;
            }

            // Only track derivations from a name that is actually a lazy sequence in scope.
            if (environment.Get(root).TryGetValue(out var rootSym) &&
                rootSym.Type.IsLazySequence(out _))
            {
                _consumptionTracker.RecordDerivation(derivedName, root);
            }
        }
    }

    /// <summary>Names of lazy-sequence variables already consumed in the current scope.</summary>
    public IReadOnlyCollection<string> GetConsumedSequences() =>
        _consumptionTracker?.GetConsumed() ?? EmptyConsumedNames;

    /// <summary>Returns the source location where each consumed name was first consumed in the current scope.</summary>
    public IReadOnlyDictionary<string, Parsing.Location> GetConsumptionSites() =>
        _consumptionTracker?.GetConsumptionSites() ?? EmptyConsumptionSites;

    /// <summary>
    ///     Cross-iteration tracking: after checking a loop body in an isolated scope, propagate any consumption of outer
    ///     sequence variables back to this scope so subsequent statements see them as consumed.
    /// </summary>
    public void PropagateFromLoopBody(
        IReadOnlyDictionary<string, Parsing.Location> consumedInBody,
        ISet<string> loopBodyLocals) =>
        _consumptionTracker?.PropagateFromLoopBody(consumedInBody, loopBodyLocals);

    /// <summary>Merges another scope's consumed sequences into this scope's tracker. Used by array literals.</summary>
    public void MergeConsumedSequences(IReadOnlyDictionary<string, Parsing.Location> consumed) =>
        _consumptionTracker?.MergeConsumed(consumed);

    /// <summary>
    /// This is the same mode test that decides whether the consumption tracker exists.
    /// </summary>
    private bool FullDiagnostics => _diagnosticMode == Analysis.DiagnosticMode.All;

    public TypeResult And(
        TypeCheckingContext context,
        Located<ISynExpr> left,
        Located<ISynExpr> right) =>
        CombineBooleans(context, left, right, conjunction: true);

    /// <summary>
    ///     The element type of the <c>Sequence</c> that the context's target type expects, which is also the type the
    ///     elements of an array literal are checked against. A union target is unwrapped to its first <c>Sequence</c> member.
    /// </summary>
    private static Maybe<Tau> SequenceElementTargetType(TypeCheckingContext context)
    {
        if (!context.TargetType.TryGetValue(out var target))
        {
            return Maybe.None;
        }

        if (target.IsSequence(out var directElement))
        {
            return directElement;
        }

        // Only the first Sequence member of a union is used. Any later Sequence members never
        // guide the element check.
        if (target.IsUnion(out var addends))
        {
            foreach (var addend in addends)
            {
                if (addend.IsSequence(out var addendElement))
                {
                    return addendElement;
                }
            }
        }

        return Maybe.None;
    }

    public TypeResult ArrayLiteral(
        TypeCheckingContext context,
        IReadOnlyList<Located<ISynExpr>> elements)
    {
        // An empty literal carries no element to infer from, so it is a materialized sequence of
        // Nothing.
        if (!elements.Any())
        {
            return TypeResult.FromType(Tau.MaterializedSequence(Tau.Nothing));
        }

        // Element type expected by the surrounding context, if it expects a sequence.
        var acceptedElementTarget = SequenceElementTargetType(context);

        // The elements are checked against the expected element type.
        context = context.WithTargetType(acceptedElementTarget);

        // A null value means no element has been seen yet. Maybe.None means two element types
        // could not be joined.
        Maybe<Tau>? elementType = null;
        var result = TypeResult.FromType(Tau.Sequence(Tau.Unknown));

        // Tracks whether every element satisfies the expected element type. If so, the produced sequence
        // takes the expected element type.
        var elementsAllFitAccepted = true;

        foreach (var element in elements)
        {
            var elementResult = element.Item.Interpret(this, context);

            // The first element sets the running element type. Later elements are joined with it.
            if (elementType == null)
            {
                elementType = elementResult.Type;
            }
            else if (elementType.Value.TryGetValue(out var previous))
            {
                elementType = Tau.Join(previous, elementResult.Type);
            }
            else
            {
                // Once the join has failed it is not retried, so one incompatible pair makes the
                // whole element type None.
                elementType = Maybe.None;
            }

            // The flag starts true but is always false when no expected element type exists,
            // because SelectOrFalse returns false on None.
            elementsAllFitAccepted = elementsAllFitAccepted &&
                                     acceptedElementTarget.SelectOrFalse(tt => elementResult.Type.Satisfies(tt, allowImplicitConversion: true));

            result = result.Include(elementResult);

            // Without an expected element type, the joined element type so far guides the remaining elements.
            context = context.WithTargetType(acceptedElementTarget.OrElse(elementType!.GetValueOrDefault()));
        }

        // Whenever an expected element type exists and every element satisfied it, the sequence
        // takes that type; otherwise it takes the join of the element types. Example: expected
        // Number with elements 1 and 2 gives a sequence of Number, while the same elements with no
        // expected type give the join of their types.
        var producedSequence = elementsAllFitAccepted && acceptedElementTarget.TryGetValue(out var acceptedTarget)
            ? acceptedTarget
            : elementType?.Otherwise(Tau.Unknown) ?? Tau.Unknown;
        return result.WithType(Tau.MaterializedSequence(producedSequence));
    }

    public TypeResult Boolean(
        TypeCheckingContext context,
        Located<bool> value) =>
        value.Item ? TypeResult.True : TypeResult.False;

    public TypeResult Not(
        TypeCheckingContext context,
        Located<ISynExpr> value)
    {
        var valueResult = value.Item.Interpret(this, context.WithNoTargetType());

        // An unknown primitive is accepted so that earlier errors do not cascade. The result is
        // always typed Boolean even after a mismatch.
        if (!valueResult.Type.IsBooleanOrUnknownPrimitive())
        {
            _diagnostics.AddError(value.Replace(TypeError.TypeMismatch(Tau.Boolean, valueResult.Type)));
        }

        // Negation flips any null or not-null implication, so !(x == null) narrows like x != null.
        if (valueResult.Implication.TryGetValue(out var implication))
        {
            valueResult = valueResult.WithImplication(implication.Flip());
        }

        return valueResult.WithType(Tau.Boolean);
    }

    public TypeResult Negate(
        TypeCheckingContext context,
        Located<ISynExpr> value)
    {
        var valueResult = value.Item.Interpret(this, context.WithNoTargetType());

        // As with Not, the result is Number even when the operand mismatches, which stops the
        // error from spreading outward.
        if (!valueResult.Type.IsNumberOrUnknownPrimitive())
        {
            _diagnostics.AddError(value.Replace(TypeError.TypeMismatch(Tau.Number, valueResult.Type)));
        }

        return valueResult.WithType(Tau.Number);
    }

    public TypeResult Null(
        TypeCheckingContext context) =>
        TypeResult.Null;

    public TypeResult Star(
        TypeCheckingContext context,
        Located<ISynExpr> value)
    {
        // The operand of a star is expected to be a sequence of the target type, and the result
        // wraps the operand type in a sequence.
        var valueTargetType = context.TargetType.Then(t => t.ToSequence());
        var valueResult = value.Item.Interpret(this, context.WithTargetType(valueTargetType));
        return valueResult.MapType(Tau.Sequence);
    }

    private TypeResult AddDeprecatedFunctions(Located<string> function, TypeResult result)
    {
        // The function name is matched without regard to case, so any casing of these names is
        // reported as deprecated. The result passes through unchanged.
        if (function.Item.Equals("lastOrEmpty", StringComparison.OrdinalIgnoreCase) ||
            function.Item.Equals("firstOrEmpty", StringComparison.OrdinalIgnoreCase))
        {
            _diagnostics.AddError(function.Replace(TypeError.DeprecatedFunction(function.Item)));
            return result;
        }

        return result;
    }

    public TypeResult MemberCall(
        TypeCheckingContext context,
        Located<ISynExpr> container,
        Located<string> memberName,
        IReadOnlyList<Located<ISynExpr>> arguments,
        Located<Unit> dotCharacter)
    {
        // A module access such as std.f is resolved before the container is interpreted as a
        // value. This way a module name is never reported as an unknown variable.
        if (GetModule(container).TryGetValue(out var moduleEntry))
        {
            var (origin, module) = moduleEntry;
            if (module.Environment.Get(memberName.Item).TryGetValue(out var moduleMember))
            {
                _diagnostics.AddHint(memberName.Location, memberName.Item, moduleMember.WithOrigin(origin));
                // A function defined in a module whose name matches one of the linear
                // sequence consumers (e.g. `std.Filter`) is still a consumer; record it.
                return FunctionCall(context, memberName.Replace(TypeResult.FromType(moduleMember.Type)),
                    arguments, isConsuming: ConsumingFunctionNames.Contains(memberName.Item));
            }

            _diagnostics.AddError(memberName.Replace(TypeError.UnknownVariable(memberName.Item)));
            // An unknown module member still has its arguments checked, against Any, so errors
            // inside them are reported.
            return FunctionCall(context, memberName.Replace(TypeResult.Any), arguments, false);
        }

        var containerResult = container.Item.Interpret(this, context.WithNoTargetType());
        containerResult = AddDeprecatedFunctions(memberName, containerResult);
        var containerOrigin = new BoundOrigin(container.Location);

        // Record sequence consumption when the called function consumes the receiver (e.g. filter, map)
        if (FullDiagnostics && ConsumingFunctionNames.Contains(memberName.Item))
        {
            _consumptionTracker?.RecordConsumption(container, containerResult.Type);
        }

        // Auto-complete suggestions for the dot.
        if (FullDiagnostics)
        {
            var suggestion = FindValueDotSuggestions(context, containerResult, containerOrigin);
            _diagnostics.AddSuggestion(dotCharacter.Replace(suggestion));
        }

        // Check whether the member name resolves to a subprogram of the container type (self-function).
        var envMemberSym = context.Environment.Get(memberName.Item);
        var selfFunction = envMemberSym.Then(t => t.Type.ToFunction());
        if (selfFunction.TryGetValue(out var selfFn))
        {
            // A generic self-function is specialized from the receiver type before the fit check.
            // Otherwise a generic signature could fail to fit a concrete receiver.
            if (selfFn.IsGeneric())
            {
                selfFn = TypeInferrer.SpecializeByInferenceOnFirstArgument(selfFn, containerResult.Type, _universe);
                selfFunction = Maybe.Some(selfFn);
            }
            if (!selfFn.FitsSelfCaller(containerResult.Type))
            {
                // A function with no arguments cannot take the receiver, so it is reported as a
                // wrong argument count rather than a type mismatch.
                if (selfFn.Args.Count == 0)
                {
                    _diagnostics.AddError(memberName.Replace(TypeError.WrongArgumentCount(selfFn.RenderAsString())));
                }
                else if (!selfFn.IsSelfFunction)
                {
                    _diagnostics.AddError(memberName.Replace(TypeError.NotASelfFunction(memberName.Item)));
                }
                else
                {
                    _diagnostics.AddError(container.Replace(TypeError.TypeMismatch(
                        selfFn.Arguments().First().Item2, containerResult.Type)));
                }
            }
        }

        // Record fields take priority over self-functions of the same name. The self-function is
        // tried only when the record has no such field.
        if (!containerResult.Type.IsAny() &&
            containerResult.Type.IsRecord(out var recordContents))
        {
            if (recordContents.Member(memberName.Item).TryGetValue(out var memberType))
            {
                var result = FunctionCall(context, memberName.Replace(TypeResult.FromType(memberType)),
                    arguments, false);
                // Include the container result (even if only for the implications).
                return result.Include(containerResult);
            }

            // The member is not a field of the record. It may instead be a self-function for the record
            // type; if so, the receiver is applied as its first argument.
            if (selfFunction.TryGetValue(out var functionSignature))
            {
                // ApplyFirst binds the receiver as the first argument. The remaining signature is
                // then checked against the explicit arguments.
                var receiverAdjusted = containerResult
                    .WithType(Tau.Function(functionSignature.ApplyFirst(containerResult.Type)));
                return FunctionCall(context, memberName.Replace(receiverAdjusted), arguments, false);
            }

            // There is definitely no member name defined for this type.
            _diagnostics.AddError(memberName.Replace(TypeError.UnknownMember(memberName.Item)));
            // On an unknown member the container result is returned unchanged, not Any.
            return containerResult;
        }

        if (selfFunction.TryGetValue(out var selfFn2))
        {
            var fnAdjustedResult = containerResult.WithType(
                Tau.Function(selfFn2.ApplyFirst(containerResult.Type)));
            // Hover info for the self-function applied to the receiver.
            if (FullDiagnostics)
            {
                var envSym = context.Environment.Get(memberName.Item);
                var envOrigin = envSym.Select(t => t.Origin);
                if (envOrigin.TryGetValue(out var origin))
                {
                    _diagnostics.AddHint(memberName.Location, memberName.Item,
                        fnAdjustedResult.Type.ToSymbol(origin, envMemberSym.Select(t => t.DocComment).Otherwise("")));
                }
            }

            return FunctionCall(context, memberName.Replace(fnAdjustedResult), arguments, false);
        }
        else
        {
            _diagnostics.AddError(
                memberName.Replace(TypeError.UnknownSelfFunction(memberName.Item, !containerResult.Type.IsAny())));
            return containerResult;
        }
    }

    private Maybe<(Origin, IModule<Symbol>)> GetModule(Located<ISynExpr> expr)
    {
        if (expr.Item.IsSingleIdentifier(out var member))
        {
            if (_modules.Get(member).TryGetValue(out var module))
            {
                // Check whether the module is deprecated.
                if (_onModuleAccess?.Invoke(member).TryGetValue(out var error) == true)
                {
                    _diagnostics.AddError(expr.Replace(error));
                }
                return ((Origin)new ModuleOrigin(member), module).ToSome();
            }
        }

        // Nested modules such as a.b.c resolve by recursion on the parent. The origin of the
        // top-level module is kept for every submodule.
        if (expr.Item.IsDot(out var parent, out var member2))
        {
            if (GetModule(parent).TryGetValue(out var parentModuleResult))
            {
                return parentModuleResult.Item2.Modules.Get(member2.Item)
                    .Select(m => (parentModuleResult.Item1, m));
            }
        }

        return Maybe.None;
    }

    private Maybe<TypeResult> TryModuleDot(Located<ISynExpr> container, Located<Maybe<string>> member,
        Located<Unit> dotCharacter)
    {
        if (GetModule(container).TryGetValue(out var moduleEntry))
        {
            var (origin, module) = moduleEntry;
            var suggestion = Suggestion.FromModule(module, origin);

            // A trailing dot with no member name yet returns Any, so a half-typed expression
            // raises no further errors while completion is offered.
            if (!member.Item.TryGetValue(out var moduleMemberName))
            {
                if (FullDiagnostics)
                {
                    _diagnostics.AddSuggestion(dotCharacter.Replace(suggestion));
                }

                // Module has no suffix (because the user is probably completing a module member).
                return TypeResult.Any;
            }

            if (FullDiagnostics)
            {
                _diagnostics.AddSuggestion(dotCharacter.Replace(suggestion));
            }

            var symbol = module.Environment.Get(moduleMemberName)
                .Select(t => TypeResult.FromType(t.Type));

            if (symbol.TryGetValue(out var type))
            {
                return type;
            }

            _diagnostics.AddError(member.Replace(TypeError.UnknownVariable(moduleMemberName)));
            return TypeResult.Any;
        }

        return Maybe.None;
    }

    private Suggestion FindValueDotSuggestions(TypeCheckingContext context, TypeResult containerResult, Origin containerOrigin)
    {
        // Provide auto-complete suggestions for self-functions which belong to the container type.
        var selfFunctionSuggestions = Suggestion.FromTypingEnvironment(context.Environment.Where(
            x => IsSelfFunctionForType(x.Type, containerResult.Type)),
            isMemberList: true, AutoCompleteAction.Insert);
        // Self-function suggestions are always offered. Record-field and sequence-member
        // suggestions are added on top of them.
        var suggestion = selfFunctionSuggestions;

        // Provide auto-complete suggestions for record fields.
        if (containerResult.IsRecordOrNullableRecord(out var containerRecord))
        {
            var recordSuggestions =
                Suggestion.FromTypingEnvironment(containerRecord.ToEnvironment(Maybe.None, containerOrigin),
                    isMemberList: true, AutoCompleteAction.Insert);
            suggestion = suggestion.Concat(recordSuggestions);
        }

        // Provide auto-complete suggestions for sequence-of-records fields.
        if (containerResult.Type.IsSequence(out var sequenceType))
        {
            if (sequenceType.ToRecord().TryGetValue(out var sequenceRecord))
            {
                var sequenceOfRecordSuggestions =
                    Suggestion.FromTypingEnvironment(
                        sequenceRecord.ToEnvironment(Maybe.None, containerOrigin)
                            .Select(x => Tau.Sequence(x.Type).ToSymbol(x.Origin)),
                        isMemberList: true, AutoCompleteAction.Insert);
                suggestion = suggestion.Concat(sequenceOfRecordSuggestions);
            }
        }

        return suggestion;
    }

    private TypeResult DotRecord(
        TypeResult containerResult,
        IComplexContents contents,
        Parsing.Location memberLocation,
        string memberName,
        Located<Unit> dotCharacter,
        Suggestion suggestion,
        Origin containerOrigin)
    {
        if (contents.Member(memberName).TryGetValue(out var memberValueType))
        {
            // An access to an optional member is reported but still typed. The remaining checks go
            // on using the member's declared type.
            if (contents.IsOptional(memberName))
            {
                _diagnostics.AddError(memberLocation.Replace(TypeError.AccessOptionalMember(memberName)));
            }

            // To access a member in a nullable record, we need to consider the nullness of each.
            if (containerResult.Type.IsNullable(out var innerContainerType, out var containerNullness))
            {
                if (memberValueType.IsNullable(out var innerMemberType, out var memberNullness))
                {
                    memberValueType = Tau.Nullable(innerMemberType,
                        containerNullness == Nullness.KnownNull ? Nullness.KnownNull : memberNullness);
                }
                else if (containerNullness != Nullness.KnownNotNull)
                {
                    memberValueType = Tau.Nullable(memberValueType,
                        containerNullness == Nullness.KnownNull ? Nullness.KnownNull : Nullness.Unknown);
                }
            }

            if (FullDiagnostics)
            {
                _diagnostics.AddHint(memberLocation, memberName,
                    memberValueType.ToSymbol(containerOrigin, contents.MemberDocComment(memberName).Otherwise("")));
                _diagnostics.AddSuggestion(dotCharacter.Replace(suggestion));
            }

            return containerResult.WithType(memberValueType);
        }

        // An unknown record member is reported in every mode, like sequence and non-record access.
        if (FullDiagnostics)
        {
            _diagnostics.AddSuggestion(dotCharacter.Replace(suggestion));
        }

        _diagnostics.AddError(memberLocation.Replace(TypeError.UnknownMember(memberName)));

        return containerResult.WithType(Tau.Any);
    }

    private TypeResult DotSequence(
        TypeResult containerResult,
        IComplexContents contents,
        Parsing.Location memberLocation,
        string memberName,
        Located<Unit> dotCharacter,
        Suggestion suggestion,
        Origin containerOrigin)
    {
        if (FullDiagnostics)
        {
            // Auto-complete suggestions for the members of the sequence's records
            _diagnostics.AddSuggestion(dotCharacter.Replace(suggestion));
        }

        if (contents.Member(memberName).TryGetValue(out var memberValueType))
        {
            // Accessing a member of a sequence of records gives a sequence of the member's values.
            _diagnostics.AddHint(memberLocation, memberName,
                Tau.Sequence(memberValueType).ToSymbol(containerOrigin));
            return containerResult.WithType(Tau.Sequence(memberValueType));
        }

        // We don't need to add the suggestion here because we've done so already.
        _diagnostics.AddError(memberLocation.Replace(TypeError.UnknownMember(memberName)));
        return containerResult.WithType(Tau.Any);
    }

    public TypeResult Dot(
        TypeCheckingContext context,
        Located<ISynExpr> container,
        Located<Maybe<string>> member,
        Located<Unit> dotCharacter)
    {
        if (TryModuleDot(container, member, dotCharacter).TryGetValue(out var moduleResult))
        {
            return moduleResult;
        }

        var containerResult = container.Item.Interpret(this, context.WithNoTargetType());
        var containerOrigin = new BoundOrigin(container.Location);
        var suggestion = FindValueDotSuggestions(context, containerResult, containerOrigin);

        if (!member.Item.TryGetValue(out var memberName))
        {
            if (FullDiagnostics)
            {
                _diagnostics.AddSuggestion(dotCharacter.Replace(suggestion));
            }

            return containerResult.WithType(Tau.Any);
        }

        // Records, including nullable records, are checked before sequences of records. A value
        // that matches both takes record semantics.
        if (containerResult.IsRecordOrNullableRecord(out var contents1))
        {
            return DotRecord(containerResult, contents1, member.Location, memberName, dotCharacter, suggestion,
                containerOrigin);
        }

        if (containerResult.IsSequenceOfRecords(out var contents))
        {
            return DotSequence(containerResult, contents, member.Location, memberName, dotCharacter, suggestion,
                containerOrigin);
        }

        if (FullDiagnostics)
        {
            _diagnostics.AddSuggestion(dotCharacter.Replace(suggestion));
        }

        _diagnostics.AddError(container.Replace(TypeError.NotARecord()));
        return containerResult.WithType(Tau.Any);
    }

    private bool IsSelfFunctionForType(Tau func, Tau caller) =>
        func.ToFunction().TryGetValue(out var signature) &&
        signature.IsSelfFunction &&
        (signature.FitsSelfCaller(caller) ||
         (signature.IsGeneric() &&
          TypeInferrer.SpecializeByInferenceOnFirstArgument(signature, caller, _universe).FitsSelfCaller(caller)));

    /// <summary>
    ///     Whether a value of type <paramref name="left" /> can ever equal a value of type <paramref name="right" />.
    /// </summary>
    private bool CanCompareTypes(Tau left, Tau right)
    {
        // We can compare unknown/any primitives to other primitive types.
        if (left.IsAny() || left.IsUnknown() || right.IsAny() || right.IsUnknown())
        {
            return true;
        }

        // Nullness does not matter for whether the types can be compared.
        left = left.TraverseNullable();
        right = right.TraverseNullable();

        // Refinements don't affect what the underlying values can be, only what traits hold implicitly.
        if (left.IsRefined(out _, out var leftInner))
        {
            left = leftInner;
        }

        if (right.IsRefined(out _, out var rightInner))
        {
            right = rightInner;
        }

        // A union is comparable if any of its members is comparable with the other side.
        if (left.IsUnion(out var leftUnion) && leftUnion.Any(t => CanCompareTypes(t, right)))
        {
            return true;
        }

        if (right.IsUnion(out var rightUnion) && rightUnion.Any(t => CanCompareTypes(t, left)))
        {
            return true;
        }

        // Records are compared label by label, and only on the labels both have. Records with no
        // common labels are therefore always comparable.
        if (left.IsRecord(out var leftContents) && right.IsRecord(out var rightContents))
        {
            return leftContents.CommonLabels(rightContents).All(l =>
                CanCompareTypes(leftContents.Member(l).Otherwise(Tau.Any), rightContents.Member(l).Otherwise(Tau.Any)));
        }

        // Satisfaction in either direction is enough, so Number compared with a refined or
        // narrower number type is allowed.
        return (left.Satisfies(right, allowImplicitConversion: true) ||
                right.Satisfies(left, allowImplicitConversion: true));
    }

    private TypeResult Equate(
        TypeCheckingContext context,
        Located<ISynExpr> left,
        Located<ISynExpr> right,
        bool not)
    {
        var leftResult = left.Item.Interpret(this, context.WithNoTargetType());
        // The left type becomes the target for the right side, so literals on the right are
        // checked against what they are compared with.
        var rightResult = right.Item.Interpret(this, context.WithTargetType(leftResult.Type));

        // The same single identifier on both sides is reported, and checking still goes on to
        // produce a type.
        if (left.Item.IsSingleIdentifier(out var leftId) && right.Item.IsSingleIdentifier(out var rightId) &&
                 leftId == rightId)
        {
            _diagnostics.AddError(left.Union(right).Replace(TypeError.ComparingIdentifierWithItself(leftId)));
        }

        if (leftResult.Type.IsAny() || rightResult.Type.IsAny() || leftResult.Type.IsUnknown() ||
            rightResult.Type.IsUnknown())
        {
            return TypeResult.Combine(leftResult, rightResult, Tau.Boolean);
        }

        // XOR selects the case where exactly one side is the null literal. A comparison of null
        // with null falls through to the general path.
        if (leftResult.Type.IsNull() ^ rightResult.Type.IsNull())
        {
            var nonNullExpr = rightResult.Type.IsNull() ? left : right;
            return EquateWithNull(leftResult, rightResult,
                nonNullExpr.Item.IsMemberPath(out var memberPath) ? memberPath.ToSome() : Maybe.None, not,
                left.Union(right).Location);
        }

        if (!CanCompareTypes(leftResult.Type, rightResult.Type))
        {
            _diagnostics.AddError(left.Union(right)
                .Replace(TypeError.InvalidComparison(leftResult.Type, rightResult.Type)));
        }

        // x == y, with x nullable and y not, implies that x is not null. This holds only for ==,
        // so no implication is added when not is true.
        if (!not &&
            leftResult.Type.IsNullable(out _, out var leftN) &&
            !rightResult.Type.IsNullable(out _, out var rightN) &&
            left.Item.IsMemberPath(out var leftTrackable))
        {
            return TypeResult.Boolean.WithImplication(new NotNullImplication(leftTrackable));
        }

        return TypeResult.Boolean;
    }

    /// <summary>
    ///     Interpret comparison between a nullable value and the value 'null'. The nullable value may be a member path, such as
    ///     'x' in 'x != null', or derived, such as `call(x) == null`.
    /// </summary>
    /// <param name="leftResult">The type result of the LHS.</param>
    /// <param name="rightResult">The type result of the RHS.</param>
    /// <param name="comparedPath">Optional member path. Only present when a member path is tested.</param>
    /// <param name="not">Whether the comparison is '==' or '!='.</param>
    /// <param name="expressionLocation">Location of whole expression, used for diagnostics.</param>
    private TypeResult EquateWithNull(
        TypeResult leftResult,
        TypeResult rightResult,
        Maybe<MemberPath> comparedPath,
        bool not,
        Parsing.Location expressionLocation)
    {
        var concreteResult = rightResult.Type.IsNull() ? leftResult : rightResult;

        var typeResult = TypeResult.Boolean;

        // A value with a nullable type can be known to be null due to an implication.
        // A value with a base type cannot be null. The value may be unknown, in which case it could still be null.
        if (!concreteResult.Type.IsUnknownPrimitive())
        {
            // A non-nullable type, or one already known to be not null, cannot equal null, so the
            // test is reported as always false. An unknown primitive is exempt, because it may
            // still be null.
            if (concreteResult.Type.IsNotNullNullable(out _) || !concreteResult.Type.IsNullable(out _))
            {
                _diagnostics.AddError(expressionLocation.Replace(TypeError.ValueWillNotBeNull(concreteResult.Type)));
            }
        }

        // A value already known to be null makes the test constant. No implication is produced in
        // that case, since narrowing would give nothing.
        if (concreteResult.Type.IsNull() ||
            (concreteResult.Type.IsNullable(out _, out var memberNullness) && memberNullness == Nullness.KnownNull))
        {
            _diagnostics.AddError(expressionLocation.Replace(TypeError.ValueWillDefinitelyBeNull()));
        }
        else
        {
            // Only a compared member path can carry an implication.
            if (comparedPath.TryGetValue(out var valueToTest))
            {
                // With != the branch where the test holds narrows the path to not null. With == it
                // narrows the path to null.
                typeResult = not
                    ? typeResult.WithImplication(new NotNullImplication(valueToTest))
                    : typeResult.WithImplication(new NullImplication(valueToTest));
            }
        }

        return typeResult;
    }

    public TypeResult NotEqual(
        TypeCheckingContext context,
        Located<ISynExpr> left,
        Located<ISynExpr> right) =>
        Equate(context, left, right, true);
}
