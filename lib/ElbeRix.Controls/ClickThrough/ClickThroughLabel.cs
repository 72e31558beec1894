using System.Windows.Forms;

namespace ElbeRix.Controls.ClickThrough
{
    /// <summary>
    /// A label that lets mouse input through to the control beneath it.
    /// </summary>
    public class ClickThroughLabel : Label
    {
        private const int WM_NCHITTEST = 0x0084;
        private const int HTTRANSPARENT = -1;

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_NCHITTEST)
            {
                m.Result = (System.IntPtr)HTTRANSPARENT;
                return;
            }
            base.WndProc(ref m);
        }
    }
}
