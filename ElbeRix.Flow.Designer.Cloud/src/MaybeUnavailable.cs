/*
 * Wraps an optional value so that a missing result reads as unavailable. The static factory builds
 * instances, and the generic class passes matching through to the inner optional.
 */
using ElbeRix.Framework.Util;
using System;

namespace ElbeRix.Flow.Designer.Cloud
{
    internal static class MaybeUnavailable
    {
        public static MaybeUnavailable<T> Ok<T>(T value)
        {
            return new MaybeUnavailable<T>(value.ToSome());
        }

        public static MaybeUnavailable<T> Unavailable<T>()
        {
            return new MaybeUnavailable<T>(Actually.No<T>());
        }
    }

    internal class MaybeUnavailable<T> : IMaybe<T>
    {
        private readonly IMaybe<T> _inner;

        public MaybeUnavailable(IMaybe<T> inner)
        {
            _inner = inner;
        }

        /// <summary>
        /// True exactly when the wrapped optional holds no value, which is what Unavailable builds.
        /// </summary>
        public bool IsUnavailable => _inner.IsNone();

        public TResult Match<TResult>(Func<T, TResult> onSome, Func<TResult> onNone)
        {
            return _inner.Match(onSome, onNone);
        }
    }
}
