using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Controls.Monitoring
{
    /// <summary>
    /// Cursors taken from the system rather than the ones WinForms ships.
    /// </summary>
    public static class OverrideCursor
    {
        private const int IDC_HAND = 32649;

        private static Cursor windowsHandCursor;

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr LoadCursor(IntPtr hInstance, int lpCursorName);

        /// <summary>
        /// The Windows link hand (WinForms' Cursors.Hand is an older, different image); Cursors.Hand
        /// where the system has none.
        /// </summary>
        public static Cursor GetWindowsHandCursor()
        {
            if (windowsHandCursor == null)
            {
                try
                {
                    var handle = LoadCursor(IntPtr.Zero, IDC_HAND);
                    windowsHandCursor = handle != IntPtr.Zero ? new Cursor(handle) : Cursors.Hand;
                }
                catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
                {
                    windowsHandCursor = Cursors.Hand;
                }
            }

            return windowsHandCursor;
        }
    }
}
