/*
 * Joins two typing implications as a logical AND. When the condition holds, the environment is
 * narrowed by left, then by right. When it fails, neither side is known to be false, so the
 * environment passes through unchanged.
 */
#nullable disable
namespace Engine.Scripting2.Typing;

internal class ConjunctImplication(ITypingImplication left, ITypingImplication right) : ITypingImplication
{
	public IEnumerable<MemberPath> AffectedPaths =>
		left.AffectedPaths.Concat(right.AffectedPaths);
	
	public IEnvironment<T> ConsequentWhenFalse<T>(IEnvironment<T> env, Func<T, Tau> unwrap, Func<Tau, T, T> wrap) => env;

	public IEnvironment<T> ConsequentWhenTrue<T>(IEnvironment<T> env, Func<T, Tau> unwrap, Func<Tau, T, T> wrap) =>
		right.ConsequentWhenTrue(left.ConsequentWhenTrue(env, unwrap, wrap), unwrap, wrap);
}
