/*
 * A two-case union that is immutable once built. The constructor that is used sets _isLeft, and
 * Match or Switch branch on it, so the unused field keeps its default value and is never read.
 */
using System;

namespace ElbeRix.Framework.Util
{
    /// <summary>
    /// Holds either a left value or a right value, never both; read it through Match or Switch.
    /// </summary>
    public sealed class Either<TLeft, TRight>
    {
        /// <summary>
        /// This flag alone says which field is in use; the default value of either field means
        /// nothing.
        /// </summary>
        private readonly bool _isLeft;
        private readonly TLeft _left;
        private readonly TRight _right;

        public Either(TLeft left)
        {
            _isLeft = true;
            _left = left;
        }

        public Either(TRight right)
        {
            _isLeft = false;
            _right = right;
        }

        /// <summary>
        /// The implicit operators let a method declared as returning an Either simply return a
        /// TLeft or a TRight value.
        /// </summary>
        public static implicit operator Either<TLeft, TRight>(TLeft left)
        {
            return new Either<TLeft, TRight>(left);
        }

        public static implicit operator Either<TLeft, TRight>(TRight right)
        {
            return new Either<TLeft, TRight>(right);
        }

        public TResult Match<TResult>(Func<TLeft, TResult> onLeft, Func<TRight, TResult> onRight)
        {
            // Exactly one delegate runs, and its result is returned unchanged.
            return _isLeft ? onLeft(_left) : onRight(_right);
        }

        public void Switch(Action<TLeft> onLeft, Action<TRight> onRight)
        {
            if (_isLeft)
                onLeft(_left);
            else
                onRight(_right);
        }
    }
}
