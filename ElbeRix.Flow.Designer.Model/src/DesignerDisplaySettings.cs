using System.Drawing;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Model
{
  /// <summary>
  /// Class to support screen size and ratio.
  /// </summary>
  public class DesignerDisplaySettings
  {
    /// <summary>
    /// Screen data is read once, at construction; later display changes are not seen by this
    /// instance.
    /// </summary>
    public DesignerDisplaySettings()
    {
      this.workingArea = Screen.PrimaryScreen.WorkingArea;
      this.Screens = Screen.AllScreens;
    }

    /// <summary>
    /// Gets the working area.
    /// </summary>
    /// <value>The working area.</value>
    public Rectangle workingArea { get; }

    public Screen[] Screens { get; }
  }
}
