using System.Drawing;
using System.Windows.Forms;

namespace ElbeRix.Controls
{
    /// <summary>
    /// Tells a mouse-down-and-move apart from a click: once the mouse has left the system's drag
    /// rectangle around the point where the button went down, the delegate is told, once.
    /// </summary>
    public class DragRecognizer
    {
        private readonly Rectangle dragBox;
        private readonly IDragRecognizerDelegate owner;
        private bool started;

        public DragRecognizer(Point mouseDownLocation, IDragRecognizerDelegate owner)
        {
            var size = SystemInformation.DragSize;
            this.dragBox = new Rectangle(
                new Point(mouseDownLocation.X - size.Width / 2, mouseDownLocation.Y - size.Height / 2), size);
            this.owner = owner;
        }

        public void MouseMove(Point location)
        {
            if (started || dragBox.Contains(location))
                return;

            started = true;
            owner.DragStarted();
        }
    }
}
