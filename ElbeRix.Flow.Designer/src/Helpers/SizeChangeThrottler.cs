/*
 * Reports a control's size changes to ThrottlerBase, so bursts of resizing raise StartThrottle
 * once and ReleaseThrottle after they settle.
 */
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Helpers
{
    public class SizeChangeThrottler : ThrottlerBase
    {
        public SizeChangeThrottler(Control control, int interval = 1000) : base(interval)
        {
            control.SizeChanged += (s, e) =>
            {
                EventRaised();
            };
        }
    }
}
