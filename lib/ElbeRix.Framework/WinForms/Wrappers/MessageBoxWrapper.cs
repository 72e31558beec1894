using System.Windows.Forms;

namespace ElbeRix.Framework.WinForms.Wrappers
{
    /// <summary>
    /// IMessageBox through the Windows Forms MessageBox; a null owner shows the box without one.
    /// </summary>
    public class MessageBoxWrapper : IMessageBox
    {
        public DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return owner == null
                ? MessageBox.Show(text, caption, buttons, icon)
                : MessageBox.Show(owner, text, caption, buttons, icon);
        }
    }
}
