using System;

namespace ElbeRix.Framework.Util
{
    /// <summary>
    /// Null-guarded helpers, used through "using static".
    /// </summary>
    public static class Monads
    {
        /// <summary>
        /// The evaluator's result for the value, or failureValue when the value is null.
        /// </summary>
        public static TResult Return<TInput, TResult>(TInput value, Func<TInput, TResult> evaluator, TResult failureValue)
            where TInput : class
        {
            return value == null ? failureValue : evaluator(value);
        }

        /// <summary>
        /// The evaluator's result for the value, or the default when the value is null.
        /// </summary>
        public static TResult Return<TInput, TResult>(TInput value, Func<TInput, TResult> evaluator)
            where TInput : class
        {
            return Return(value, evaluator, default(TResult));
        }

        /// <summary>
        /// A sequence of the one item.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<T> Yield<T>(T item)
        {
            yield return item;
        }

        /// <summary>
        /// The evaluator's result for the value, or the default when the value is null or the
        /// evaluator throws.
        /// </summary>
        public static TResult Try<TInput, TResult>(TInput value, Func<TInput, TResult> evaluator)
            where TInput : class
        {
            if (value == null)
                return default(TResult);
            try
            {
                return evaluator(value);
            }
            catch (Exception)
            {
                return default(TResult);
            }
        }
    }
}
