using System;

namespace ElbeRix.Framework.Util
{
    public static partial class MaybeExtensions
    {
        /// <summary>
        /// The value, or the exception made by createException thrown when there is none.
        /// </summary>
        public static T OrThrow<T>(this IMaybe<T> maybe, Func<Exception> createException)
        {
            return maybe.Match(v => v, () => throw createException());
        }
    }
}
