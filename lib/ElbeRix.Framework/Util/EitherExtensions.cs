using System;

namespace ElbeRix.Framework.Util
{
    public static partial class EitherExtensions
    {
        /// <summary>
        /// The left value, or none when the either holds a right value.
        /// </summary>
        public static IMaybe<TLeft> Left<TLeft, TRight>(this Either<TLeft, TRight> either)
        {
            return either.Match(Actually.Yes, _ => Actually.No<TLeft>());
        }

        /// <summary>
        /// The right value, or none when the either holds a left value.
        /// </summary>
        public static IMaybe<TRight> Right<TLeft, TRight>(this Either<TLeft, TRight> either)
        {
            return either.Match(_ => Actually.No<TRight>(), Actually.Yes);
        }

        /// <summary>
        /// Maps whichever side is held, keeping the side.
        /// </summary>
        public static Either<TLeftResult, TRightResult> Bimap<TLeft, TRight, TLeftResult, TRightResult>(
            this Either<TLeft, TRight> either,
            Func<TLeft, TLeftResult> mapLeft,
            Func<TRight, TRightResult> mapRight)
        {
            return either.Match(
                l => new Either<TLeftResult, TRightResult>(mapLeft(l)),
                r => new Either<TLeftResult, TRightResult>(mapRight(r)));
        }
    }
}
