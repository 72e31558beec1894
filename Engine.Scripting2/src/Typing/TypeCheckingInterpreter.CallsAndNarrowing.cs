/*
 * Type-checks function calls, case expressions, type-narrowing tests, explicit generic
 * specialisation, default, like, in/not in and holes, reporting problems to the shared
 * _diagnostics sink. A call interprets its callee first, then checks each argument against a
 * signature that is re-specialised by inference as arguments are seen, and turns '_' arguments
 * into a partially applied function type. TypeNarrowing attaches implications to its boolean
 * result, and Case consumes them: each branch sees its condition as true, and later branches see
 * it as false. When a _consumptionTracker is present, Case snapshots and restores it so that every
 * branch starts from the same consumption state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Engine.Scripting2.Syntax;
using Engine.Scripting2.Syntax.Types;
using Engine.Scripting2.Parsing;

namespace Engine.Scripting2.Typing;

internal partial class TypeCheckingInterpreter
    : Scripting2.Syntax.IInterpreter<TypeResult, TypeCheckingContext>
{
    /// <summary>
    /// Consumption is only worked out when FullDiagnostics is on. The callee is interpreted without
    /// a target type and the arguments are checked by the private overload. Only a callee written
    /// as a bare identifier is then passed through AddDeprecatedFunctions, with that identifier's
    /// name and location.
    /// </summary>
    public TypeResult FunctionCall(TypeCheckingContext context, Located<ISynExpr> function, IReadOnlyList<Located<ISynExpr>> arguments)
    {
        var isConsuming = FullDiagnostics && IsConsumingFunctionExpr(function.Item);
        var result = FunctionCall(context, function.Replace(function.Item.Interpret(this, context.WithNoTargetType())), arguments, isConsuming);

        if (function.Item.IsSingleIdentifier(out var identifier))
        {
            result = AddDeprecatedFunctions(function.Replace(identifier), result);
        }
        return result;
    }

    /// <summary>
    /// Only the final field name of a dot expression is looked up, so the receiver does not affect
    /// the answer. Any callee shape other than a bare name or a dot yields false.
    /// </summary>
    private static bool IsConsumingFunctionExpr(ISynExpr function)
    {
        if (function.IsSingleIdentifier(out var name))
        {
            return ConsumingFunctionNames.Contains(name);
        }
        if (function.IsDot(out _, out var field))
        {
            return ConsumingFunctionNames.Contains(field.Item);
        }
        return false;
    }

    private TypeResult FunctionCall(TypeCheckingContext context, Located<TypeResult> function, IReadOnlyList<Located<ISynExpr>> arguments, bool isConsuming = false)
    {
        var baseResult = function.Item;
        var argResult = baseResult;

        // If the function is Any, we infer that the result is Any
        if (baseResult.Type.IsAny())
        {
            // An Any callee skips all arity and argument checks. Its arguments are still
            // interpreted, with no target, so their own diagnostics appear and their results are
            // combined into an Any result.
            return TypeResult.Combine(arguments.Select(a => a.Item.Interpret(this, context.WithNoTargetType())), Tau.Any);
        }

        if (!baseResult.Type.IsFunction(out var functionSignature))
        {
            _diagnostics.AddError(function.Replace(TypeError.NotAFunction(baseResult.Type)));
            // The arguments of a non-function callee are still interpreted, keeping the caller's
            // context, so that errors inside them are reported too.
            return argResult.Include(arguments.Select(a => a.Item.Interpret(this, context)));
        }

        var hasVariadicArg = functionSignature.IsVariadic;
        var hasSequenceArg = false;

        var placeholderArgIndices = new List<int>();

        var argIndex = 0;
        foreach (var argument in arguments)
        {
            // Variadic signatures take every target from GetVariadicArgumentType. Non-variadic
            // ones use the declared type within Args, and Any for surplus arguments, whose excess
            // is reported by the later count check.
            var hasUnvariadicArg = argIndex < functionSignature.Args.Count || hasVariadicArg;
            var target = hasVariadicArg
                ? functionSignature.GetVariadicArgumentType(argIndex)
                : hasUnvariadicArg
                    ? functionSignature.GetArgumentType(argIndex)
                    : Tau.Any;

            // Placeholder: a bare '_' in argument position becomes a partial application slot
            if (argument.Item.IsSingleIdentifier(out var identifier) && identifier == "_")
            {
                // A placeholder in a declared position that has a default is an error. Positions
                // past Args have no default to check.
                if (argIndex < functionSignature.Args.Count)
                {
                    var _def = functionSignature.GetArgumentDefault(argIndex);
                    if (_def.IsSome)
                    {
                        _diagnostics.AddError(argument.Replace(TypeError.PartialCallWithOptionalArgument()));
                    }
                }
                // If the calling context expects a function, use its argument type at this position
                // as the specialisation hint. Only applies to non-variadic signatures.
                var contextFn = context.TargetType
                    .Bind(t => t.ToFunction())
                    .Select(f => f.GetVariadicArgumentType(argIndex));
                // Context-driven specialisation only happens for a declared position in a
                // non-variadic signature, which matches the rule used for ordinary arguments
                // below.
                if (contextFn.TryGetValue(out var calleeArg) && hasUnvariadicArg && !hasVariadicArg)
                {
                    functionSignature = TypeInferrer.SpecializeByInference(functionSignature, calleeArg, argIndex, _universe);
                }
                // Placeholders are neither interpreted, type-checked nor recorded as consumed;
                // only their index is kept, in call order.
                placeholderArgIndices.Add(argIndex++);
                continue;
            }

            var argType = argument.Item.Interpret(this, context.WithTargetType(target));
            if (isConsuming)
            {
                _consumptionTracker?.RecordConsumption(argument, argType.Type);
            }
            argResult = argResult.Include(argType);

            // Each argument re-specialises the signature, so later arguments are checked against
            // what earlier ones inferred. For example, with (a: T, b: T), the first argument's
            // type binds T and the second is then compared with that type.
            if (hasUnvariadicArg && !hasVariadicArg)
            {
                functionSignature = TypeInferrer.SpecializeByInference(functionSignature, argType.Type, argIndex, _universe);
            }

            if (!argType.Type.Satisfies(functionSignature.GetVariadicArgumentType(argIndex), true))
            {
                // When the parameter has no name, the argument's index is shown as text instead,
                // e.g. "2".
                _diagnostics.AddError(argument.Replace(TypeError.WrongArgumentType(functionSignature.GetVariadicArgumentName(argIndex).Otherwise(argIndex.ToString()), functionSignature.GetVariadicArgumentType(argIndex), argType.Type)));
            }

            // A sequence passed in the last declared position of a variadic signature sets
            // hasSequenceArg, which keeps the upper arity bound at Args.Count below.
            if (hasVariadicArg && argIndex == functionSignature.Args.Count - 1 && argType.Type.IsSequence())
            {
                hasSequenceArg = true;
            }
            argIndex++;
        }

        var requiredArgCount = functionSignature.GetRequiredArgumentCount();
        var argumentCount = functionSignature.Args.Count;

        // The variadic parameter may receive nothing, so one fewer argument is required. If
        // GetRequiredArgumentCount gives 3 for (a, b, ...rest), two arguments suffice, and there
        // is no upper bound unless a sequence filled the variadic slot.
        if (hasVariadicArg)
        {
            requiredArgCount--;
        }
        if (hasVariadicArg && !hasSequenceArg)
        {
            argumentCount = int.MaxValue;
        }

        // The count includes placeholders, so F(1, _) counts as two arguments.
        if (arguments.Count() < requiredArgCount || arguments.Count() > argumentCount)
        {
            _diagnostics.AddError(function.Replace(TypeError.WrongArgumentCount(functionSignature.RenderAsString())));
        }

        // Partial application like F(1, _) yields a function that takes the placeholder arguments
        if (functionSignature.IsGeneric() && !placeholderArgIndices.Any())
        {
            _diagnostics.AddError(function.Replace(TypeError.GenericFunctionMustBeSpecialized()));
            return argResult;
        }
        if (placeholderArgIndices.Any())
        {
            // The resulting function takes only the placeholder positions, in call order, keeping
            // their names and types and the return type. Defaults are copied only for declared
            // positions, and all generic names carry over. F(1, _) against F(a, b) yields a
            // function of (b).
            var builder = new FunctionSignatureBuilder(functionSignature.Scope)
                .SetReturnType(functionSignature.ReturnType);
            foreach (var placeholderIndex in placeholderArgIndices)
            {
                builder.AddArgument(
                    functionSignature.GetVariadicArgumentName(placeholderIndex),
                    functionSignature.GetVariadicArgumentType(placeholderIndex),
                    placeholderIndex < functionSignature.Args.Count
                        ? functionSignature.GetArgumentDefault(placeholderIndex)
                        : (Maybe<ISynExpr>)Maybe.None);
            }
            foreach (var typeArgName in functionSignature.GenericArgumentNames)
            {
                builder.AddTypeArgument(typeArgName);
            }
            argResult = argResult.WithType(Tau.Function(builder.Build()));
        }
        else
        {
            argResult = argResult.WithType(functionSignature.ReturnType);
        }

        return argResult;
    }

    /// <summary>
    /// Conditions must be boolean. Each condition is interpreted in an environment narrowed by the
    /// falsity of all earlier conditions. Its result is interpreted with the condition's
    /// implication assumed true.
    /// </summary>
    public TypeResult Case(TypeCheckingContext context, IReadOnlyList<Located<SynCase>> cases, Located<ISynExpr> defaultCase)
    {
        var caseType = TypeResult.Any;
        var currentEnvironment = context.Environment;
        var branchTypes = new List<Tau>();
        // With no tracker, snapshot and branchSnapshots are both null and all consumption
        // bookkeeping is skipped.
        var snapshot = _consumptionTracker?.TakeSnapshot();
        var branchSnapshots = snapshot is not null ? new List<ConsumptionSnapshot>() : null;

        foreach (var @case in cases.Select(c => c.Item))
        {
            if (snapshot is not null)
            {
                // Restoring before each condition keeps consumptions made in earlier branches from
                // leaking into later ones.
                _consumptionTracker!.RestoreSnapshot(snapshot);
            }

            var conditionResult = @case.Condition.Item.Interpret(this, context.WithEnvironment(currentEnvironment));
            caseType = caseType.Include(conditionResult);
            if (!conditionResult.Type.Satisfies(Tau.Boolean, true))
            {
                _diagnostics.AddError(@case.Condition.Replace(TypeError.TypeMismatch(Tau.Boolean, conditionResult.Type)));
            }

            // Conditions without an implication get NoImplication, so the true and false
            // environments are handled the same way either way.
            var impl = conditionResult.Implication.Otherwise(NoImplication.Instance);

            var resultType = @case.Result.Select(e => e.Interpret(this, context.WithEnvironment(currentEnvironment).WithTrueImplication(impl)));
            branchTypes.Add(resultType.Item.Type);
            branchSnapshots?.Add(_consumptionTracker!.TakeSnapshot());

            // Later conditions and the default branch are checked assuming this condition was
            // false.
            currentEnvironment = impl.ConsequentWhenFalse(currentEnvironment);
        }
        if (snapshot is not null)
        {
            // The default starts from the pre-case consumption state and sees an environment where
            // every condition was false.
            _consumptionTracker!.RestoreSnapshot(snapshot);
        }
        var resultDefaultCase = defaultCase.Item.Interpret(this, context.WithEnvironment(currentEnvironment));
        caseType = caseType.Include(resultDefaultCase);
        branchTypes.Add(resultDefaultCase.Type);
        branchSnapshots?.Add(_consumptionTracker!.TakeSnapshot());

        if (snapshot is not null && branchSnapshots is not null)
        {
            // FinalizeBranches receives the pre-case snapshot and one snapshot per branch, in case
            // order, with the default last.
            _consumptionTracker!.FinalizeBranches(snapshot, branchSnapshots);
        }

        // The target type wins when every branch satisfies it. Otherwise the branch types are
        // joined, and if no join exists an incompatibility is reported at the default case.
        if (context.TargetType.TryGetValue(out var target) && branchTypes.All(t => t.Satisfies(target, true)))
        {
            caseType = caseType.WithType(target);
        }
        else if (Tau.Join(branchTypes).TryGetValue(out var joinedType))
        {
            caseType = caseType.WithType(joinedType);
        }
        else
        {
            _diagnostics.AddError(defaultCase.Replace(TypeError.IncompatibleCaseResults()));
        }

        return caseType;
    }

    /// <summary>
    /// The test is always boolean, combining the value's and the type expression's results. An
    /// implication is attached only when the value is a member path.
    /// </summary>
    public TypeResult TypeNarrowing(TypeCheckingContext context, Located<ISynExpr> value, Located<TypeExpression> typeExpression, bool isNegated)
    {
        var result = value.Item.Interpret(this, context.WithNoTargetType());
        var typeResult = typeExpression
            .Select(e => e.ToTypeResult(context.Environment, _universe, _modules, _diagnostics))
            .Item;
        var boolResult = TypeResult.Combine(result, typeResult, Tau.Boolean);

        // A null test on a member path is treated as an equality comparison with null; other null
        // tests take the general route below.
        if (typeResult.Type.IsNull() && value.Item.IsMemberPath(out var path))
        {
            // Restrict path to may be null
            return EquateWithNull(result, TypeResult.FromType(Tau.Null), path, isNegated, Located.Union(value, typeExpression).Location);
        }

        var joinedType = Tau.Meet(result.Type, typeResult.Type);
        // canNarrow means the value already fits the tested type, so the test cannot fail; an Any
        // value never counts. hasMeet means the two types overlap in something other than Nothing.
        var canNarrow = result.Type.Satisfies(typeResult.Type, false) && !result.Type.IsAny();
        var hasMeet = joinedType.TryGetValue(out var meetType)
            && !meetType.IsNothing();

        // Plain test: if the value already fits, the test is truistic; if the types overlap, the
        // path narrows to the meet; if they do not overlap, the test is impossible. A negated test
        // swaps the two errors, and its implication is built with the negation flag set.
        if (!isNegated)
        {
            if (canNarrow)
            {
                _diagnostics.AddError(Located.Union(value, typeExpression).Replace(TypeError.TruisticTypeNarrowing()));
            }
            else if (hasMeet)
            {
                if (value.Item.IsMemberPath(out path))
                {
                    boolResult = boolResult.WithImplication(new TypeNarrowingImplication(result.Type, meetType, path, false));
                }
            }
            else
            {
                _diagnostics.AddError(Located.Union(value, typeExpression).Replace(TypeError.ImpossibleTypeNarrowing()));
            }
        }
        else
        {
            if (canNarrow)
            {
                _diagnostics.AddError(Located.Union(value, typeExpression).Replace(TypeError.ImpossibleTypeNarrowing()));
            }
            else if (!hasMeet)
            {
                _diagnostics.AddError(Located.Union(value, typeExpression).Replace(TypeError.TruisticTypeNarrowing()));
            }
            else
            {
                if (value.Item.IsMemberPath(out path))
                {
                    boolResult = boolResult.WithImplication(new TypeNarrowingImplication(result.Type, meetType, path, true));
                }
            }
        }

        return boolResult;
    }

    /// <summary>
    /// Explicit type arguments are matched to the generic names by position. A '_' becomes a dead
    /// reference and is left out of the substitution, so that parameter stays generic. For example,
    /// F&lt;_, X&gt; on F&lt;A, B&gt; substitutes only B.
    /// </summary>
    public TypeResult FunctionSpecialization(TypeCheckingContext context, Located<ISynExpr> function, IEnumerable<Located<TypeExpression>> arguments)
    {
        var result = function.Item.Interpret(this, context.WithNoTargetType());

        // The arguments are materialised once so that the repeated Count and Select calls below
        // iterate the same list.
        arguments = [.. arguments];

        if (result.Type.IsFunction(out var functionSignature))
        {
            if (!functionSignature.IsGeneric())
            {
                _diagnostics.AddError(function.Replace(TypeError.FunctionIsNotGeneric()));
            }
            else if (arguments.Count() != functionSignature.GenericArgumentNames.Count)
            {
                _diagnostics.AddError(function.Replace(TypeError.WrongGenericFunctionArity(functionSignature.GenericArgumentNames)));
            }

            var argTypes = arguments.Select(a => a.Item.IsSingleTypeApplication(out var id) && id == "_"
                ? TypeResult.FromType(Tau.DeadReference("_"))
                : a.Item.ToTypeResult(context.Environment, _universe, _modules, _diagnostics)).ToList();
            result = result.Include(argTypes);

            // Substitution only happens when the counts match. A mismatch has already been
            // reported, and the callee's type is returned unchanged.
            if (arguments.Count() == functionSignature.GenericArgumentNames.Count)
            {
                // Leave '_' entries out of the substitution so those type arguments stay generic
                var sub = functionSignature.GenericArgumentNames.Zip(argTypes, (name, type) => (name, type))
                    .Where(a => !a.Item2.Type.IsReferenceTo("_"))
                    .ToDictionary(a => a.Item1, a => a.Item2.Type);

                var isSpecialized = result.Type.Accept(new SpecializationVisitor(sub, functionSignature.Scope), Unit.Instance).ToFunction();

                if (isSpecialized.TryGetValue(out var specializedSignature))
                {
                    // The specialised signature keeps the substitution and lists, as still
                    // generic, only the names absent from it, such as those given '_'.
                    return result.WithType(Tau.Function(new SpecializedFunctionSignature(
                        specializedSignature,
                        [.. functionSignature.GenericArgumentNames.Where(a => sub.ContainsKey(a) == false)],
                        sub)));
                }

            }

            return result.WithType(result.Type);
        }

        _diagnostics.AddError(function.Replace(TypeError.NotAFunction(result.Type)));
        return result;
    }

    /// <summary>
    /// Type variables and dead references such as '_' have no concrete default and are reported.
    /// The resolved type is still returned so checking can continue.
    /// </summary>
    public TypeResult Default(TypeCheckingContext context, Located<TypeExpression> type)
    {
        var currentEnvironment = context.Environment;

        var result = type.Item.ToTypeResult(currentEnvironment, _universe, _modules, _diagnostics);

        if (result.Type.IsVariable(out _, out _) || result.Type.IsDeadReference())
        {
            _diagnostics.AddError(type.Replace(TypeError.CannotGetDefaultOfTypeVariable()));
        }

        return result;
    }

    /// <summary>
    /// Source must satisfy nullable text and pattern must satisfy text; each mismatch is reported
    /// through RequireType. The result is boolean.
    /// </summary>
    public TypeResult Like(TypeCheckingContext context, Located<ISynExpr> source, Located<ISynExpr> pattern)
    {
        var sourceType = source.Select(e => e.Interpret(this, context.WithNoTargetType()));
        var patternType = pattern.Select(e => e.Interpret(this, context.WithNoTargetType()));

        return TypeResult.Combine(sourceType.RequireType(Tau.Nullable(Tau.Text, Nullness.Unknown), _diagnostics), patternType.RequireType(Tau.Text, _diagnostics), Tau.Boolean);
    }

    /// <summary>
    /// A hole is typed Any and reports nothing, so any surrounding use accepts it.
    /// </summary>
    public TypeResult Hole(TypeCheckingContext context, Located<Unit> location)
    {
        return TypeResult.Any;
    }

    public TypeResult In(TypeCheckingContext context, Located<ISynExpr> value, Located<ISynExpr> sequence)
    {
        var valueType = value.Item.Interpret(this, context.WithNoTargetType());
        var sequenceType = sequence.Select(s => s.Interpret(this, context.WithNoTargetType()));

        if (FullDiagnostics)
            _consumptionTracker?.RecordConsumption(sequence, sequenceType.Item.Type);

        // A mismatch is reported only when the right side is a sequence whose element type cannot
        // be compared with the value. A non-sequence right side gets no error here.
        if (sequenceType.Item.Type.IsSequence(out var elementType) && !CanCompareTypes(valueType.Type, elementType))
        {
            _diagnostics.AddError(sequenceType.Replace(TypeError.TypeMismatch(Tau.Sequence(valueType.Type), sequenceType.Item.Type)));
        }

        return TypeResult.Combine(valueType, sequenceType.Item, Tau.Boolean);
    }

    public TypeResult NotIn(TypeCheckingContext context, Located<ISynExpr> value, Located<ISynExpr> sequence)
    {
        // Type rules, diagnostics and consumption recording are exactly those of In.
        return In(context, value, sequence);
    }

    /// <summary>
    /// True for alias.field when the source is a bare identifier equal to the given alias, or for
    /// any bare identifier. Other dotted forms, or a dot with no alias given, yield false.
    /// </summary>
    private static bool IsSingleField(ISynExpr expr, Maybe<string> sourceAlias)
    {
        if (expr.IsDot(out var _source, out var _name) &&
            _source.Item.IsSingleIdentifier(out var _source2) &&
            sourceAlias.TryGetValue(out var _alias) &&
            _source2 == _alias)
        {
            return true;
        }
        return expr.IsSingleIdentifier(out var name);
    }
}
