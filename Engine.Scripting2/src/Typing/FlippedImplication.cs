/*
 * Negates an implication by swapping its true and false consequences while keeping the same
 * affected paths; for example, flipping "a or b" gives narrowing when it is true.
 */
namespace Engine.Scripting2.Typing;

using System;
using System.Collections.Generic;

internal class FlippedImplication(
    ITypingImplication original) : ITypingImplication {
    public IEnumerable<MemberPath> AffectedPaths => original.AffectedPaths;

    public IEnvironment<T> ConsequentWhenFalse<T>(
        IEnvironment<T> env,
        Func<T, Tau> unwrap,
        Func<Tau, T, T> wrap) {
        return original.ConsequentWhenTrue(env, unwrap, wrap);
    }

    public IEnvironment<T> ConsequentWhenTrue<T>(
        IEnvironment<T> env,
        Func<T, Tau> unwrap,
        Func<Tau, T, T> wrap) {
        return original.ConsequentWhenFalse(env, unwrap, wrap);
    }
}
