/*
 * Builds IFunctionImplementation objects from strongly typed C# host delegates, paired with the
 * signature they are registered under. Each Implement overload picks values out of the argument
 * list by position, reading xs[0] for one argument or using a Spread helper for two to six.
 * Synchronous results go through ToValueTask so that every implementation yields ValueTask<Value>.
 * Delegates that take the call context or a signature get the ones supplied at call time, while
 * the sig passed to Implement becomes the implementation's Signature. The global using static line
 * exposes KeywordSignatures members to every file in this compilation.
 */
global using static Engine.Scripting2.Typing.KeywordSignatures;

using Engine.Scripting2.Runtime.Util;
using Engine.Scripting2.Typing;

using System.Runtime.CompilerServices;
using System.Threading.Tasks;


namespace Engine.Scripting2.Runtime.Lib;

internal static class HostedLibraryImplementer {
    /// <summary>
    /// This is the zero-argument form, so any arguments supplied at call time are ignored.
    /// </summary>
    public static IFunctionImplementation Implement(Func<Value> func, IFunctionSignature sig)
        => new HostFunctionImplementation((_) => func().ToValueTask(), sig);
    /// <summary>
    /// Only the first argument is read, and any later ones are dropped. Callers must supply at
    /// least one value, because xs[0] is read without a check.
    /// </summary>
    public static IFunctionImplementation Implement(Func<Value, IFunctionCallContext, IFunctionSignature, System.Threading.Tasks.ValueTask<Value>> func, IFunctionSignature sig)
        => new HostFunctionImplementation((xs, state, s) => func(xs[0], state, s), sig);
    public static IFunctionImplementation Implement(Func<Value, Value> func, IFunctionSignature sig)
        => new HostFunctionImplementation((xs) => func(xs[0]).ToValueTask(), sig);
    public static IFunctionImplementation Implement(Func<Value, IFunctionCallContext, Value> func, IFunctionSignature sig)
        => new HostFunctionImplementation((xs, context) => func(xs[0], context).ToValueTask(), sig);
    /// <summary>
    /// The delegate's ValueTask is returned as is, so an asynchronous host function is not awaited
    /// inside this wrapper.
    /// </summary>
    public static IFunctionImplementation Implement(Func<Value, System.Threading.Tasks.ValueTask<Value>> func, IFunctionSignature sig)
        => new HostFunctionImplementation((xs) => func(xs[0]), sig);
    public static IFunctionImplementation Implement(Func<Value, IFunctionCallContext, System.Threading.Tasks.ValueTask<Value>> func, IFunctionSignature sig)
        => new HostFunctionImplementation((xs, context) => func(xs[0], context), sig);
    public static IFunctionImplementation Implement(Func<Value, IFunctionSignature, Value> func, IFunctionSignature sig)
        => new HostFunctionImplementation((xs, s) => func(xs[0], s).ToValueTask(), sig);
    /// <summary>
    /// Passes the delegate the Universe of the call context, which is a type-constructor
    /// environment, instead of the context itself. The signature passed on is the call-time one.
    /// </summary>
    public static IFunctionImplementation Implement(Func<Value, IEnvironment<Engine.Scripting2.Typing.TypeConstructor>, IFunctionSignature, System.Threading.Tasks.ValueTask<Value>> func, IFunctionSignature sig)
        => new HostFunctionImplementation((xs, state, s) => func(xs[0], state.Universe, s), sig);
    /// <summary>
    /// Two-argument form where Spread2 takes values by position. For example, arguments [x, y, z]
    /// give a = x and b = y, and z is dropped.
    /// </summary>
    public static IFunctionImplementation Implement(Func<Value, Value, Value> func, IFunctionSignature sig)
        => new HostFunctionImplementation((xs) => {
            var (a, b) = Spread2(xs, sig);
            return func(a, b).ToValueTask();
        }, sig);
    /// <summary>
    /// Here the lambda's second parameter is the call context, even though it is named s. The
    /// context-taking constructor is chosen because func expects an IFunctionCallContext.
    /// </summary>
    public static IFunctionImplementation Implement(Func<Value, Value, IFunctionCallContext, Value> func, IFunctionSignature sig)
        => new HostFunctionImplementation((xs, s) => {
            var (a, b) = Spread2(xs, sig);
            return func(a, b, s).ToValueTask();
        }, sig);
    public static IFunctionImplementation Implement(Func<Value, Value, Value, IFunctionCallContext, Value> func, IFunctionSignature sig)
        => new HostFunctionImplementation((xs, s) => {
            var (a, b, c) = Spread3(xs, sig);
            return func(a, b, c, s).ToValueTask();
        }, sig);
    public static IFunctionImplementation Implement(Func<Value, Value, IFunctionCallContext, System.Threading.Tasks.ValueTask<Value>> func, IFunctionSignature sig)
        => new HostFunctionImplementation((xs, s) => {
            var (a, b) = Spread2(xs, sig);
            return func(a, b, s);
        }, sig);
    public static IFunctionImplementation Implement(Func<Value, Value, IFunctionCallContext, IFunctionSignature, Value> func, IFunctionSignature sig)
        => new HostFunctionImplementation((xs, state, s) => {
            var (a, b) = Spread2(xs, sig);
            return func(a, b, state, s).ToValueTask();
        }, sig);
    public static IFunctionImplementation Implement(Func<Value, Value, System.Threading.Tasks.ValueTask<Value>> func, IFunctionSignature sig)
        => new HostFunctionImplementation((xs) => {
            var (a, b) = Spread2(xs, sig);
            return func(a, b);
        }, sig);
    /// <summary>
    /// The three-parameter lambda binds to the full constructor, so fSig is the signature that the
    /// caller hands to Call.
    /// </summary>
    public static IFunctionImplementation Implement(Func<Value, Value, IFunctionSignature, System.Threading.Tasks.ValueTask<Value>> func, IFunctionSignature sig)
        => new HostFunctionImplementation((xs, s, fSig) => {
            var (a, b) = Spread2(xs, sig);
            return func(a, b, fSig);
        }, sig);
    /// <summary>
    /// Like the overload above, this passes the signature supplied at call time (fSig), not the
    /// one captured at registration.
    /// </summary>
    public static IFunctionImplementation Implement(Func<Value, Value, IFunctionCallContext, IFunctionSignature, System.Threading.Tasks.ValueTask<Value>> func, IFunctionSignature sig)
        => new HostFunctionImplementation((xs, s, fSig) => {
            var (a, b) = Spread2(xs, sig);
            return func(a, b, s, fSig);
        }, sig);
    public static IFunctionImplementation Implement(Func<Value, Value, Value, IFunctionCallContext, System.Threading.Tasks.ValueTask<Value>> func, IFunctionSignature sig)
        => new HostFunctionImplementation((xs, s) => {
            var (a, b, c) = Spread3(xs, sig);
            return func(a, b, c, s);
        }, sig);
    /// <summary>
    /// Here s binds to the signature, so func receives the call-time signature rather than sig.
    /// </summary>
    public static IFunctionImplementation Implement(Func<Value, Value, IFunctionSignature, Value> func, IFunctionSignature sig)
        => new HostFunctionImplementation((xs, s) => {
            var (a, b) = Spread2(xs, sig);
            return func(a, b, s).ToValueTask();
        }, sig);
    /// <summary>
    /// Six-argument form. This class has no five-argument overload, so host functions with five
    /// parameters cannot be registered through it.
    /// </summary>
    public static IFunctionImplementation Implement(Func<Value, Value, Value, Value, Value, Value, Value> func, IFunctionSignature sig)
        => new HostFunctionImplementation((xs) => {
            var (a, b, c, d, e, f) = Spread6(xs, sig);
            return func(a, b, c, d, e, f).ToValueTask();
        }, sig);
    public static IFunctionImplementation Implement(Func<Value, Value, Value, Value, Value, Value, System.Threading.Tasks.ValueTask<Value>> func, IFunctionSignature sig)
        => new HostFunctionImplementation((xs) => {
            var (a, b, c, d, e, f) = Spread6(xs, sig);
            return func(a, b, c, d, e, f);
        }, sig);
    public static IFunctionImplementation Implement(Func<Value, Value, Value, Value, Value> func, IFunctionSignature sig)
        => new HostFunctionImplementation((xs) => {
            var (a, b, c, d) = Spread4(xs, sig);
            return func(a, b, c, d).ToValueTask();
        }, sig);
    /// <summary>
    /// Three values come through Spread3 in order. For example, [p, q, r] map to a = p, b = q and c
    /// = r.
    /// </summary>
    public static IFunctionImplementation Implement(Func<Value, Value, Value, Value> func, IFunctionSignature sig)
        => new HostFunctionImplementation((xs) => {
            var (a, b, c) = Spread3(xs, sig);
            return func(a, b, c).ToValueTask();
        }, sig);
    public static IFunctionImplementation Implement(Func<Value, Value, Value, System.Threading.Tasks.ValueTask<Value>> func, IFunctionSignature sig)
        => new HostFunctionImplementation((xs) => {
            var (a, b, c) = Spread3(xs, sig);
            return func(a, b, c);
        }, sig);
    public static IFunctionImplementation Implement(Func<Value, Value, Value, Value, System.Threading.Tasks.ValueTask<Value>> func, IFunctionSignature sig)
        => new HostFunctionImplementation((xs) => {
            var (a, b, c, d) = Spread4(xs, sig);
            return func(a, b, c, d);
        }, sig);

    /// <summary>
    /// The Spread helpers index by position. The argument list must hold at least as many values as
    /// the tuple has elements, and any extra values go unread.
    /// </summary>
    private static (Value a, Value b) Spread2(IReadOnlyList<Value> values, IFunctionSignature sig)
        => (values[0], values[1]);
    private static (Value a, Value b, Value c) Spread3(IReadOnlyList<Value> values, IFunctionSignature sig)
        => (values[0], values[1], values[2]);
    private static (Value a, Value b, Value c, Value d) Spread4(IReadOnlyList<Value> values, IFunctionSignature sig)
        => (values[0], values[1], values[2], values[3]);
    private static (Value a, Value b, Value c, Value d, Value e, Value f) Spread6(IReadOnlyList<Value> values, IFunctionSignature sig)
        => (values[0], values[1], values[2], values[3], values[4], values[5]);
}
