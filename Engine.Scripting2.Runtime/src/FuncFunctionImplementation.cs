/*
 * Wraps a delegate as a function implementation that reports a fixed signature.
 */
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Runtime;

internal class FuncFunctionImplementation : IFunctionImplementation
{
    private readonly Func<IReadOnlyList<Value>, IFunctionCallContext, IFunctionSignature, ValueTask<Value>> _func;

    public FuncFunctionImplementation(IFunctionSignature signature, Func<IReadOnlyList<Value>, IFunctionCallContext, IFunctionSignature, ValueTask<Value>> func)
    {
        Signature = signature;
        _func = func;
    }
    public IFunctionSignature Signature { get; }
    /// <summary>
    /// Forwards all three arguments to the delegate unchanged; the signature passed in need not
    /// match the stored Signature.
    /// </summary>
    public ValueTask<Value> Call(IReadOnlyList<Value> arguments, IFunctionCallContext context, IFunctionSignature signature) => _func(arguments, context, signature);
}
