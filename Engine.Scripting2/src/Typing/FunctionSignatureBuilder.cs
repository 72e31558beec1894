/*
 * Fluent builder for function signatures, where each setter updates the builder and returns the
 * same builder. Build turns the current state into a FunctionSignature with an empty substitution
 * universe. FromSignature copies an existing signature into a new builder that shares its scope,
 * so it can be adjusted and rebuilt.
 */
using System;
using System.Collections.Generic;
using Engine.Scripting2.Syntax;
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Typing;

public class FunctionSignatureBuilder
{
    private readonly List<FunctionArgument> _arguments = new();
    /// <summary>
    /// Until set, the return type is Any and both flags are false.
    /// </summary>
    private Tau _returnType = Tau.Any;
    private bool _isSelfFunction;
    private bool _variadic;
    private readonly List<string> _typeArguments = new();
    private readonly TypeVariableScope _scope;

    public static FunctionSignatureBuilder FromSignature(IFunctionSignature signature)
    {
        var b = new FunctionSignatureBuilder(signature.Scope);
        // i is the argument's position, used to fetch its default in the same order that
        // Arguments() yields.
        var i = 0;
        foreach (var (label, type) in signature.Arguments())
        {
            b.AddArgument(label, type, signature.GetArgumentDefault(i++));
        }

        b.SetReturnType(signature.ReturnType);
        b.SetVariadic(signature.IsVariadic);
        b.SetIsSelfFunction(signature.IsSelfFunction);

        foreach (var typeArgument in signature.GenericArgumentNames)
        {
            b.AddTypeArgument(typeArgument);
        }

        return b;
    }

    /// <summary>
    /// A new builder gets a fresh type variable scope.
    /// </summary>
    public FunctionSignatureBuilder()
    {
        _scope = TypeVariableScope.New();
    }

    public FunctionSignatureBuilder(TypeVariableScope scope)
    {
        _scope = scope;
    }

    public FunctionSignatureBuilder AddArgument(Maybe<string> name, Tau type)
    {
        _arguments.Add(new FunctionArgument(name, type, Maybe.None));
        return this;
    }
    
    public FunctionSignatureBuilder AddArgument(Maybe<string> name, Tau type, Maybe<ISynExpr> defaultValue)
    {
        _arguments.Add(new FunctionArgument(name, type, defaultValue));
        return this;
    }

    public FunctionSignatureBuilder SetReturnType(Tau returnType)
    {
        _returnType = returnType;
        return this;
    }

    /// <summary>
    /// The callback receives the builder's scope, so type variables in the return type share the
    /// signature's scope.
    /// </summary>
    public FunctionSignatureBuilder SetReturnType(Func<TypeVariableScope, Tau> returnType)
    {
        _returnType = returnType(_scope);
        return this;
    }

    public FunctionSignatureBuilder SetIsSelfFunction(bool isSelfFunction)
    {
        _isSelfFunction = isSelfFunction;
        return this;
    }

    public FunctionSignatureBuilder SetVariadic(bool variadic)
    {
        _variadic = variadic;
        return this;
    }

    public FunctionSignatureBuilder AddTypeArgument(string name)
    {
        _typeArguments.Add(name);
        return this;
    }

    public IFunctionSignature Build()
    {
        // FunctionSignature copies the argument list, but the type-argument list is passed on as
        // is, so the built signature shares it with the builder.
        return new FunctionSignature(
            _typeArguments,
            _scope,
            _arguments,
            _returnType,
            _isSelfFunction,
            _variadic,
            EmptyEnvironment<TypeConstructor>.Instance);
    }
}
