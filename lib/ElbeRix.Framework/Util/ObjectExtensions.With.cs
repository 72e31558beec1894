using System;

namespace ElbeRix.Framework.Util
{
    public static partial class ObjectExtensions
    {
        /// <summary>
        /// The evaluator's result for the value, or the default when the value is null.
        /// </summary>
        public static TResult With<TInput, TResult>(this TInput value, Func<TInput, TResult> evaluator)
            where TInput : class
        {
            return value == null ? default(TResult) : evaluator(value);
        }
    }
}
