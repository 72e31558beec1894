/*
 * Describes the signatures of host functions, built either from explicit argument and return types
 * or by parsing a type expression. Parse resolves the expression against the built-in types
 * extended with the given type-argument names, which become type variables in a fresh scope. It
 * accepts only function types and copies their arguments and return type. The factories fix the
 * arity and whether the function is a self function. Overloads without a scope create a new scope
 * and take no type-argument names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax.Types;
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Lib;

internal class HostFunctionSignature : IFunctionSignature
{
    private readonly IReadOnlyCollection<string> _typeArgumentNames;
    private readonly Tau _returnType;
    /// <summary>
    /// Set by the Self factories and ParseSelf, cleared by the others.
    /// </summary>
    private readonly bool _isSelfFunction;
    /// <summary>
    /// The scope that owns the signature's type variables; two signatures sharing a scope share
    /// those variables.
    /// </summary>
    private readonly TypeVariableScope _scope;
    private readonly FunctionArgument[] _args;


    private HostFunctionSignature(IReadOnlyCollection<string> typeArgumentNames, Tau returnType, bool isSelfFunction, TypeVariableScope scope, params (string name, Tau)[] args)
    {
        _typeArgumentNames = typeArgumentNames;
        _returnType = returnType;
        _isSelfFunction = isSelfFunction;
        _scope = scope;
        // Each argument is given Maybe.None in the constructor's third slot.
        _args = args.Select(a => new FunctionArgument(a.name, a.Item2, Maybe.None)).ToArray();
    }

    public IReadOnlyList<FunctionArgument> Args => _args;

    /// <summary>
    /// Signatures built here always take a fixed number of arguments.
    /// </summary>
    public bool IsVariadic => false;
    public TypeVariableScope Scope => _scope;

    internal static IFunctionSignature ParseSelf(string input, params string[] typeArguments)
    {
        return Parse(input, true, typeArguments);
    }

    internal static IFunctionSignature ParseNonself(string input, params string[] typeArguments)
    {
        return Parse(input, false, typeArguments);
    }

    private static IFunctionSignature Parse(string input, bool isSelf, params string[] typeArguments)
    {
        var parseResult = ExpressionParser.Instance.ParseType(input);
        if (parseResult.ParseErrors.Any())
        {
            throw new ArgumentException($"Function signature {input} does not parse.");
        }

        // A fresh scope per parse: the same type-argument name in two parsed signatures yields
        // distinct variables.
        var scope = TypeVariableScope.New();

        // Each type-argument name resolves to a nullary constructor for its type variable. A
        // repeated name makes ToDictionary throw ArgumentException.
        var generics = new DictionaryEnvironment<TypeConstructor>(
            typeArguments.ToDictionary(a => a, a => (TypeConstructor)new NullaryTypeConstructor(Tau.TypeVariable(a, scope))), true);

        // Generic names are layered over the built-in types; no type containers are supplied.
        var s = parseResult.Type.ToRuntimeTypeResult(BuiltInTypes.Instance.Extend(generics), EmptyEnvironment<ITypeContainer>.Instance);
        // A type that parses but is not a function type falls through to the exception below.
        if (s.Type.ToFunction().TryGetValue(out var function))
        {
            // Unnamed arguments are named by position: a function type with two unnamed arguments
            // yields "arg0" and "arg1".
            return new HostFunctionSignature(typeArguments, function.ReturnType, isSelf, scope, function.Arguments().Select((a, i) => (a.Item1.Otherwise($"arg{i}"), a.Item2)).ToArray());
        }

        throw new ArgumentException("Function signature does not parse.");
    }


    public static IFunctionSignature Nullary(Tau returnType) => new HostFunctionSignature([], returnType, false, TypeVariableScope.New());
    public static IFunctionSignature UnarySelf(string arg0Name, Tau arg0Type, Tau returnType) => new HostFunctionSignature([], returnType, true, TypeVariableScope.New(), (arg0Name, arg0Type));

    /// <summary>
    /// A null typeArgumentNames is stored as an empty collection.
    /// </summary>
    public static IFunctionSignature UnarySelf(TypeVariableScope scope, string arg0Name, Tau arg0Type, Tau returnType, IReadOnlyCollection<string> typeArgumentNames) => new HostFunctionSignature(typeArgumentNames ?? [], returnType, true, scope, (arg0Name, arg0Type));

    public static IFunctionSignature UnaryNonSelf(string arg0Name, Tau arg0Type, Tau returnType) => new HostFunctionSignature([], returnType, false, TypeVariableScope.New(), (arg0Name, arg0Type));

    public static IFunctionSignature UnaryNonSelf(TypeVariableScope scope, string arg0Name, Tau arg0Type, Tau returnType, IReadOnlyCollection<string> typeArgumentNames) => new HostFunctionSignature(typeArgumentNames ?? [], returnType, false, scope, (arg0Name, arg0Type));

    public static IFunctionSignature BinarySelf(string arg0Name, Tau arg0Type, string arg1Name, Tau arg1Type, Tau returnType) => new HostFunctionSignature([], returnType, true, TypeVariableScope.New(), (arg0Name, arg0Type), (arg1Name, arg1Type));

    public static IFunctionSignature BinarySelf(TypeVariableScope scope, string arg0Name, Tau arg0Type, string arg1Name, Tau arg1Type, Tau returnType, IReadOnlyCollection<string>? typeArgumentNames = null) => new HostFunctionSignature(typeArgumentNames ?? [], returnType, true, scope, (arg0Name, arg0Type), (arg1Name, arg1Type));

    public static IFunctionSignature BinaryNonSelf(string arg0Name, Tau arg0Type, string arg1Name, Tau arg1Type, Tau returnType) => new HostFunctionSignature([], returnType, false, TypeVariableScope.New(), (arg0Name, arg0Type), (arg1Name, arg1Type));

    public static IFunctionSignature BinaryNonSelf(TypeVariableScope scope, string arg0Name, Tau arg0Type, string arg1Name, Tau arg1Type, Tau returnType, IReadOnlyCollection<string> typeArgumentNames) => new HostFunctionSignature(typeArgumentNames ?? [], returnType, false, scope, (arg0Name, arg0Type), (arg1Name, arg1Type));

    public static IFunctionSignature TernarySelf(string arg0Name, Tau arg0Type, string arg1Name, Tau arg1Type, string arg2Name, Tau arg2Type, Tau returnType) => new HostFunctionSignature([], returnType, true, TypeVariableScope.New(), (arg0Name, arg0Type), (arg1Name, arg1Type), (arg2Name, arg2Type));

    public static IFunctionSignature TernaryNonSelf(string arg0Name, Tau arg0Type, string arg1Name, Tau arg1Type, string arg2Name, Tau arg2Type, Tau returnType) => new HostFunctionSignature([], returnType, false, TypeVariableScope.New(), (arg0Name, arg0Type), (arg1Name, arg1Type), (arg2Name, arg2Type));

    /// <summary>
    /// nbrOfArgs only guards the array length: three tuples with nbrOfArgs 2 throw
    /// ArgumentException, while equal counts pass the tuples through unchanged.
    /// </summary>
    public static IFunctionSignature NAryNonself((string, Tau)[] args, int nbrOfArgs, Tau returnType)
    {
        if (args.Length != nbrOfArgs)
        {
            throw new ArgumentException("Invalid number of arguments");
        }

        return new HostFunctionSignature([], returnType, false, TypeVariableScope.New(), args);
    }

    public Tau ReturnType => _returnType;

    public bool IsSelfFunction => _isSelfFunction;

    public IReadOnlyCollection<string> GenericArgumentNames => _typeArgumentNames;

    /// <summary>
    /// No substitutions are provided; the signature's types are used as built.
    /// </summary>
    public IEnvironment<TypeConstructor> SubstitutionUniverse => EmptyEnvironment<TypeConstructor>.Instance;
}
