using System.Windows.Forms;

namespace ElbeRix.Framework.WinForms
{
    public static partial class FormExtensions
    {
        /// <summary>
        /// Brings the form in front of other windows and gives it the focus.
        /// </summary>
        public static void FocusForm(this Form form)
        {
            // Switching TopMost on and off lifts the window above others without keeping it there.
            form.TopMost = true;
            form.TopMost = false;
            form.BringToFront();
            form.Activate();
            form.Focus();
        }
    }
}
