/*
 * Maps each AutoForwardDelay value to a timer length in milliseconds; a value without a case
 * throws instead of falling back to a default.
 */
using System;

namespace ElbeRix.Flow.Engine.Model
{
    public static partial class AutoForwardDelayExtensions
    {
        public static int ToMilliseconds(this AutoForwardDelay delay)
        {
            switch (delay)
            {
                case AutoForwardDelay.FiveSeconds:
                    return 5000;
                default:
                    throw new ArgumentOutOfRangeException(nameof(delay), delay, null);
            }
        }
    }
}
