/*
 * Exposes a CSV module to scripts as two functions, deserialize and serialize. Each is registered
 * with a typed signature and a deferred factory that hands that signature to the injected
 * implementation. The implementation decides what each entry yields; the design-time one turns the
 * signature into a function type. The module has no nested types or modules and serves as its own
 * value environment.
 */
using Engine.Scripting2.Typing;
using System;
using System.Collections.Concurrent;
using System.Data;
using System.Linq;

namespace Engine.Scripting2.Lib.Modules.Csv;

public class CsvModule<T>
    : FunctionLibrary<T>
        , IModule<T>
{
    private readonly ICsvModuleImplementation<T> _impl;
    public CsvModule(ICsvModuleImplementation<T> impl)
    {
        _impl = impl;
        Setup();
        
    }


    private void Setup()
    {

        {
            var typeScope = TypeVariableScope.New();
            // The result is a sequence of type variable T from a fresh scope. Neither text
            // parameter mentions T, so the arguments do not fix the element type.
            var deserialize = HostFunctionSignature.BinaryNonSelf(
                typeScope,
                "data",
                Tau.Text,
                "delimiter",
                Tau.Text,
                Tau.Sequence(
                    Tau.TypeVariable("T", typeScope)),
                    ["T"]);
            Functions.Add("deserialize", (deserialize, _=>_impl.Deserialize(deserialize)));
        }
        {
            var serialize = HostFunctionSignature.BinaryNonSelf(
                "input",
                Tau.Sequence(Tau.EmptyOpenRecord),
                "delimiter",
                Tau.Text,
                Tau.Text);
            Functions.Add("serialize", (serialize, _ => _impl.Serialize(serialize)));
        }
           
        
    }

    public IEnvironment<TypeConstructor> Types
        => EmptyEnvironment<TypeConstructor>.Instance;

    public IEnvironment<T> Environment => this;
    public IEnvironment<IModule<T>> Modules
        => EmptyEnvironment<IModule<T>>.Instance;

    public IEnvironment<ITypeContainer> TypeContainers => this.Modules.Select(m => (ITypeContainer)m);
}

internal class DesigntimeCsvModule
    : ICsvModuleImplementation<Tau>
{
    public Tau Deserialize(IFunctionSignature signature)
    {
        return Tau.Function(signature);
    }

    public Tau Serialize(IFunctionSignature signature)
    {
        return Tau.Function(signature);
    }
}
