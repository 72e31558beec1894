/*
 * Holds the signature of a function declared in script: its return type, typed arguments, declared
 * argument names, generic parameter names, type-variable scope and self/variadic flags. All of
 * these are set once in the constructor.
 */
using System.Collections.Generic;

namespace Engine.Scripting2.Typing;

public class UserDefinedFunctionSignature : IFunctionSignature
{
	private readonly IReadOnlyList<FunctionArgument> _arguments;

	public UserDefinedFunctionSignature(Tau returnType, IReadOnlyList<FunctionArgument> arguments,
		IReadOnlyList<string> declaredArgumentNames,
		IReadOnlyCollection<string> typeArgumentNames, TypeVariableScope scope, bool isSelfFunction,
		bool isVariadic)
	{
		_arguments = arguments;
		DeclaredArgumentNames = declaredArgumentNames;
		IsSelfFunction = isSelfFunction;
		IsVariadic = isVariadic;
		ReturnType = returnType;
		GenericArgumentNames = typeArgumentNames;
		Scope = scope;
	}

	public IReadOnlyList<FunctionArgument> Args => _arguments;

	public Tau ReturnType { get; }

	public IReadOnlyList<string> DeclaredArgumentNames { get; }

	/// <summary>
	/// Counts the typed arguments, not DeclaredArgumentNames.
	/// </summary>
	public int ArgumentCount => _arguments.Count;

	public bool IsSelfFunction { get; }

	public bool IsVariadic { get; }
	public IReadOnlyCollection<string> GenericArgumentNames { get; }

	public TypeVariableScope Scope { get; }

	public string GetActualArgumentName(int i)
	{
		// Indexes DeclaredArgumentNames, so i must fall within that list.
		return DeclaredArgumentNames[i];
	}

	/// <summary>
	/// A fresh empty environment is not created on each access; the shared EmptyEnvironment
	/// instance is returned.
	/// </summary>
	public IEnvironment<TypeConstructor> SubstitutionUniverse => EmptyEnvironment<TypeConstructor>.Instance;
}
