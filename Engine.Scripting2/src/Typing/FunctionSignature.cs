/*
 * Immutable signature data: generic argument names, type variable scope, arguments, return type,
 * self and variadic flags, and the universe used for substitution.
 */
namespace Engine.Scripting2.Typing;
using System.Collections.Generic;
using System.Linq;

internal class FunctionSignature : IFunctionSignature
{
    private readonly IReadOnlyList<FunctionArgument> _arguments;

    public FunctionSignature(
        IReadOnlyCollection<string> genericArgumentNames,
        TypeVariableScope scope,
        IEnumerable<FunctionArgument> arguments,
        Tau returnType,
        bool isSelfFunction,
        bool isVariadic,
        IEnvironment<TypeConstructor> substitutionUniverse)
    {
        GenericArgumentNames = genericArgumentNames;
        Scope = scope;
        // The arguments are copied into a new list, so Args is indexable and does not follow later
        // changes to the source sequence.
        _arguments = arguments.ToList();
        ReturnType = returnType;
        IsSelfFunction = isSelfFunction;
        IsVariadic = isVariadic;
        SubstitutionUniverse = substitutionUniverse;
    }

    public IReadOnlyList<FunctionArgument> Args => _arguments;

    public IReadOnlyCollection<string> GenericArgumentNames { get; }

    public TypeVariableScope Scope { get; }

    public Tau ReturnType { get; }

    public bool IsSelfFunction { get; }

    public bool IsVariadic { get; }

    public IEnvironment<TypeConstructor> SubstitutionUniverse { get; }
}
