using Engine.Scripting2.Typing.Types;

namespace Engine.Scripting2.Typing;

/// <summary>
/// Provides type inference operations for specializing generic function signatures
/// based on available type or value information.
/// </summary>
public static class TypeInferrer
{
    /// <summary>
    /// Specializes a generic function signature by inferring its type arguments from an expression.
    /// </summary>
    public static IFunctionSignature SpecializeByInference(IFunctionSignature signature, Tau passedArgument,
        int argumentIndex, IEnvironment<TypeConstructor> universe)
    {
        // Non-generic signatures have nothing to infer, so the same instance is returned
        // unchanged.
        if (!signature.IsGeneric())
            return signature;

        var substitutionMap = new Dictionary<string, Tau>();

        foreach (string typeArgumentName in signature.GenericArgumentNames)
        {
            // Only the one argument at argumentIndex is compared, so a type argument that appears
            // only in other parameters stays unresolved.
            var maybeSpecialized = InferType(typeArgumentName, signature.Scope,
                signature.GetArgumentType(argumentIndex), passedArgument, universe);

            // Type arguments that cannot be inferred are left out of the map and stay generic in
            // the result.
            if (maybeSpecialized.TryGetValue(out var specialized))
                substitutionMap.Add(typeArgumentName, specialized);
        }

        // Returning early keeps the original signature instance when no inference succeeded,
        // avoiding a pointless rewrite.
        if (substitutionMap.Count == 0)
            return signature;

        // Computed before specialization so the result still lists the type arguments the caller
        // must supply or infer later.
        List<string> remainingTypeArgumentNames = signature.GenericArgumentNames
            .Where(a => !substitutionMap.ContainsKey(a)).ToList();

        // Create new signature with resolved type arguments using SpecializationVisitor
        var visitor = new SpecializationVisitor(substitutionMap, signature.Scope);
        // The signature is wrapped as a function type so the visitor can substitute through
        // arguments and return type in one pass.
        var specializedTau = Tau.Function(signature)
            .Accept(visitor, Unit.Instance);

        var resultFunction = specializedTau.ToFunction()
            .Select(f => (IFunctionSignature)new SpecializedFunctionSignature(f, remainingTypeArgumentNames,
                substitutionMap));

        // If the visited type is no longer a function, the unspecialized signature is used rather
        // than failing.
        return resultFunction.Otherwise(signature);
    }

    /// <summary>
    /// Specializes a generic function signature by inferring types from ALL passed arguments.
    /// </summary>
    /// <param name="signature">The generic function signature.</param>
    /// <param name="passedArguments">All passed argument types.</param>
    /// <param name="universe">The type environment.</param>
    /// <returns>A specialized function signature with all inferable type arguments resolved from all arguments.</returns>
    public static IFunctionSignature SpecializeByInference(IFunctionSignature signature,
        IReadOnlyList<Tau> passedArguments, IEnvironment<TypeConstructor> universe)
    {
        if (!signature.IsGeneric())
            return signature;

        // Infer type arguments from ALL passed arguments
        var substitutionMap = new Dictionary<string, Tau>();

        // Each type argument is inferred independently; one that no argument mentions is simply
        // skipped.
        foreach (string typeArgumentName in signature.GenericArgumentNames)
        {
            // Try to infer type argument from any argument that references it
            var maybeSpecialized = Tau.Join(passedArguments
                .Zip(signature.ArgumentTypes(), (actual, expected) => (actual, expected))
                .Choose(a => InferType(typeArgumentName, signature.Scope, a.expected, a.actual, universe))
                .ToArray());

            if (maybeSpecialized.TryGetValue(out var specialized))
                substitutionMap.Add(typeArgumentName, specialized);
        }

        if (substitutionMap.Count == 0)
            return signature;

        List<string> remainingTypeArgumentNames = signature.GenericArgumentNames
            .Where(a => !substitutionMap.ContainsKey(a)).ToList();

        // Create new signature with resolved type arguments using SpecializationVisitor
        var visitor = new SpecializationVisitor(substitutionMap, signature.Scope);
        var specializedTau = Tau.Function(signature)
            .Accept(visitor, Unit.Instance);

        var resultFunction = specializedTau.ToFunction()
            .Select(f => (IFunctionSignature)new SpecializedFunctionSignature(f, remainingTypeArgumentNames,
                substitutionMap));

        return resultFunction.Otherwise(signature);
    }

    /// <summary>
    /// Specializes a generic function signature by inferring types from a single expression.
    /// Only considers the first argument when calling this method.
    /// </summary>
    /// <param name="signature">The generic function signature.</param>
    /// <param name="firstArgument">The first argument expression.</param>
    /// <param name="universe">The type environment.</param>
    /// <returns>A specialized function signature with inferable type arguments resolved from the first argument.</returns>
    public static IFunctionSignature SpecializeByInferenceOnFirstArgument(IFunctionSignature signature,
        Tau firstArgument, IEnvironment<TypeConstructor> universe)
    {
        // A one-element list reuses the all-arguments path, so only the first parameter takes
        // part.
        return SpecializeByInference(signature, [firstArgument], universe);
    }

    /// <summary>
    /// Tries to infer a type for a type argument by comparing expected and actual types.
    /// </summary>
    /// <param name="typeArgumentName">The type argument name to infer (e.g., "T").</param>
    /// <param name="expectedArgumentType">The signature's argument type (may contain variable references).</param>
    /// <param name="actualArgumentType">The actual argument type from the passed expression.</param>
    /// <param name="universe">The type environment.</param>
    /// <returns>Inferred type if successful, or unknown if type argument cannot be determined.</returns>
    public static Maybe<Tau> InferType(string typeArgumentName, TypeVariableScope variableScope,
        Tau expectedArgumentType, Tau actualArgumentType, IEnvironment<TypeConstructor> universe)
    {
        // If both types are "any", don't attempt inference - let parameter marshaling handle it dynamically
        if (expectedArgumentType.IsAny() && actualArgumentType.IsAny())
            return Maybe.None;

        // Direct match: expected type is a variable reference to our type argument
        if (expectedArgumentType.IsVariable(out string? variableName, out var variableScope2) &&
            variableName == typeArgumentName && variableScope2.Equals(variableScope))
        {
            // Return the actual type unless it merely resolves back to the expected variable
            Maybe<Tau> traversed = actualArgumentType.Traverse();
            // Skips binding T to itself when the actual type resolves back to the same variable,
            // which would leave T unresolved; an any-typed actual is still returned.
            if (!traversed.SelectOrFalse(t => t.EquivalentTo(expectedArgumentType)) || actualArgumentType.IsAny())
                return actualArgumentType;
        }

        // Recursive case: Sequence<Variant> -> Sequence<String>
        if (expectedArgumentType.IsSequence(out var expectedElement) &&
            actualArgumentType.IsSequence(out var actualElement))
            return InferType(typeArgumentName, variableScope, expectedElement, actualElement, universe);

        // Recursive case: Nullable<Variant> -> Integer? or Nullable<Integer>
        if (expectedArgumentType.IsNullable(out var expectedInner))
        {
            // A non-nullable actual matches a nullable expected by its own type, so Nullable<T>
            // against Integer gives T = Integer.
            var actualInner = actualArgumentType.IsNullable(out var actualNullableInner)
                ? actualNullableInner
                : actualArgumentType;

            return InferType(typeArgumentName, variableScope, expectedInner, actualInner, universe);
        }

        // Handle TypeReference inference: Record<T> vs Record<Integer>
        Maybe<Tau> inferredFromTypeRef = InferFromTypeReferenceArgument(typeArgumentName, variableScope,
            expectedArgumentType, actualArgumentType, universe);
        // Tried before the same-reference check so Record<T> against Record<Integer> still yields
        // Integer even if the two count as the same reference.
        if (inferredFromTypeRef.TryGetValue(out var inferred))
            return inferred;

        // If types are the same reference, can't infer
        if (expectedArgumentType.IsSameReferenceAs(actualArgumentType))
            return Maybe.None;

        // Recursive case: Record<Variant> -> Record (loose comparison)
        if (expectedArgumentType.IsReference(out var typeConstructorName, out var typeConstructorType,
                out var typeArguments, out _, out _) &&
            typeConstructorName == "Record" &&
            typeArguments.Count == 1 &&
            typeArguments[0].IsVariable(out string? variableRef, out var scope2) &&
            variableRef == typeArgumentName &&
            scope2.Equals(variableScope) &&
            actualArgumentType.IsRecord(out _))
            return Tau.Unknown;

        // Function<T ...>(...) -> U
        if (expectedArgumentType.IsFunction(out var expectedFunction) &&
            actualArgumentType.IsFunction(out var actualFunction))
        {
            // Parameters are paired by position; Zip drops the extras when the two functions take
            // different numbers of arguments.
            IEnumerable<Tau> argumentTypes = expectedFunction.Arguments()
                .Zip(actualFunction.Arguments())
                .Select(p => (p.First.Item2, p.Second.Item2))
                .Choose(pair => InferType(typeArgumentName, variableScope, pair.Item1, pair.Item2, universe));

            Maybe<Tau> returnType =
                InferType(typeArgumentName, variableScope, expectedFunction.ReturnType, actualFunction.ReturnType,
                    universe);

            // Evidence from parameters and the return type is joined into one type; with no
            // evidence the join gives no result.
            return Tau.Join(argumentTypes.Concat(returnType.ToEnumerable()));
        }

        // Recursive case: structural record matching
        if (expectedArgumentType.IsRecord(out var expectedComplex) &&
            actualArgumentType.IsRecord(out var actualComplex))
            return Tau.Join(expectedComplex.Members.Choose(m => actualComplex.Member(m.Key)
                .Bind(t => InferType(typeArgumentName, variableScope, m.Value, t, universe))));

        // No structural match was found, so this argument gives no evidence for the type argument.
        return Maybe.None;
    }

    /// <summary>
    /// Infers type argument from TypeReference comparisons.
    /// E.g., Record<T> vs Record<Integer> -> T = Integer
    /// </summary>
    private static Maybe<Tau> InferFromTypeReferenceArgument(string typeArgumentName, TypeVariableScope variableScope,
        Tau expectedArgumentType, Tau actualArgumentType, IEnvironment<TypeConstructor> universe)
    {
        // Expected is reference with single variable arg, actual is reference with concrete arg
        if (expectedArgumentType.IsReference(out var expectedConstructor, out var expectedNamespace,
                out var expectedTypeArgs, out var expContainer, out var expLib) &&
            expectedTypeArgs.Count == 1 &&
            expectedTypeArgs[0].IsVariable(out string? varName, out var varScope) &&
            varName == typeArgumentName &&
            varScope.Equals(variableScope) &&
            actualArgumentType.IsReference(out var actualConstructor, out var actualNamespace,
                out var actualTypeArgs, out var actContainer, out var actLib) &&
            expectedConstructor == actualConstructor &&
            expectedNamespace.Equals(actualNamespace) &&
            actualTypeArgs.Count == 1)
            return actualTypeArgs[0];

        // Only single-argument references of the same constructor and namespace are matched; any
        // other shape yields no inference.
        return Maybe.None;
    }
}
