/*
 * Adapts host delegates into IFunctionImplementation objects. Each constructor turns a narrower
 * delegate shape into one three-input form that takes the arguments, the call context and the
 * signature. Call then forwards all three to that delegate, and the wrapper drops whichever inputs
 * the original delegate lacks.
 */
using System.Collections.Immutable;
using System.Threading.Tasks;


namespace Engine.Scripting2.Runtime.Lib;

internal class HostFunctionImplementation : IFunctionImplementation {
    /// <summary>
    /// The unified delegate. Wrappers built by the narrower constructors ignore the context, the
    /// signature or both, depending on what their source delegate accepts.
    /// </summary>
    private readonly Func<IReadOnlyList<Value>, IFunctionCallContext, Engine.Scripting2.Typing.IFunctionSignature, ValueTask<Value>> _func;
    private readonly Engine.Scripting2.Typing.IFunctionSignature _signature;

    public HostFunctionImplementation(Func<IReadOnlyList<Value>, Engine.Scripting2.Typing.IFunctionSignature, ValueTask<Value>> func, Engine.Scripting2.Typing.IFunctionSignature signature) {
        _func = (args, _, s) => func(args, s);
        _signature = signature;
    }
    public HostFunctionImplementation(Func<IReadOnlyList<Value>, ValueTask<Value>> func, Engine.Scripting2.Typing.IFunctionSignature signature) {
        _func = (args, _, _) => func(args);
        _signature = signature;
    }
    public HostFunctionImplementation(Func<IReadOnlyList<Value>, IFunctionCallContext, ValueTask<Value>> func, Engine.Scripting2.Typing.IFunctionSignature signature) {
        _func = (args, state, _) => func(args, state);
        _signature = signature;
    }
    public HostFunctionImplementation(Func<IReadOnlyList<Value>, IFunctionCallContext, Engine.Scripting2.Typing.IFunctionSignature, ValueTask<Value>> func, Engine.Scripting2.Typing.IFunctionSignature signature) {
        _func = func;
        _signature = signature;
    }

    /// <summary>
    /// This is the signature given at construction. Call instead receives a signature from its
    /// caller and passes that one to the delegate, so the two can differ.
    /// </summary>
    public Engine.Scripting2.Typing.IFunctionSignature Signature => _signature;

    public ValueTask<Value> Call(IReadOnlyList<Value> arguments, IFunctionCallContext context, Engine.Scripting2.Typing.IFunctionSignature signature)
        => _func(arguments, context, signature);
}
