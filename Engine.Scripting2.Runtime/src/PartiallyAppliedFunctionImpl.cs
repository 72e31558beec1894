using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Runtime;

/// <summary>
/// Represents a partially applied function implementation, where the first argument of the
/// function is fixed to a specific value, and the remaining arguments are passed during invocation.
/// </summary>
internal class  PartiallyAppliedFunctionImpl : IFunctionImplementation
{
    private readonly IFunctionImplementation _original;
    private readonly Value _value;

    public PartiallyAppliedFunctionImpl(IFunctionImplementation original, Value value, Tau tau)
    {
        this._original = original;
        this._value = value;
        // The exposed signature drops the first parameter and is derived using the given type.
        this.Signature = original.Signature.ApplyFirst(tau);
    }

    public IFunctionSignature Signature { get; }

    public ValueTask<Value> Call(IReadOnlyList<Value> arguments, IFunctionCallContext context, IFunctionSignature signature)
    {
        // The bound value is prepended, so a call with (b, c) reaches the original as (value, b,
        // c); the caller's signature is forwarded unchanged.
        return _original.Call([_value, ..arguments], context, signature);
    }
}
