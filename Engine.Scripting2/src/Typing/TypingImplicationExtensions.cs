/*
 * Typing implications describe how a condition's truth refines the types along member paths in an
 * environment, giving one environment for the true branch and one for the false. The element type
 * stays generic, with unwrap reading a type from an entry and wrap storing a refined one; the
 * extensions fix these to a Symbol's Type and WithType and build flipped, conjunct and disjunct
 * combinations. NoImplication leaves environments untouched, and the null and not-null
 * implications mirror each other.
 */
using System.Linq;

namespace Engine.Scripting2.Typing;

internal static class TypingImplicationExtensions
{
    public static IEnvironment<Symbol> ConsequentWhenTrue(this ITypingImplication impl, IEnvironment<Symbol> env) =>
        impl.ConsequentWhenTrue(env, at => at.Type, (tau, at) => at.WithType(tau));

    public static IEnvironment<Symbol> ConsequentWhenFalse(this ITypingImplication impl, IEnvironment<Symbol> env) =>
        impl.ConsequentWhenFalse(env, at => at.Type, (tau, at) => at.WithType(tau));

    public static ITypingImplication Flip(this ITypingImplication impl) => new FlippedImplication(impl);

    public static ITypingImplication Conjunct(this ITypingImplication self, ITypingImplication other) =>
        new ConjunctImplication(self, other);

    public static ITypingImplication Disjunct(this ITypingImplication self, ITypingImplication other) =>
        new DisjunctImplication(self, other);
}

internal class NoImplication : ITypingImplication
{
    private NoImplication()
    {
    }

    public static NoImplication Instance { get; } = new();

    public System.Collections.Generic.IEnumerable<MemberPath> AffectedPaths => Enumerable.Empty<MemberPath>();
    public IEnvironment<T> ConsequentWhenFalse<T>(IEnvironment<T> env, System.Func<T, Tau> unwrap, System.Func<Tau, T, T> wrap) => env;
    public IEnvironment<T> ConsequentWhenTrue<T>(IEnvironment<T> env, System.Func<T, Tau> unwrap, System.Func<Tau, T, T> wrap) => env;

}

internal class NotNullImplication : ITypingImplication
{
    /// <summary>
    /// Each instance is tied to one path, which is also its only affected path.
    /// </summary>
    private readonly MemberPath _path;
    
    public NotNullImplication(MemberPath path)
    {
        _path = path;
    }

    public System.Collections.Generic.IEnumerable<MemberPath> AffectedPaths => _path.Yield();
    
    /// <summary>
    /// After a passing not-null test the path goes to KnownNotNullPath, and after a failing one to
    /// KnownNullLeaf, the same two calls NullImplication makes the other way round.
    /// </summary>
    public IEnvironment<T> ConsequentWhenTrue<T>(
        IEnvironment<T> env,
        System.Func<T, Tau> unwrap,
        System.Func<Tau, T, T> wrap) =>
        env.KnownNotNullPath(_path, unwrap, wrap);

    public IEnvironment<T> ConsequentWhenFalse<T>(
        IEnvironment<T> env,
        System.Func<T, Tau> unwrap,
        System.Func<Tau, T, T> wrap) =>
        env.KnownNullLeaf(_path, unwrap, wrap);
}

internal class NullImplication : ITypingImplication
{
    private readonly MemberPath _path;

    public NullImplication(MemberPath path)
    {
        _path = path;
    }
    
    public System.Collections.Generic.IEnumerable<MemberPath> AffectedPaths => _path.Yield();

    public IEnvironment<T> ConsequentWhenTrue<T>(IEnvironment<T> env, System.Func<T, Tau> unwrap, System.Func<Tau, T, T> wrap) =>
        env.KnownNullLeaf(_path, unwrap, wrap);

    public IEnvironment<T> ConsequentWhenFalse<T>(IEnvironment<T> env, System.Func<T, Tau> unwrap, System.Func<Tau, T, T> wrap) =>
        env.KnownNotNullPath(_path, unwrap, wrap);
}
