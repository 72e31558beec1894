/*
 * Builds option values of type IMaybe. Some wraps a value, and None is a single shared empty
 * instance per T. Callers read either kind only through Match, which runs exactly one of the two
 * delegates.
 */
using System;

namespace ElbeRix.Framework.Util
{
    /// <summary>
    /// Makes maybes: Yes holds a value, No holds none.
    /// </summary>
    public static class Actually
    {
        public static IMaybe<T> Yes<T>(T value)
        {
            return new Some<T>(value);
        }

        public static IMaybe<T> No<T>()
        {
            // Every empty maybe of a given T is this one object.
            return None<T>.Instance;
        }

        public static IMaybe<T> IfNotNull<T>(T value) where T : class
        {
            // A null reference becomes No, so a Some made here never holds null. Yes itself
            // accepts null.
            return value == null ? No<T>() : Yes(value);
        }

        public static IMaybe<T> FromNullable<T>(T? value) where T : struct
        {
            return value.HasValue ? Yes(value.Value) : No<T>();
        }

        private sealed class Some<T> : IMaybe<T>
        {
            private readonly T _value;

            public Some(T value)
            {
                _value = value;
            }

            /// <summary>
            /// onNone is ignored here; only onSome runs.
            /// </summary>
            public TResult Match<TResult>(Func<T, TResult> onSome, Func<TResult> onNone)
            {
                return onSome(_value);
            }

            public override bool Equals(object obj)
            {
                // Two Somes are equal when their values are equal. None has no override, which is
                // enough because its single instance makes reference equality suffice.
                return obj is Some<T> other && Equals(_value, other._value);
            }

            public override int GetHashCode()
            {
                // This keeps the hash consistent with Equals when the held value is null.
                return _value == null ? 0 : _value.GetHashCode();
            }

            public override string ToString()
            {
                return "Some(" + _value + ")";
            }
        }

        private sealed class None<T> : IMaybe<T>
        {
            public static readonly None<T> Instance = new None<T>();

            public TResult Match<TResult>(Func<T, TResult> onSome, Func<TResult> onNone)
            {
                return onNone();
            }

            public override string ToString()
            {
                return "None";
            }
        }
    }
}
