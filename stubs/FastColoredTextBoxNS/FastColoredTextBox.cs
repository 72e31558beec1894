// Replacement for FastColoredTextBox (FastColoredTextBoxNS), which no registry serves for net48. The
// designer's files only open the namespace and call no member of it, so this holds just the editor box
// itself: a multi-line, fixed-width, non-wrapping text box that takes tabs, as a code editor needs.
using System.Drawing;
using System.Windows.Forms;

namespace FastColoredTextBoxNS
{
    public class FastColoredTextBox : TextBox
    {
        public FastColoredTextBox()
        {
            Multiline = true;
            AcceptsTab = true;
            AcceptsReturn = true;
            WordWrap = false;
            ScrollBars = ScrollBars.Both;
            Font = new Font(FontFamily.GenericMonospace, 9.75f);
        }
    }
}
