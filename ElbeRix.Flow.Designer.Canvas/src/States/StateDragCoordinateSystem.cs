/*
 * Tracks panning of the canvas view. The state exists before any drag begins. StartDragging stores
 * the viewport location and the mouse-down point and sets IsDragging, and StopDragging clears only
 * that flag.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Canvas.States
{
    public class StateDragCoordinateSystem : StateWithViewportLocation
    {
        public StateDragCoordinateSystem(ObjectCanvas objectCanvas) : base(States.DragCoordinateSystem, objectCanvas)
        {
        }
        
        /// <summary>
        /// Because this is static, both cursors are loaded once from resources embedded with
        /// ObjectCanvas and every instance shares them.
        /// </summary>
        public static readonly CursorsCollection Cursors = new CursorsCollection();

        public class CursorsCollection
        {
            public Cursor OpenHand = new Cursor(typeof(ObjectCanvas), "Resources.Cursors.openhand.cur");
            public Cursor ClosedHand = new Cursor(typeof(ObjectCanvas), "Resources.Cursors.closedhand.cur");
        }

        public bool IsDragging { get; private set; }
        public Point MouseDownLocation { get; private set; }

        /// <summary>
        /// Call this on mouse down; IsDragging stays false until it runs.
        /// </summary>
        public void StartDragging(PointF originalViewportLocation, Point mouseDownLocation)
        {
            this.SetViewportLocation(originalViewportLocation);

            MouseDownLocation = mouseDownLocation;
            IsDragging = true;
        }

        public void StopDragging()
        {
            IsDragging = false;
        }
    }
}
