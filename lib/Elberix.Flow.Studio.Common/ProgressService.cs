/*
 * Counts running work and shows the wait cursor on one control while the count is above zero.
 * ExecuteWithProgress raises the count before awaiting the task and lowers it in finally, so a
 * failed task still clears the cursor. Calls from other threads are posted to the control's
 * thread.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Elberix.Flow.Studio.Common
{
    /// <summary>
    /// Shows the wait cursor on its control while tasks run (nested calls are counted).
    /// </summary>
    public class ProgressService : IProgressService
    {
        private int running;

        public ProgressService(Control executer, int indicatorSize = 3)
        {
            Executer = executer ?? throw new ArgumentNullException(nameof(executer));
            IndicatorSize = indicatorSize;
        }

        public Control Executer { get; }

        /// <summary>
        /// The size of the busy indicator the caller asked for.
        /// </summary>
        public int IndicatorSize { get; }

        public bool IsBusy => running > 0;

        public async Task ExecuteWithProgress(Task task)
        {
            ShowProgress();
            try
            {
                await task;
            }
            finally
            {
                HideProgress();
            }
        }

        public async Task<T> ExecuteWithProgress<T>(Task<T> task)
        {
            ShowProgress();
            try
            {
                return await task;
            }
            finally
            {
                HideProgress();
            }
        }

        public void ShowProgress()
        {
            // Only the step from 0 to 1 sets the cursor; two nested calls take the count to 2, and
            // the cursor stays until both have hidden.
            if (running++ == 0)
                SetBusy(true);
        }

        public void HideProgress()
        {
            // An unmatched HideProgress leaves the count at zero instead of making it negative.
            if (running == 0)
                return;
            if (--running == 0)
                SetBusy(false);
        }

        private void SetBusy(bool busy)
        {
            if (Executer.IsDisposed)
                return;
            // Off the UI thread the change is posted and takes effect later.
            if (Executer.InvokeRequired)
            {
                Executer.BeginInvoke((Action)(() => SetBusy(busy)));
                return;
            }
            Executer.UseWaitCursor = busy;
            Cursor.Current = busy ? Cursors.WaitCursor : Cursors.Default;
        }
    }
}
