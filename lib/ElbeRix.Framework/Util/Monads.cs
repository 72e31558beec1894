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
    }
}
