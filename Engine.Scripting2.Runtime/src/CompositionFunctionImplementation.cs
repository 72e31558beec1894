/*
 * Chains two functions so the left one runs first and its result feeds the right one. The combined
 * signature comes from composing both signatures.
 */
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Runtime;

internal class CompositionFunctionImplementation(
    IFunctionImplementation left, IFunctionImplementation right)
    : IFunctionImplementation
{
    public IFunctionSignature Signature { get; } = left.Signature.Compose(right.Signature);
    public IFunctionImplementation Left { get; } = left;
    public IFunctionImplementation Right { get; } = right;

    public async ValueTask<Value> Call(
        IReadOnlyList<Value> arguments, IFunctionCallContext context, IFunctionSignature signature)
    {
        // The left side is called with its own signature, not the one passed in.
        var intermediate = await Left.Call(arguments, context, Left.Signature);
        return await Right.Call(intermediate, context);
    }
}
