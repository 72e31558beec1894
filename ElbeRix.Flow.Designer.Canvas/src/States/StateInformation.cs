/*
 * Serves as the base for the canvas states, storing the state kind and the last mouse location.
 * Its constructor raises the static StateChanged event, so creating any state object announces the
 * new state. IsDestructiveState splits state kinds into the three listed ones and all the rest.
 */
using System;
using System.Drawing;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Designer.Canvas.States
{
    public class StateInformation
    {
        public StateInformation(States state, ObjectCanvas canvas)
        {
            State = state;
            
            // This is raised from the base constructor, which runs before any derived constructor
            // body, so handlers see derived fields such as MainDraggedItem still unset. The sender
            // is the new state object.
            OnStateChanged(this, new StateChangedEventArgs(state)
                                 {
                                     ObjectCanvas = canvas
                                 });
        }

        /// <summary>
        /// The event is static, so one subscription hears state changes from every canvas; the
        /// ObjectCanvas in the arguments tells the canvases apart.
        /// </summary>
        public static event EventHandler<StateChangedEventArgs> StateChanged;
        
        public Point MouseLocation { get; private set; }

        public void SetMouseLocation(Point location)
        {
            MouseLocation = location;
        }

        public class StateChangedEventArgs : EventArgs
        {
            public StateChangedEventArgs(States state)
            {
                State = state;
            }

            public States State { get; private set; }
            public ObjectCanvas ObjectCanvas { get; set; }
        }

        private static void OnStateChanged(object sender, StateChangedEventArgs args)
        {
            if (StateChanged != null)
                StateChanged(sender, args);
        }

        public States State { get; protected set; }

        /// <summary>
        /// Returns true for every kind except DragCoordinateSystem, Rubberband and None; for
        /// example, EditText and Resize both return true.
        /// </summary>
        public static bool IsDestructiveState(States state)
        {
            return !state.In(States.DragCoordinateSystem,
                             States.Rubberband,
                             States.None);
        }

        public enum States
        {
            AddArrow,
            DragArrowSegment,
            DragBoundedItems,
            DragCoordinateSystem,
            DragArrowJoint,
            DragSinkPoint,
            DragTargetPoint,
            DragSwimLine,
            DragSwimLanePhase,
            DragArrowAttachment,
            EditText,
            None,
            Resize,            
            Rubberband,
        }
    }
}
