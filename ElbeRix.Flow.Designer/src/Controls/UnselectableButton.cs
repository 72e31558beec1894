/*
 * A button with the Selectable style off, so it cannot receive focus.
 */
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Controls
{
    public class UnselectableButton : System.Windows.Forms.Button
    {
        public UnselectableButton()
        {
            this.SetStyle(ControlStyles.Selectable, false);
        }
    }
}
