/*
 * Reports a control's text changes to ThrottlerBase, so bursts of typing raise StartThrottle once
 * and ReleaseThrottle after a pause.
 */
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Helpers
{
    public class TextChangeThrottler : ThrottlerBase
    {
        public TextChangeThrottler(Control control, int interval = 1000) : base(interval)
        {
            control.TextChanged += (s, e) =>
            {
                EventRaised();
            };
        }
    }
}
