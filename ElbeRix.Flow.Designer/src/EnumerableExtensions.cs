/*
 * LINQ-style helpers that append one element, remove duplicates by a key computed for each item,
 * and filter then project in one call; all of them are lazy.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElbeRix.Flow.Designer
{
    public static class EnumerableExtensions
    {
        private class GenericEqualityComparer<T> : IEqualityComparer<T>
        {
            private readonly Func<T, object> _getComparerValue;

            public GenericEqualityComparer(Func<T, object> getComparerValue)
            {
                _getComparerValue = getComparerValue;
            }

            #region IEqualityComparer<T> Members

            /// <summary>
            /// Two items are equal when their keys are equal. Two null keys count as equal, and a
            /// null key never equals a non-null one.
            /// </summary>
            public bool Equals(T x, T y)
            {
                object xValue = _getComparerValue.Invoke(x);
                object yValue = _getComparerValue.Invoke(y);

                if (xValue == null && yValue == null)
                    return true;
                else if (xValue == null)
                    return false;

                return xValue.Equals(yValue);
            }

            public int GetHashCode(T obj)
            {
                // A null key hashes to 0, which agrees with Equals treating all null keys as one
                // value.
                return _getComparerValue.Invoke(obj)?.GetHashCode() ?? 0;
            }

            #endregion
        }

        /// <summary>
        /// Yields every item of e and then element last, so {1, 2}.And(3) gives 1, 2, 3; nothing
        /// runs until the result is enumerated.
        /// </summary>
        public static IEnumerable<T> And<T>(this IEnumerable<T> e, T element)
        {
            foreach (var a in e)
                yield return a;
            yield return element;
        }

        public static IEnumerable<T> Distinct<T>(this IEnumerable<T> items, Func<T, object> getCompareValue) => items.Distinct(new GenericEqualityComparer<T>(getCompareValue));

        public static IEnumerable<TResult> SelectWhere<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, bool> predicate, Func<TSource, TResult> selector) => source.Where(item => predicate(item)).Select(item => selector(item));
    }
}
