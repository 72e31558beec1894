/*
 * Windows Forms dialog abstraction that exposes size, location and a location point, so the dialog
 * can be repositioned before it is shown modally.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Interfaces
{
    public interface IRealignableForm
    {
        Point FormLocationPoint();
        int Width { get; set; }
        int Height { get; set; }
        Point Location { get; set; }

        DialogResult ShowDialog();
    }
}
