/*
 * Debounces a stream of events: the first raises StartThrottle, each later one restarts the timer,
 * and ReleaseThrottle fires Interval ms after the last. For example, with 1000 ms and events at 0,
 * 400 and 900 ms, ReleaseThrottle fires around 1900 ms.
 */
using System;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Helpers
{
    public abstract class ThrottlerBase
    {
        private int Interval { get; }

        protected ThrottlerBase(int interval)
        {
            Interval = interval;
        }

        private Timer timer;
        public event Action StartThrottle;
        public event Action ReleaseThrottle;

        protected void EventRaised()
        {
            // The timer is null only when no burst is in progress.
            if (null == timer) StartThrottle?.Invoke();

            if (null != timer)
            {
                timer.Stop();
                timer.Dispose();
            }
            timer = new Timer();
            timer.Tick += (a, b) =>
            {
                ReleaseThrottle?.Invoke();
                // Clearing the timer lets the next event start a new burst.
                timer.Stop();
                timer = null;
            };
            timer.Interval = Interval;
            timer.Start();
        }
    }
}
