/*
 * Extension helpers that wrap a function implementation in an adapter: fixing its first argument,
 * replacing its reported signature, or adding variadic handling, plus a shortcut for calling with
 * one argument.
 */
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Runtime;

public static class FunctionImplementationExtensions
{
    /// <summary>
    /// Partially apply the function implementation by applying the given value as the first argument.
    /// </summary>
    public static IFunctionImplementation ApplyOne(this IFunctionImplementation impl, Value value, Tau tau) =>
        new PartiallyAppliedFunctionImpl(impl, value, tau);
    
    public static IFunctionImplementation WithSignature(this IFunctionImplementation impl, IFunctionSignature newSignature) => new FuncFunctionImplementation(newSignature, impl.Call);

    public static IFunctionImplementation WithVariadicSemantics(this IFunctionImplementation impl)
    {
        // Returns the same instance when the signature is not variadic or the implementation is
        // already wrapped, so repeated calls never stack wrappers.
        if (!impl.Signature.IsVariadic || impl is VariadicFunctionImplementation)
            return impl;
        return new VariadicFunctionImplementation(impl);
    }

    public static ValueTask<Value> Call(this IFunctionImplementation impl, Value arg0, IFunctionCallContext context) =>
        impl.Call(new[] { arg0 }, context, impl.Signature);
}
