/*
 * Registers four JSON functions in a function library: serialize, deserialize, deserializeNarrow
 * and tryDeserialize. Each gets a type signature and a documentation string. What each function
 * evaluates to is delegated to an IJsonModuleImplementation<T>, which receives the signature and
 * returns a T. The design-time implementation turns each signature into a function type. The
 * module serves itself as its value environment and exposes no types or submodules.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Runtime.CompilerServices;
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Lib.Modules.Json;

/// <summary>
/// For type checking only: every member returns a function type built from the signature it is
/// given, so scripts see the declared shapes without any JSON behaviour.
/// </summary>
internal class DesignTimeJsonModule : IJsonModuleImplementation<Tau>
{
    public Tau Serialize(IFunctionSignature signature) => Tau.Function(signature);
    public Tau Deserialize(IFunctionSignature signature) => Tau.Function(signature);
    public Tau DeserializeNarrow(IFunctionSignature signature) => Tau.Function(signature);
    public Tau TryDeserialize(IFunctionSignature signature) => Tau.Function(signature);
}

public class JsonModule<T> : FunctionLibrary<T>, IModule<T>
{
    private readonly IJsonModuleImplementation<T> _impl;
    private const string ValueParameterName = "value";
    private const string GenericArgumentName = "T";
    /// <summary>
    /// The type-parameter list "T" shared by the three generic signatures.
    /// </summary>
    private static readonly IReadOnlyCollection<string> _typeArgumentNames = ImmutableArray.Create(GenericArgumentName);

    public JsonModule(IJsonModuleImplementation<T> impl)
    {
        _impl = impl;
        // Runs during construction, so all four functions and their docs are in the library as
        // soon as the object exists.
        Setup();
    }

    private void Setup()
    {
        var serialize = HostFunctionSignature.UnaryNonSelf(ValueParameterName, Tau.Any, Tau.Text);
        // The lambda ignores its argument and returns whatever the implementation builds from this
        // signature.
        Functions.Add("serialize", (serialize, _ => _impl.Serialize(serialize)));
        AddDocumentation("serialize", "Converts a value to its JSON string representation.");

        // A new scope per generic function keeps each function's T a separate type variable.
        var b = TypeVariableScope.New();
        var deserialize = HostFunctionSignature.UnaryNonSelf(b, ValueParameterName, Tau.Text, Tau.TypeVariable(GenericArgumentName, b), _typeArgumentNames);
        Functions.Add("deserialize", (deserialize, _ => _impl.Deserialize(deserialize)));
        AddDocumentation("deserialize", "Parses a JSON string and returns the corresponding value. Raises an error if the string is not valid JSON or cannot be converted to the specified type.");

        b = TypeVariableScope.New();
        var deserializeNarrow = HostFunctionSignature.UnaryNonSelf(b, ValueParameterName, Tau.Text, Tau.TypeVariable(GenericArgumentName, b), _typeArgumentNames);
        Functions.Add("deserializeNarrow", (deserializeNarrow, _ => _impl.DeserializeNarrow(deserializeNarrow)));
        AddDocumentation("deserializeNarrow", "Parses a JSON string and returns the corresponding value, removing properties not present in the specified type. Raises an error if the string is not valid JSON or cannot be converted to the specified type.");

        // This takes its own scope, separate from the one created for deserializeNarrow. The
        // result is T made nullable, which is how failure is returned as null rather than raised
        // as an error.
        b = TypeVariableScope.New();
        var tryDeserialize = HostFunctionSignature.UnaryNonSelf(b, ValueParameterName, Tau.Text, Tau.Nullable(Tau.TypeVariable(GenericArgumentName, b), Nullness.Unknown), _typeArgumentNames);
        Functions.Add("tryDeserialize", (tryDeserialize, _ => _impl.TryDeserialize(tryDeserialize)));
        AddDocumentation("tryDeserialize", "Parses a JSON string and returns the corresponding value. Returns null if the string is not valid JSON or cannot be converted to the specified type.");
    }

    #region Environments

    public IEnvironment<TypeConstructor> Types => EmptyEnvironment<TypeConstructor>.Instance;

    public IEnvironment<T> Environment => this;

    public IEnvironment<IModule<T>> Modules => EmptyEnvironment<IModule<T>>.Instance;

    /// <summary>
    /// Projects each entry of Modules, here the empty environment, to its ITypeContainer view.
    /// </summary>
    public IEnvironment<ITypeContainer> TypeContainers => Modules.Select<IModule<T>, ITypeContainer>(m => m);

    #endregion
}
