using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ElbeRix.Controls.Forms
{
    /// <summary>
    /// Shows the progress of a long operation while it runs and closes itself when the operation
    /// ends. The operation reports its size through MaximumProgess and its steps through
    /// IncreaseProgress. With user cancellation allowed, Cancel closes the window and sets
    /// IsCancellationRequested for the operation to see.
    /// </summary>
    public class OperationProgressInfoForm : Form
    {
        private readonly ProgressBar progressBar;
        private readonly Button cancelButton;

        public OperationProgressInfoForm()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            MinimizeBox = false;
            MaximizeBox = false;
            ControlBox = false;
            Text = "Please wait";
            ClientSize = new Size(360, 70);

            progressBar = new ProgressBar { Location = new Point(12, 12), Size = new Size(336, 20), Minimum = 0, Maximum = 100 };
            cancelButton = new Button { Text = "Cancel", Location = new Point(273, 40), Size = new Size(75, 23), Visible = false };
            cancelButton.Click += (s, e) =>
            {
                IsCancellationRequested = true;
                Close();
            };

            Controls.Add(progressBar);
            Controls.Add(cancelButton);
        }

        public bool IsCancellationRequested { get; private set; }

        public int MaximumProgess
        {
            get => progressBar.Maximum;
            set => progressBar.Maximum = Math.Max(0, value);
        }

        public void IncreaseProgress(int steps)
        {
            progressBar.Value = Math.Min(progressBar.Maximum, progressBar.Value + steps);
        }

        /// <summary>
        /// Shows the window and starts the operation; the window closes once the operation has
        /// ended, whether it succeeded or failed. The returned task is the operation's own.
        /// </summary>
        public Task<object> RunTask(Func<Task<object>> operation, bool allowUserCancellation = false)
        {
            cancelButton.Visible = allowUserCancellation;
            Show();
            var task = operation();
            task.ContinueWith(_ =>
            {
                if (!IsDisposed)
                    Close();
            }, TaskScheduler.FromCurrentSynchronizationContext());
            return task;
        }
    }
}
