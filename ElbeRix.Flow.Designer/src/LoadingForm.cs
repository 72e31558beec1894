/*
 * Borderless loading dialog showing a marquee bar and a status text. The caller must call
 * SetLoadingTask before showing the form. Once the form is shown, it awaits that task.
 * DialogResult marshals onto the UI thread, so code on another thread can close the dialog.
 * UpdateStatus changes the text from any thread once the window handle exists.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer
{
    public partial class LoadingForm : Form
    {
        private Task _toInvoke;

        private LoadingForm()
        {
            InitializeComponent();
        }

        public LoadingForm(string text)
        {
            InitializeComponent();
            Shown += OnShown;
            lblLoading.Text = text;
        }

        public new DialogResult DialogResult
        {
            get => base.DialogResult;
            set
            {
                // Invoke is always used and waits until the UI thread has applied the value. On a
                // modal form, setting DialogResult closes the form.
                this.Invoke(new Action(() =>
                {
                    base.DialogResult = value;
                }));
            }
        }

        public void SetLoadingTask(Task toInvoke)
        {
            _toInvoke = toInvoke;
        }

        private async void OnShown(object sender, EventArgs eventArgs)
        {
            if (_toInvoke == null)
            {
                throw new Framework.ProgrammerSanityException("Set loading task before showing loading form.");
            }

            // don't activate until form is ready
            var tries = 0;
            // Waits at most 10 times 500 ms, about 5 seconds, for the handle, and then awaits the
            // task either way.
            while (!IsHandleCreated && tries++ < 10)
                await Task.Delay(500);

            await _toInvoke;
        }

        internal void UpdateStatus(string status)
        {
            // Thread safe manipulation of ui...
            if (this.IsHandleCreated)
            {
                // A status sent before the handle exists is dropped.
                if (InvokeRequired)
                {
                    Invoke(new Action(() =>
                    {
                        lblLoading.Text = status;
                    }));
                }
                else
                {
                    lblLoading.Text = status;
                }
            }
        }
    }
}
