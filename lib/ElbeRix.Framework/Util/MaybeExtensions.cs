/*
 * Extension methods over IMaybe that each read the value only through one Match call, giving one
 * function for the value case and one for none. Select, SelectMany and Where let C# query syntax
 * work on IMaybe, while Otherwise, TryGetValue and AsEnumerable turn a maybe back into a plain
 * value or sequence.
 */
using System;
using System.Collections.Generic;

namespace ElbeRix.Framework.Util
{
    public static partial class MaybeExtensions
    {
        public static IMaybe<T> ToSome<T>(this T value)
        {
            return Actually.Yes(value);
        }

        /// <summary>
        /// A null reference gives No.
        /// </summary>
        public static IMaybe<T> ToMaybe<T>(this T value) where T : class
        {
            return Actually.IfNotNull(value);
        }

        public static bool IsSome<T>(this IMaybe<T> maybe)
        {
            return maybe.Match(_ => true, () => false);
        }

        public static bool IsNone<T>(this IMaybe<T> maybe)
        {
            return !maybe.IsSome();
        }

        public static T Otherwise<T>(this IMaybe<T> maybe, T fallback)
        {
            return maybe.Match(v => v, () => fallback);
        }

        public static T Otherwise<T>(this IMaybe<T> maybe, Func<T> fallback)
        {
            return maybe.Match(v => v, fallback);
        }

        public static IMaybe<TResult> Select<T, TResult>(this IMaybe<T> maybe, Func<T, TResult> selector)
        {
            return maybe.Match(v => Actually.Yes(selector(v)), Actually.No<TResult>);
        }

        public static IMaybe<TResult> SelectMany<T, TResult>(this IMaybe<T> maybe, Func<T, IMaybe<TResult>> selector)
        {
            // Passing selector as the value branch returns its maybe unwrapped, whereas Select
            // would nest it inside another maybe.
            return maybe.Match(selector, Actually.No<TResult>);
        }

        public static IMaybe<TResult> SelectMany<T, TMiddle, TResult>(this IMaybe<T> maybe, Func<T, IMaybe<TMiddle>> selector, Func<T, TMiddle, TResult> resultSelector)
        {
            // The inner maybe is built from v and then mapped, so resultSelector sees both values;
            // if either maybe is none, the result is none.
            return maybe.SelectMany(v => selector(v).Select(m => resultSelector(v, m)));
        }

        public static IMaybe<T> Where<T>(this IMaybe<T> maybe, Func<T, bool> predicate)
        {
            return maybe.Match(v => predicate(v) ? Actually.Yes(v) : Actually.No<T>(), Actually.No<T>);
        }

        public static bool TryGetValue<T>(this IMaybe<T> maybe, out T value)
        {
            // A tuple carries both the found flag and the value out of the single Match, because
            // an out parameter cannot be assigned inside a lambda.
            var found = maybe.Match(v => (true, v), () => (false, default(T)));
            value = found.Item2;
            return found.Item1;
        }

        public static IEnumerable<T> AsEnumerable<T>(this IMaybe<T> maybe)
        {
            return maybe.Match(v => new[] { v }, () => new T[0]);
        }
    }
}
