/*
 * Combines two typing implications as "left or right". Types are narrowed only when the whole
 * condition is assumed false.
 */
namespace Engine.Scripting2.Typing;
using System;
using System.Collections.Generic;
using System.Linq;

internal class DisjunctImplication(
    ITypingImplication left,
    ITypingImplication right) : ITypingImplication {
    public IEnumerable<MemberPath> AffectedPaths => left.AffectedPaths.Concat(right.AffectedPaths);

    public IEnvironment<T> ConsequentWhenFalse<T>(
        IEnvironment<T> env,
        Func<T, Tau> unwrap,
        Func<Tau, T, T> wrap) {
        // A false disjunction means both sides are false, so right's narrowing is applied on top
        // of left's.
        var e1 = left.ConsequentWhenFalse(env, unwrap, wrap);
        return right.ConsequentWhenFalse(e1, unwrap, wrap);
    }

    public IEnvironment<T> ConsequentWhenTrue<T>(
        IEnvironment<T> env,
        Func<T, Tau> unwrap,
        Func<Tau, T, T> wrap) {
        // When true, either side may be the one that holds, so nothing can be narrowed.
        return env;
    }
}
