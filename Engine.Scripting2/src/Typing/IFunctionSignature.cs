/*
 * Describes a function type: its generic argument names and scope, arguments, return type,
 * variadic and self-function flags, and the type universe used for substitution.
 */
using Engine.Scripting2.Syntax.Programs;
using Engine.Scripting2.Typing.Analysis;

namespace Engine.Scripting2.Typing;

public interface IFunctionSignature
{
    IReadOnlyCollection<string> GenericArgumentNames { get; }
    TypeVariableScope Scope { get; }
    Tau ReturnType { get; }
    IReadOnlyList<FunctionArgument> Args { get;  }
    bool IsSelfFunction { get; }
    IEnvironment<TypeConstructor> SubstitutionUniverse { get; }
    bool IsVariadic { get; }
}
