using System.Windows.Forms;

namespace ElbeRix.Framework.WinForms.Wrappers
{
    /// <summary>
    /// Shows message boxes; code that takes this can be given something else than real dialogs.
    /// </summary>
    public interface IMessageBox
    {
        DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon);
    }
}
