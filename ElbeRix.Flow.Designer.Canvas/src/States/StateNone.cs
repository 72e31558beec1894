/*
 * Idle canvas state that also stores the viewport location and the latest mouse details. These are
 * the buttons, the item under the pointer, the items and locations at mouse down and up, the
 * active point, and whether a click is in progress. Each value has its own setter and is otherwise
 * only read.
 */
using System.Drawing;
using System.Windows.Forms;
using ElbeRix.Flow.Designer.Canvas.Items;

namespace ElbeRix.Flow.Designer.Canvas.States
{
    internal class StateNone : StateWithViewportLocation
    {
        public StateNone(ObjectCanvas objectCanvas)
            : base(States.None, objectCanvas)
	    {
		}
		
        /// <summary>
        /// Shared by all instances. The add-joint and remove-joint cursors load once from resources
        /// in ObjectCanvas's assembly.
        /// </summary>
        public static readonly CursorsCollection Cursors = new CursorsCollection();
		
		public int ActivePoint { get; private set; }
        public CanvasItem MouseOverItem { get; private set; }
        public MouseButtons MouseButtons { get; private set; }
        public CanvasItem MouseDownItem { get; private set; }
        public Point MouseDownLocation { get; private set; }
        public CanvasItem MouseUpItem { get; private set; }
        public bool InMouseClick { get; private set; }
        public PointF MouseUpLocation { get; private set; }

        public void SetActivePoint(int activePoint)
        {
            ActivePoint = activePoint;
        }
        public void SetMouseOverItem(CanvasItem item)
        {
            MouseOverItem = item;
        }
        internal void SetMouseButtons(MouseButtons buttons)
        {
            MouseButtons = buttons;
        }
        internal void SetMouseDownItem(CanvasItem item)
        {
            MouseDownItem = item;
        }
        public void SetMouseDownLocation(Point location)
        {
            MouseDownLocation = location;
        }
        /// <summary>
        /// Stored as a PointF although the argument is an integer Point.
        /// </summary>
        public void SetMouseUpLocation(Point location)
        {
            MouseUpLocation = location;
        }
        public void SetMouseUpItem(CanvasItem item)
        {
            MouseUpItem = item;
        }
        public void SetInMouseClick(bool value)
        {
            InMouseClick = value;
        }

        public class CursorsCollection
        {
            public Cursor AddJoint = new Cursor(typeof(ObjectCanvas), "Resources.Cursors.plus.cur");
            public Cursor RemoveJoint = new Cursor(typeof(ObjectCanvas), "Resources.Cursors.minus.cur");
        }
    }
}
