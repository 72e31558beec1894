/*
 * A Windows Forms control that holds the diagram's canvas items and routes mouse input through a
 * replaceable CurrentState object, starting in StateNone. The constructor wires the property
 * monitor into the revision manager, creates the swimlane and phase helpers, and hooks arrow and
 * item events so label positions are recomputed. Screen points are mapped to workspace points and
 * then hit-tested in a fixed priority: action menu buttons, phase configuration buttons, items
 * (text labels first), then splitters. Rubberband selection and viewport panning build on those
 * lookups, and panning is undone when no item would stay visible.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.Canvas.States;
using ElbeRix.Flow.Designer.Canvas.Swimlanes;
using ElbeRix.Flow.Designer.Canvas.Swimlanes.Phases;
using ElbeRix.Framework.Util;
using Timer = System.Windows.Forms.Timer;

namespace ElbeRix.Flow.Designer.Canvas
{
    public partial class ObjectCanvas : Control, IEnumerable<CanvasItem>, IMonitoredObjectOwner
    {
        #region Private Fields

        private bool inNavigationMode;
        private bool isDirty;
        private readonly Timer outOfBoundsScrollTimer;
        /// <summary>
        /// Workspace-space box around the items; IsAnyObjectWithinView tests it against
        /// noScrollScreenArea mapped to workspace coordinates, and the viewpoint move methods rely
        /// on that test.
        /// </summary>
        private RectangleF itemsBoundingBox;
        private Rectangle noScrollScreenArea; //area in which no scrolling bars appear
        private float scrollMaxX;
        private float scrollMaxY;
        private float scrollMinX;
        private float scrollMinY;
        private bool drawScrollIndicators;
        private DirectionLock directionLock;
        private bool renderTextForZoomedOutItem;
        private string zoomedOutText;
        private Font zoomedOutTextFont;
        private PointF zoomedOutTextLocation;
        private SizeF zoomedOutTextSize;
        private Dictionary<ConnectableItem, ConnectableItem.ConnectionEdge> preferredEdges;

        private bool isNotUniqueMsgBoxShown;

        private CloseButton closeButton;

        /// <summary>
        /// Rebuilt from scratch by DoRubberbandSelection, which clears it before selecting again.
        /// </summary>
        private List<BoundedItem> selectedItems = new List<BoundedItem>();

        private Timer tooltipTimer;
        private BoundedItem hoverItem;
        private Rectangle tooltipScreenRectangle;
        private ICanvasTooltipRenderer tooltipRenderer;
        private GraphicsPath tooltipPath;
        private bool isTooltipShowing;
        private bool isActionMenuShowing;
        #endregion

        private ActionMenuConfiguration actionMenuConfiguration;

        public ObjectCanvas()
        {
            // Starts disabled with a 10 ms interval, so OutOfBoundsScrollTimerTick fires only once
            // another part of the control enables it.
            outOfBoundsScrollTimer = new Timer
            {
                Enabled = false,
                Interval = 10
            };
            outOfBoundsScrollTimer.Tick += OutOfBoundsScrollTimerTick;

            // The monitor has to exist before the RevisionManager, which receives it in its
            // constructor.
            PropertyMonitor = new Monitor();
            PropertyMonitor.RegisterChange += PropertyMonitor_RegisterChange;
            RevisionManager = new RevisionManager(PropertyMonitor, this);

            SwimlaneContainer = new SwimlaneContainer(this, false);
            SwimlanePhaseContainer = new SwimlanePhaseContainer(this);
            SwimlaneDrag = new SwimlaneDragging(this);
            SwimlanePhaseDrag = new SwimlanePhaseDragging(this);

            // User painting, painting only in WM_PAINT and double buffering together keep redraws
            // of the canvas from flickering.
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.DoubleBuffer, true);

            IsRevisionAware = false;
            // Goes through the property setter, which also calls Invalidate.
            IsEditable = true;

            // Every canvas begins in the idle state; hit testing and the undo and redo properties
            // all read CurrentState.
            CurrentState = new StateNone(this);
            // StateChanged is reached through the type, so it is static; ObjectCanvas_Disposed
            // removes this handler so the shared event stops holding a disposed canvas.
            StateInformation.StateChanged += OnStateChanged;

            // Label positions depend on arrow geometry, so they are recomputed whenever an arrow
            // changes, is added or is removed.
            ArrowChanged += (object s, ArrowChangedEventArgs e) => RecalculateLabelPositions(e.Arrow);
            ArrowChanged += (object s, ArrowChangedEventArgs e) => ArrowChangedEvent(e.Arrow);
            CanvasItemsAdded += (object s, CanvasItemsAddedEventArgs e) =>
            {
                RecalculateLabelPositions(e.CanvasItems.OfType<ArrowItem>());
            };
            CanvasItemRemoved += (object s, CanvasItemRemovedEventArgs e) =>
            {
                if (e.CanvasItem is ArrowItem) RecalculateLabelPositions(e.CanvasItem as ArrowItem);
            };

            // 500 ms delay before an empty-area press turns into panning.
            autoScrollTimer.Interval = AUTO_SCROLL_DELAY;
            autoScrollTimer.Tick += autoScrollTimer_Tick;
            Disposed += ObjectCanvas_Disposed;
        }

        private void ObjectCanvas_Disposed(object sender, EventArgs e)
        {
            StateInformation.StateChanged -= OnStateChanged;
        }

        ~ObjectCanvas()
        {
            outOfBoundsScrollTimer.Dispose();
        }

        private void autoScrollTimer_Tick(object sender, EventArgs e)
        {
            // Disabled first, so each start of the timer produces at most one tick.
            autoScrollTimer.Enabled = false;

            // Panning starts only if the control is still idle; another state, such as a drag,
            // means the press was already handled.
            if (!(CurrentState is StateNone))
                return;

            // cast to none state and obtain mouse down location as the start drag screen point.
            var startDragScreenPoint = ((StateNone) CurrentState).MouseDownLocation;

            var item = ItemAtScreenPoint(startDragScreenPoint);

            // A press on an item is left to the normal item handling, so only a press held on
            // empty canvas starts panning.
            if (item != null)
                return;

            var dragCoordinateSystemState = new StateDragCoordinateSystem(this);
            Cursor = StateDragCoordinateSystem.Cursors.ClosedHand;
            // The drag begins from the current view origin and the original press point, so later
            // mouse moves shift ViewLeft and ViewTop by their offset from that press.
            dragCoordinateSystemState.StartDragging(new PointF(ViewLeft, ViewTop), startDragScreenPoint);
            CurrentState = dragCoordinateSystemState;
        }

        #region Public Methods

        public IEnumerator<CanvasItem> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Moves the viewpoint horizontally, ensuring at least one item remains visible.
        /// </summary>
        /// <param name="movement">Amount to move.</param>
        private void MoveViewpointHorizontally(int movement)
        {
            // Subtracting moves the view opposite to the movement. For example, ViewLeft 100 and
            // movement 30 give 70, and if the items' box then falls outside the view it is
            // restored to 100.
            ViewLeft -= movement;

            if (!IsAnyObjectWithinView)
                ViewLeft += movement;
        }

        /// <summary>
        /// Moves the viewpoint vertically, ensuring at least one item remains visible.
        /// </summary>
        /// <param name="movement">Amount to move.</param>
        private void MoveViewpointVerically(int movement)
        {
            ViewTop -= movement;

            if (!IsAnyObjectWithinView)
                ViewTop += movement;
        }

        private RectangleF ScreenToWorkspaceRectangle(Rectangle rect)
        {
            // Adds the view offset, then divides by scale. With ViewLeft 100, ViewScale 2 and a
            // rectangle at X 50 that is 200 wide, the result starts at 75 and is 100 wide.
            var topLeftPoint = new PointF((rect.X + ViewLeft) / ViewScale, (rect.Y + ViewTop) / ViewScale);
            var size = new SizeF(rect.Width / ViewScale, rect.Height / ViewScale);
            return new RectangleF(topLeftPoint, size);
        }

        private void DoRubberbandSelection(StateRubberband state)
        {
            using (var gp = CreateGraphics())
            {
                // Shift keeps the selection that existed when the rubberband started, merged in at
                // the end.
                var addMore = (ModifierKeys & Keys.Shift) == Keys.Shift;

                // Only clickable items are considered, and text labels are left out in navigation
                // mode.
                var boundedItems = items.BoundedItems
                                        .Where(b => b.Clickable)
                                        .Where(b => !(b is TextLabelItem) || !inNavigationMode).ToArray();

                selectedItems.Clear();

                foreach (var item in boundedItems)
                {
                    // An item is selected when its outline overlaps the rubberband at all, not
                    // only when it lies fully inside. IsEmpty needs the Graphics created above.
                    using (var region = new Region(item.Outline))
                    {
                        region.Intersect(state.Rectangle);

                        if (!region.IsEmpty(gp))
                        {
                            SelectItem(item, true);
                        }
                    }
                }

                if (addMore)
                {
                    // ToArray takes a snapshot before SelectItem runs; items already picked by the
                    // rectangle are not selected twice.
                    foreach (var item in state.Selection.ToArray().Where(item => !IsItemSelected(item)))
                    {
                        SelectItem(item, true);
                    }
                }
            }
        }

        private CanvasItem ItemAtScreenPoint(Point p)
        {
            var workspacePoint = WorkspacePointAtScreenPoint(p);
            // Action menu buttons are tested with the raw screen point, not the workspace point,
            // and they beat every other hit.
            var button = (actionMenuConfiguration?.Buttons ?? new ActionMenuButton[] { } )
                .FirstOrDefault(x => x.HitTest(p));
            if (button != null)
            {
                return button;
            }

            // Each lookup runs only when the ones before it return null, so a phase configuration
            // button outranks items, and items outrank swimlane and phase splitters.
            return SwimlanePhaseContainer.SwimlanePhaseConfigurationButtonAtPointOrNull(workspacePoint) 
                ?? ItemAtWorkspacePointPreferringTextLabels(workspacePoint)
                ?? SwimlaneContainer.SwimlaneSplitterAtPointOrNull(workspacePoint)
                ?? SwimlanePhaseContainer.SwimlanePhaseSplitterAtPointOrNull(workspacePoint);
        }

        private CanvasItem ItemAtWorkspacePointPreferringTextLabels(PointF workspacePoint)
        {
            var objsWithinThePoint = new List<CanvasItem>();
            CanvasItem result = null;

            foreach (var item in items)
            {
                //hit may be associated with dragging source or target point - that needs to be inspected first.

                bool isArrowDraggingInProgress = item is ArrowItem && CurrentState is StateWithArrowsAndTarget
                                        && ((StateWithArrowsAndTarget)CurrentState).Arrow == item;

                // Because the Ctrl test is an exact match, Ctrl alone skips every item and the
                // method returns null, while Ctrl plus Shift does not.
                if (
                    // Arrow dragging has the highest priority. When we are dragging ends, there is a possibility that an 
                    // item that should be hit test succesfull is emarged under the arrow. However, we need to drag the
                    // arrow somehow.
                    isArrowDraggingInProgress
                    ||

                    //text labels are skipped in navigation mode
                    item is TextLabelItem && inNavigationMode
                    ||

                    //Ctrl key has the lowest priority - for zooming out
                    System.Windows.Forms.Control.ModifierKeys == Keys.Control
                    )
                    continue;

                // An arrow's attachments are collected before the arrow itself, so they come first
                // in the hit list.
                if (item is ArrowItem && ((ArrowItem) item).Attachments != null)
                {
                    foreach (var attachment in ((ArrowItem)item).Attachments)
                    {
                        if (attachment.HitTest(workspacePoint))
                        {
                            objsWithinThePoint.Add(attachment);
                        }
                    }
                }

                if (item.HitTest(workspacePoint))
                {
                    objsWithinThePoint.Add(item);
                }
            }

            if (objsWithinThePoint.Count != 0)
            {
                // The first hit in list order wins unless a text label was hit. For hits [arrow,
                // box, label], the label is returned.
                result = objsWithinThePoint[0];
                //favour text labels above other items!
                TextLabelItem textLabel = objsWithinThePoint.OfType<TextLabelItem>().FirstOrDefault();
                if (textLabel != null)
                {
                    result = textLabel;
                }
            }

            return result;
        }

        private CanvasItem ItemAtWorkspacePoint(PointF workspacePoint)
        {
            // ItemsInHitTestOrder puts menu buttons first, then arrow attachments, then arrows,
            // then other items, and the first one that passes the exclusions and HitTest wins.
            return ItemsInHitTestOrder
                .FirstOrDefault(i => 
                    !(
                        // when dragging the arrow's joint, it gets under its source and target points, preventing user from being
                        // able to drag these, thus, we have to exclude all arrows under drag process from this test
                        (i is ArrowItem && CurrentState is StateWithArrowsAndTarget && ((StateWithArrowsAndTarget)CurrentState).Arrow == i) ||

                        // text labels should be inaccessible in this mode (multiple text labels are prioritized over other items
                        // - there is a bug related to double-click when two text labels are right over each other).
                        (i is TextLabelItem && InNavigationMode) ||

                        //ctrl is reserved for zoom out functionality (panning to zoom-out area)
                        System.Windows.Forms.Control.ModifierKeys == Keys.Control
                    ) && i.HitTest(workspacePoint));
        }

        private T ItemAtScreenPoint<T>(Point p) where T : CanvasItem
        {
            var workspacePoint = WorkspacePointAtScreenPoint(p);

            if (System.Windows.Forms.Control.ModifierKeys == Keys.Control) return default(T);

            // When T is ArrowItem or derives from it, only arrows are searched and the `as` cast
            // gives null for a hit arrow of another type. This branch does not leave out an arrow
            // that is being dragged.
            return (typeof(ArrowItem).IsAssignableFrom(typeof(T))
                        ? items.Arrows.FirstOrDefault(a => a.HitTest(workspacePoint)) as T
                        : ItemsInHitTestOrder.OfType<T>().FirstOrDefault(i => !(i is TextLabelItem && InNavigationMode) && System.Windows.Forms.Control.ModifierKeys != Keys.Control && i.HitTest(workspacePoint)));
        }

        private void StartRubberbandSelection(List<BoundedItem> selection, Point screenPoint)
        {
            // The rectangle starts with zero size at the workspace point of the press. The prior
            // selection travels with the state so DoRubberbandSelection can merge it back when
            // Shift is held.
            CurrentState = new StateRubberband(
                selection,
                new RectangleF(WorkspacePointAtScreenPoint(screenPoint), new SizeF(0, 0)), this);
        }

        private static string GetStateUndoText(StateInformation.States state)
        {
            // Maps the state being left to the label of its revision. Any state not listed,
            // including None, gets null.
            switch (state)
            {
                case StateInformation.States.EditText:
                    return "Edit Item Text";
                case StateInformation.States.DragBoundedItems:
                    return "Move Item(s)";
                case StateInformation.States.Resize:
                    return "Resize Item";
                case StateInformation.States.AddArrow:
                    return "Add Arrow";
                case StateInformation.States.DragArrowJoint:
                    return "Modify Arrow";
                case StateInformation.States.DragSinkPoint:
                    return "Modify Arrow Source";
                case StateInformation.States.DragTargetPoint:
                    return "Modify Arrow Target";
                default:
                    return null;
            }
        }

        #endregion
    }
}
