// Replacement for AutocompleteMenu (AutocompleteMenuNS), which no registry serves for net48. The designer's
// files only open the namespace and call no member of it, so this holds just the completion popup:
// a drop-down that closes by itself when the user clicks elsewhere.
using System.Windows.Forms;

namespace AutocompleteMenuNS
{
    public class AutocompleteMenu : ToolStripDropDown
    {
        public AutocompleteMenu()
        {
            AutoClose = true;
        }
    }
}
