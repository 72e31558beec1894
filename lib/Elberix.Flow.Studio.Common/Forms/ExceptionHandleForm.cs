using System;
using System.Threading;
using System.Windows.Forms;

namespace Elberix.Flow.Studio.Common.Forms
{
    /// <summary>
    /// A main window that catches the exceptions its UI thread leaves unhandled while it is open and
    /// shows each in a message box, so an error in one event handler does not end the program.
    /// </summary>
    public class ExceptionHandleForm : Form
    {
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            Application.ThreadException += OnThreadException;
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            Application.ThreadException -= OnThreadException;
            base.OnHandleDestroyed(e);
        }

        private void OnThreadException(object sender, ThreadExceptionEventArgs e)
        {
            HandleException(e.Exception);
        }

        protected virtual void HandleException(Exception exception)
        {
            MessageBox.Show(this, exception.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
