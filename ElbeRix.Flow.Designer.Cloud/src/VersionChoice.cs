/*
 * Remembers which of two endpoint paths to use: the first Choose call tries the new one and falls
 * back to the old, and later calls stick with that outcome until Reset.
 */
using System;
using System.Threading.Tasks;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Designer.Cloud
{
    internal class VersionChoice
    {
        private enum Choice
        {
            Undecided = 0,
            Old = 1,
            New = 2
        }

        private Choice _choice;

        /// <summary>
        /// Makes the next Choose try the new endpoint again.
        /// </summary>
        public void Reset()
        {
            _choice = Choice.Undecided;
        }

        public async Task<T> Choose<T>(Func<Task<MaybeUnavailable<T>>> newChoice, Func<Task<T>> oldChoice)
        {
            if (_choice == Choice.Undecided)
            {
                // A value from the new endpoint locks in New; an unavailable result locks in Old
                // and calls the old endpoint instead.
                if ((await newChoice()).TryGetValue(out var x))
                {
                    _choice = Choice.New;
                    return x;
                }

                _choice = Choice.Old;
                return await oldChoice();
            }
            else if (_choice == Choice.New)
            {
                // Once New has been chosen there is no fallback, so a later unavailable result
                // throws.
                return (await newChoice()).Match<T>(x => x, () => throw new Exception("Endpoint unavailable."));
            }
            else
            {
                return await oldChoice();
            }

        }
    }
}
