/*
 * Exposes the member paths it affects and the environment changes that follow when a condition is
 * true or false; unwrap and wrap let these apply to any environment value type.
 */
using Engine.Scripting2.Syntax;
using Engine.Scripting2.Typing.Analysis;

namespace Engine.Scripting2.Typing;

internal interface ITypingImplication
{
    IEnumerable<MemberPath> AffectedPaths { get; }
    IEnvironment<T> ConsequentWhenTrue<T>(IEnvironment<T> env, Func<T, Tau> unwrap, Func<Tau, T, T> wrap);
    IEnvironment<T> ConsequentWhenFalse<T>(IEnvironment<T> env, Func<T, Tau> unwrap, Func<Tau, T, T> wrap);
}
