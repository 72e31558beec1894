/*
 * Snaps canvas items onto each other's lines and handles keyboard, mouse-move, resize, paint and
 * state-change events for the canvas. AlignEverything and AlignItem move bounded items and arrow
 * joints onto the X or Y of nearby auto-aligned items found by FindVerticalNeighbor and
 * FindHorizontalNeighbor, and RedoPoints first prunes redundant arrow points. The key and mouse
 * handlers read both CurrentState and State to choose between scrolling the view within
 * scrollMinX/scrollMaxX/scrollMinY/scrollMaxY, editing a dragged arrow, cancelling a drag or
 * detaching selected items. OnStateChanged opens and closes undo revisions as states are entered.
 * The out-of-bounds timer scrolls while the mouse sits in a 50-pixel edge band, the same margin
 * OnResize leaves around noScrollScreenArea.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.Canvas.States;
using System.Drawing.Drawing2D;
using ElbeRix.Flow.Designer.Util;
using System.Drawing.Printing;

namespace ElbeRix.Flow.Designer.Canvas
{
    #region Class ObjectCanvas
    public partial class ObjectCanvas : Control, IEnumerable<CanvasItem>, IMonitoredObjectOwner
    {
        #region Methods

        /// <summary>
        /// Runs AlignItem over every item in collection order, so later items may snap to positions
        /// that earlier items have just taken. The whole canvas is repainted once at the end rather
        /// than once per item.
        /// </summary>
        public void AlignEverything()
        {
            foreach (CanvasItem item in items)
            {
                // Throws ArgumentException if the collection holds an item that is neither a
                // BoundedItem nor an ArrowItem.
                AlignItem(item);
            }

            Invalidate();
        }

        public void AlignItem(CanvasItem canvasItem)
        {
            // Bounded items are moved by their center and arrows by their joints. Any other item
            // type is rejected.
            if (canvasItem is BoundedItem)
            {
                BoundedItem boundedItem = canvasItem as BoundedItem;
                // Items with AutoAlign off are left exactly where they are.
                if (boundedItem.AutoAlign)
                {
                    // Each axis snaps on its own. An item can take its X from one neighbor and its
                    // Y from another, or snap on only one axis.
                    float? xMatch = FindVerticalNeighbor(boundedItem.Center.X, boundedItem);
                    float? yMatch = FindHorizontalNeighbor(boundedItem.Center.Y, boundedItem);

                    float x = boundedItem.Center.X;
                    float y = boundedItem.Center.Y;

                    if (xMatch.HasValue)
                    {
                        x = xMatch.Value;
                    }
                    if (yMatch.HasValue)
                    {
                        y = yMatch.Value;
                    }

                    // The label is shifted by the same offset as the item so that it keeps its
                    // relative position. The offset must be taken from the old center, which is
                    // why this runs before Center is assigned.
                    TextLabelItem label = GetTextLabelOrNull(boundedItem);

                    if (label != null)
                    {
                        float dx = x - boundedItem.Center.X;
                        float dy = y - boundedItem.Center.Y;
                        label.Location = new PointF(label.Location.X + dx, label.Location.Y + dy);
                    }

                    boundedItem.Center = new PointF(x, y);
                }
            }
            else if (canvasItem is ArrowItem)
            {
                AlignArrow(canvasItem as ArrowItem);
            }
            else
            {
                throw new ArgumentException("Unknown item type.");
            }
        }

        /// <summary>Aligns the arrow with other arrows proximal to the dragged point.</summary>
        /// <param name="item">The item being dragged.</param>
        private void AlignArrow(ArrowItem item)
        {
            List<int> xAlignedPoints = new List<int>();
            List<int> yAlignedPoints = new List<int>();

            // Pruning only runs when both ends are connected and the arrow has at least one joint.
            // RedoPoints returns the index of a removable middle point, or 0 when none is left,
            // and each removal can expose another one, so the loop repeats until 0.
            if (item.SinkItem != null && item.TargetItem != null && item.LastJointIndex >= 1)
            {
                // Eliminates unwanted arrow shapes created by alignment
                int i;
                while ((i = RedoPoints(item.Points)) != 0)
                {
                    item.Points.RemoveAt(i);
                }
            }

            // First pass: each joint snaps to any other auto-aligned item within SNAP_DISTANCE on
            // each axis. The arrow itself is excluded, so it never snaps to its own joints here.
            for (int i = item.FirstJointIndex; i <= item.LastJointIndex; i++)
            {
                float? vn = FindVerticalNeighbor(item.Points[i].X, item);
                float? hn = FindHorizontalNeighbor(item.Points[i].Y, item);

                float x = item.Points[i].X;
                float y = item.Points[i].Y;

                if (vn.HasValue)
                {
                    x = vn.Value;
                }
                else
                {
                    // Despite the list's name, it collects the indices of joints that found no
                    // vertical neighbor. These are handled in the second pass.
                    xAlignedPoints.Add(i);
                }

                if (hn.HasValue)
                {
                    y = hn.Value;
                }
                else
                {
                    yAlignedPoints.Add(i);
                }

                item.Points[i] = new PointF(x, y);
            }

            // Second pass: a joint that found no outside neighbor snaps to another joint of the
            // same arrow within SNAP_DISTANCE. The scan runs over all joints and keeps
            // overwriting, so the last matching joint in index order wins, and it compares against
            // joints already moved in the first pass.
            foreach (int index in xAlignedPoints)
            {
                for (int i = item.FirstJointIndex; i <= item.LastJointIndex; i++)
                {
                    if (i != index)
                    {
                        // Example: joints at X 100 and 103, where 3 is within SNAP_DISTANCE. The
                        // joint at 103 becomes 100 and its Y is left unchanged.
                        if (Math.Abs(item.Points[i].X - item.Points[index].X) <= SNAP_DISTANCE)
                        {
                            item.Points[index] = new PointF(item.Points[i].X, item.Points[index].Y);
                        }
                    }
                }
            }

            foreach (int index in yAlignedPoints)
            {
                for (int i = item.FirstJointIndex; i <= item.LastJointIndex; i++)
                {
                    if (i != index)
                    {
                        if (Math.Abs(item.Points[i].Y - item.Points[index].Y) <= SNAP_DISTANCE)
                        {
                            item.Points[index] = new PointF(item.Points[index].X, item.Points[i].Y);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds a suitable point along a vertical line for the supplied X value of a dragged item.
        /// </summary>
        /// <param name="x">The x to 'snap to'.</param>
        /// <param name="excludeItem">
        /// The item to exclude from the check - this lets us prevent items 'snapping' to themselves.
        /// </param>
        /// <returns>
        /// A floating point value for the X position to snap to, or null if no snapping should occur.
        /// </returns>
        private float? FindVerticalNeighbor(float x, CanvasItem excludeItem)
        {
            // Returns the first match in collection order, not the nearest one. Non-auto-aligned
            // items are never snap targets, and for arrows only the points from FirstJointIndex to
            // LastJointIndex count.
            foreach (CanvasItem item in items.Where(i => !i.Equals(excludeItem)))
            {
                BoundedItem boundedItem = item as BoundedItem;
                ArrowItem arrowItem = item as ArrowItem;

                if (boundedItem != null && boundedItem.AutoAlign)
                {
                    // Example: an x of 103 against a center at 100 returns 100, provided 3 is
                    // within SNAP_DISTANCE.
                    if (Math.Abs(x - boundedItem.Center.X) <= SNAP_DISTANCE)
                    {
                        return boundedItem.Center.X;
                    }
                }
                else if (arrowItem != null && arrowItem.AutoAlign)
                {
                    for (int i = arrowItem.FirstJointIndex; i <= arrowItem.LastJointIndex; i++)
                    {
                        if (Math.Abs(x - arrowItem.Points[i].X) <= SNAP_DISTANCE)
                        {
                            return arrowItem.Points[i].X;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Scans each run of three consecutive points and returns the index of the first middle
        /// point whose two adjoining segments count as one direction. It returns 0 when there is
        /// none; 0 can never be a middle point, so it works as the no-result value.
        /// </summary>
        private int RedoPoints(ArrowItem.PointCollection ArrowPoints)
        {
            //Finds points along the line that can be removed
            //This is to get rid of the unwanted arrow direction changes made by autoalignment
            for (int i = 0; i < ArrowPoints.Count - 2; i++)
            {
                //Determines the direction coefficients of the subject points
                float A = (ArrowPoints[i + 1].Y - ArrowPoints[i].Y)/(ArrowPoints[i + 1].X - ArrowPoints[i].X);
                // A and B are the slopes of the two segments. A segment with no X change divides
                // by zero and gives an infinity, which the second test treats as vertical.
                float B = (ArrowPoints[i + 2].Y - ArrowPoints[i + 1].Y)/(ArrowPoints[i + 2].X - ArrowPoints[i + 1].X);

                //three big ifs, some of them have to be there because may be slight differences in how adjecent segments are drawn
                if (((Math.Abs(A) > 30) && (Math.Abs(B) > 30)) || ((float.IsInfinity(A) && float.IsInfinity(B)) ||
                   ((A > 0 && B > 0) || (B < 0 && A < 0)) && (A - B <= DIRECTIONAL_COEFFICIENT_THRESHOLD) /*With these two checks it is determined that the two line pieces are functionally
                                                                           the same and therefore the middle point can be removed*/ && (A - B >= -0.2f) ||
                   (((A > -0.2) && (B < 0.2)) || ((B > -0.2) && (A < 0.2))) && (A - B <= DIRECTIONAL_COEFFICIENT_THRESHOLD) && (A - B >= -0.2f)))
                    /*Same as the previous check, but ignores small difference between the coefficients. There are
                                                                         no constraints on the remaining two points because the if statement may only execute if there are at least
                                                                         3 points in the arrow*/
                {
                    return i + 1;
                }
            }
            return 0;
        }

        /// <summary>
        /// Finds a suitable point along a horizontal line for the supplied Y value of a dragged item.
        /// </summary>
        /// <param name="y">The y to 'snap to'.</param>
        /// <param name="excludeItem">
        /// The item to exclude from the check - this lets us prevent items 'snapping' to themselves.
        /// </param>
        /// <returns>
        /// A floating point value for the Y position to snap to, or null if no snapping should occur.
        /// </returns>
        private float? FindHorizontalNeighbor(float y, CanvasItem excludeItem)
        {
            // Mirrors FindVerticalNeighbor on the Y axis, with the same first-match order, the
            // same exclusion and the same joint-range rules.
            foreach (CanvasItem item in items.Where(i => !i.Equals(excludeItem)))
            {
                BoundedItem boundedItem = item as BoundedItem;
                ArrowItem arrowItem = item as ArrowItem;

                if (boundedItem != null && boundedItem.AutoAlign)
                {
                    if (Math.Abs(y - boundedItem.Center.Y) <= SNAP_DISTANCE)
                    {
                        return boundedItem.Center.Y;
                    }
                }
                else if (arrowItem != null && arrowItem.AutoAlign)
                {
                    for (int i = arrowItem.FirstJointIndex; i <= arrowItem.LastJointIndex; i++)
                    {
                        if (Math.Abs(y - arrowItem.Points[i].Y) <= SNAP_DISTANCE)
                        {
                            return arrowItem.Points[i].Y;
                        }
                    }
                }
            }

            return null;
        }

        private void PropertyMonitor_RegisterChange(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Scrolls while the mouse is within 50 pixels of an edge, by a tenth of its depth into
        /// that band. Example: X = 20 gives (50 - 20) / 10 = 3. Near the right edge the expression
        /// turns negative, so the sign gives the direction.
        /// </summary>
        private void OutOfBoundsScrollTimerTick(object sender, EventArgs e)
        {
            if (IsAnyObjectWithinView)
            {
                if (CurrentState.MouseLocation.X < 50)
                {
                    MoveViewpointHorizontally((50 - CurrentState.MouseLocation.X) / 10);
                }
                if (CurrentState.MouseLocation.X > Width - 50)
                {
                    MoveViewpointHorizontally((Width - 50 - CurrentState.MouseLocation.X) / 10);
                }
                if (CurrentState.MouseLocation.Y < 50)
                {
                    MoveViewpointVerically((50 - CurrentState.MouseLocation.Y) / 10);
                }
                if (CurrentState.MouseLocation.Y > Height - 50)
                {
                    MoveViewpointVerically((Height - 50 - CurrentState.MouseLocation.Y) / 10);
                }

                // During a bounded-item drag the selected items are moved again so that they
                // follow the scrolled view. Otherwise a repaint is enough.
                if (this.State == StateInformation.States.DragBoundedItems)
                {
                    this.MoveSelectedBoundedItems();
                }
                else
                {
                    Invalidate();
                }
            }
            else
            {
                // The timer turns itself off once nothing is in view, which stops endless
                // scrolling into empty space.
                outOfBoundsScrollTimer.Enabled = false;
            }
        }

        protected override void OnResize(EventArgs e)
        {
            // The inner rectangle leaves the same 50-pixel margin that the scroll timer treats as
            // its edge band. Example: an 800 x 600 control gives (50, 50, 700, 500).
            noScrollScreenArea = new Rectangle(50, 50, Width - 100, Height - 100);
            // Scrolling bounds are only rebuilt when the canvas has points to measure.
            if (AllPoints.Any())
            {
                CreateScrollingBounds();
            }
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Draws at the current ViewScale with ViewLeft and ViewTop as the offset.
            Render(e.Graphics, ViewScale, ViewLeft, ViewTop, false, 0, 0);
        }

        private void OnStateChanged(object sender, StateInformation.StateChangedEventArgs args)
        {
            // Events for other canvases are ignored.
            if (args.ObjectCanvas != this)
            {
                return;
            }
            // A destructive state on a read-only canvas is treated as an error here rather than
            // silently allowed.
            if(StateInformation.IsDestructiveState(args.State) && !IsEditable)
            {
                throw new Exception("Entering a destructive state when the canvas it not editable! Fix this!");
            }
            // Returning to None closes any open revision. Entering a destructive state opens one
            // labelled for that state, so each drag or edit becomes one undo step.
            if (args.State == StateInformation.States.None)
            {
                if (RevisionManager.IsActive)
                {
                    RevisionManager.FinishRevision(true);
                }
            }
            else if (StateInformation.IsDestructiveState(args.State))
            {
                RevisionManager.StartRevision(GetStateUndoText(args.State));
            }

            // The scroll timer only runs during interactions, so it is stopped whenever the canvas
            // goes idle.
            if (args.State == StateInformation.States.None)
            {
                outOfBoundsScrollTimer.Stop();
            }
        }
        private void ArrowPathChanged(object sender, EventArgs e)
        {
            // A non-empty or missing cache of preferred edges is replaced with an empty one. An
            // already empty dictionary is kept as it is.
            if (preferredEdges == null || preferredEdges.Any())
            {
                preferredEdges = new Dictionary<ConnectableItem, ConnectableItem.ConnectionEdge>();
            }
            NeedsIntersectionRefresh = true;
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            // Releasing Ctrl ends both a coordinate-system drag and the open-hand hover that
            // OnKeyDown shows while Ctrl is held.
            if (e.KeyCode == Keys.ControlKey)
            {
                if (State == StateInformation.States.DragCoordinateSystem || Cursor == StateDragCoordinateSystem.Cursors.OpenHand)
                {
                    Cursor = Cursors.Default;
                    CurrentState = new StateNone(this);
                }
            }
            base.OnKeyUp(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Each arrow key moves the view by ARROW_KEY_SCROLL_DELTA only if the new edge stays
            // strictly inside the scroll bounds. Otherwise the view does not move at all, not even
            // partly, but the scroll indicators are still shown.
            if (e.KeyCode == Keys.Left)
            {
                if (ViewLeft - ARROW_KEY_SCROLL_DELTA > scrollMinX)
                {
                    ViewLeft -= ARROW_KEY_SCROLL_DELTA;
                }
                drawScrollIndicators = true;
                Invalidate();
            }

            if (e.KeyCode == Keys.Right)
            {
                // The right-hand test uses the far edge, ViewLeft + Width, against scrollMaxX.
                // Down does the same with ViewTop + Height.
                if (ViewLeft + ARROW_KEY_SCROLL_DELTA + Width < scrollMaxX)
                {
                    ViewLeft += ARROW_KEY_SCROLL_DELTA;
                }
                drawScrollIndicators = true;
                Invalidate();
            }

            if (e.KeyCode == Keys.Up)
            {
                if (ViewTop - ARROW_KEY_SCROLL_DELTA > scrollMinY)
                {
                    ViewTop -= ARROW_KEY_SCROLL_DELTA;
                }
                drawScrollIndicators = true;
                Invalidate();
            }

            if (e.KeyCode == Keys.Down)
            {
                if (ViewTop + ARROW_KEY_SCROLL_DELTA + Height < scrollMaxY)
                {
                    ViewTop += ARROW_KEY_SCROLL_DELTA;
                }
                drawScrollIndicators = true;
                Invalidate();
            }

            if (e.KeyCode == Keys.Home)
            {
                OnHomeKeyDown(this, new EventArgs());
            }

            if (e.KeyCode == Keys.End)
            {
                OnEndKeyDown(this, new EventArgs());
            }

            // Holding Ctrl while idle ends text editing and shows the open hand. OnKeyUp restores
            // the cursor when Ctrl is released.
            if (e.KeyCode == Keys.ControlKey && CurrentState is StateNone)
            {
                if (IsEditingText)
                {
                    StopEditingText(false);
                }
                Cursor = StateDragCoordinateSystem.Cursors.OpenHand;
            }

            // Backspace detaches the selection from its surroundings. Example: with A → X → B and
            // only X selected, the arrows A → X and X → B are removed and replaced by one arrow A
            // → B.
            if (e.KeyCode == Keys.Back && this.CanDetatchSelectedItems && this.IsEditable)
            {
                // These find the first selected item that has an arrow coming in from outside the
                // selection, and the first that has an arrow going out to an item outside it.
                var connectedAtTarget = selectedItems.OfType<ConnectableItem>().FirstOrDefault(i => i.InboundConnections.Any(c => !selectedItems.Contains(c.Arrow.SinkItem)));
                var connectedAtSink = selectedItems.OfType<ConnectableItem>().FirstOrDefault(i => i.OutboundConnections.Any(c => !selectedItems.Contains(c.Arrow.TargetItem)));

                List<PointF> handles = new List<PointF>();
                
                StateDragBoundedItems boundedState = this.CurrentState as StateDragBoundedItems;
                
                ConnectableItem.Connection entryConnector = null;
                ConnectableItem.Connection exitConnector = null;

                if (connectedAtTarget != null)
                {
                    // The item's first inbound connection is taken. Its joints go first, then the
                    // exit arrow's joints, so the bridging arrow runs through them in that order.
                    entryConnector = connectedAtTarget.InboundConnections.First();
                    handles.AddRange(entryConnector.Arrow.Joints.Select(j => j.Point));                   
                }
                if (connectedAtSink != null)
                {
                    exitConnector = connectedAtSink.OutboundConnections.First();
                    handles.AddRange(exitConnector.Arrow.Joints.Select(j => j.Point));                    
                }


                // During a bounded-item drag, the drag's revision is closed first so that the
                // detach becomes its own undo step.
                if (boundedState != null)
                {
                    this.RevisionManager.FinishRevision(true);
                    // XAlignedJoints is filtered when there is an entry arrow, and YAlignedJoints
                    // when there is an exit arrow. Each drops the joints of either arrow, so the
                    // drag no longer refers to arrows about to be removed.
                    if (entryConnector != null)
                    {                        
                        boundedState.XAlignedJoints = boundedState.XAlignedJoints.Where(x => x.Arrow != entryConnector.Arrow && (exitConnector == null || x.Arrow != exitConnector.Arrow)).ToArray();
                    }
                    if (exitConnector != null)
                    {                        
                        boundedState.YAlignedJoints = boundedState.YAlignedJoints.Where(y => (entryConnector == null || y.Arrow != entryConnector.Arrow) && y.Arrow != exitConnector.Arrow).ToArray();
                    }
                }

                ArrowItem newArrow =  null;
                // A bridging arrow is made only when both sides exist. It is a copy of the entry
                // arrow, so it keeps that arrow's properties, and it runs from the entry arrow's
                // sink to the exit arrow's target through the collected joints.
                if (entryConnector != null && exitConnector != null)
                {
                    newArrow = entryConnector.Arrow.Copy();
                    newArrow.SinkItem = entryConnector.Arrow.SinkItem;
                    newArrow.TargetItem = exitConnector.Arrow.TargetItem;
                    newArrow.ClearJoints();
                    foreach (var point in handles)
                    {
                        newArrow.AppendJoint(point);
                    }
                }

                // The removals, the addition and the ArrowModified notification share one
                // revision, so a single undo restores the original arrows.
                this.RevisionManager.StartRevision(REVISION_TEXT_DETACH);
                if (entryConnector != null)
                {
                    this.RemoveItem(entryConnector.Arrow, true);
                }
                if (exitConnector != null)
                {
                    this.RemoveItem(exitConnector.Arrow, true);
                }
                if (newArrow != null)
                {
                    this.Add(newArrow);
                    OnArrowModified(this, new ArrowModifiedEventArgs()
                        {
                            Arrow = newArrow,
                            Event = ArrowModifiedEventArgs.ArrowEvent.TargetChanged,                        
                            NewTargetItem = newArrow.TargetItem
                        });
                }
                this.RevisionManager.FinishRevision(true);
                // A drag that is still running gets a fresh revision, so that the revision closed
                // when the state returns to None still exists.
                if (boundedState != null)
                {
                    this.RevisionManager.StartRevision(GetStateUndoText(StateInformation.States.DragBoundedItems));
                }
            }
            base.OnKeyDown(e);
        }



        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // Null unless the current state carries an arrow. The AddArrow and DragTargetPoint
            // branches use it without a null check, so those states are expected to always carry
            // one.
            ArrowItem currentlyDraggedArrow = CurrentState is StateWithArrows ?
                (CurrentState as StateWithArrows).Arrow : null;

            switch (e.KeyChar)
            {
                case (char)Keys.Back:
                    switch (State)
                    {
                        case StateInformation.States.AddArrow:
                            if (currentlyDraggedArrow.HasJoints)
                            {
                                // The last point follows the mouse. Dropping it and moving the new
                                // last point to the cursor removes the most recently placed joint
                                // while the loose end keeps tracking the pointer.
                                currentlyDraggedArrow.Points.RemoveAt(currentlyDraggedArrow.Points.Count - 1);
                                currentlyDraggedArrow.Points[currentlyDraggedArrow.Points.Count - 1] = CurrentWorkspaceMousePosition;
                                Invalidate();
                            }
                            else
                            {
                                // With no joints left, Backspace cancels the arrow being drawn.
                                ClearCurrentlyDraggedArrow();
                            }
                            break;

                        case StateInformation.States.DragSinkPoint:
                            // Dragging the sink end removes the joint nearest that end, and
                            // dragging the target end removes the last joint.
                            if (currentlyDraggedArrow != null)
                                currentlyDraggedArrow.RemoveFirstJoint();
                            Invalidate();
                            break;

                        case StateInformation.States.DragTargetPoint:
                            if (currentlyDraggedArrow.HasJoints)
                            {
                                currentlyDraggedArrow.RemoveLastJoint();
                                Invalidate();
                            }
                            break;
                    }
                    break;

                case (char)Keys.Escape:                    
                    switch (State)
                    {
                        case StateInformation.States.AddArrow:
                            StopAddingOutgoingArrow(null, true);
                            break;

                        case StateInformation.States.DragSinkPoint:
                        case StateInformation.States.DragTargetPoint:
                        {
                            outOfBoundsScrollTimer.Enabled = false;

                            // Cancelling an endpoint drag puts back the ghost arrow that the state
                            // kept. The ghost is reconnected to the saved original endpoint and
                            // the dragged arrow's fixed endpoint, and it takes over the dragged
                            // arrow's tag and text.
                            StateWithArrows s = (StateWithArrows)CurrentState;
                            ArrowItem ghost = s.GhostArrow;

                            var tag = currentlyDraggedArrow.Tag;
                            var text = currentlyDraggedArrow.Text;

                            if (State == StateInformation.States.DragSinkPoint)
                            {
                                var targetItem = currentlyDraggedArrow.TargetItem;
                                // The dragged arrow's fixed end is cleared before it is removed,
                                // so that only the ghost stays attached to that item.
                                currentlyDraggedArrow.TargetItem = null;

                                ghost.SinkItem = ((StateDragSinkPoint)s).GhostSink;
                                ghost.TargetItem = targetItem;
                            }
                            else
                            {
                                var sinkItem = currentlyDraggedArrow.SinkItem;
                                currentlyDraggedArrow.SinkItem = null;

                                ghost.SinkItem = sinkItem;
                                ghost.TargetItem = ((StateDragTargetPoint)s).GhostTarget;
                            }
                            if (IsRevisionAware)
                            {
                                // The deletion is registered before the arrow leaves the
                                // collection so that revision tracking sees it.
                                PropertyMonitor.RegisterMonitoredObjectDeletion(currentlyDraggedArrow);
                            }
                            items.Remove(currentlyDraggedArrow);
                            ghost.Tag = tag;
                            ghost.Text = text;

                            if (outOfBoundsScrollTimer.Enabled)
                            {
                                outOfBoundsScrollTimer.Stop();
                            }
                            CurrentState = new StateNone(this);
                            Invalidate();
                        }
                            break;

                        case StateInformation.States.EditText:
                            StopEditingText(true);
                            break;
                    }
                    // Raised for every Escape, whatever the state was.
                    OnEscapePressed(this, EventArgs.Empty);
                    break;

                // Ctrl+A arrives in KeyPress as character 1. Exactly Ctrl must be held, so
                // Ctrl+Shift+A is ignored. Only bounded items are selected, never arrows.
                case '\u0001':
                    if (State == StateInformation.States.None && ModifierKeys == Keys.Control)
                    {
                        selectedItems = items.BoundedItems.ToList();
                        Invalidate();
                        OnSelectionChanged(this, null);
                    }
                    break;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // The location is stored before dispatching, so the handlers and the scroll timer,
            // which reads CurrentState.MouseLocation, see the current position. States not listed
            // below ignore mouse movement.
            CurrentState.SetMouseLocation(e.Location);
            switch (State)
            {
                case StateInformation.States.None:
                    OnMouseMoveStateNone(e);
                    break;

                case StateInformation.States.AddArrow:
                    OnMouseMoveArrows(e, StatefulEventArgs.EventStates.AddArrow);
                    break;

                case StateInformation.States.DragSinkPoint:
                    OnMouseMoveArrows(e, StatefulEventArgs.EventStates.DragSink);
                    break;

                case StateInformation.States.DragTargetPoint:
                    OnMouseMoveArrows(e, StatefulEventArgs.EventStates.DragTarget);
                    break;

                case StateInformation.States.DragArrowSegment:
                    OnMouseMoveStateDragArrowSegment(e);
                    break;

                case StateInformation.States.DragArrowJoint:
                    OnMouseMoveStateDragArrowJoint(e);
                    break;

                case StateInformation.States.DragCoordinateSystem:
                    OnMouseMoveStateDragCoordinateSystem(e);
                    break;

                case StateInformation.States.DragBoundedItems:
                    OnMouseMoveStateDragBoundedItems(e);
                    break;

                case StateInformation.States.DragSwimLine:
                    OnMouseMoveStateDragSwimlane(e);
                    break;

                case StateInformation.States.DragSwimLanePhase:
                    OnMouseMoveStateDragSwimLanePhase(e);
                    break;

                case StateInformation.States.DragArrowAttachment:
                    OnMouseMoveStateDragArrowAttachment(e);
                    break;

                case StateInformation.States.Rubberband:
                    OnMouseMoveStateRubberband(e);
                    break;

                case StateInformation.States.Resize:
                    OnMouseMoveStateResize(e);
                    break;

                case StateInformation.States.EditText:
                    OnMouseMoveStateEditText();
                    break;
            }
        }

        private void OnMouseMoveStateEditText()
        {
            Cursor = Cursors.Default;
        }

        private void OnMouseMoveStateDragCoordinateSystem(MouseEventArgs e)
        {
            // The view follows the grab. The new ViewLeft is the saved viewport X minus the mouse
            // offset since mouse-down. Example: viewport X 200, mouse down at 100 and now at 130
            // gives ViewLeft 170.
            StateDragCoordinateSystem s
                = (StateDragCoordinateSystem) CurrentState;

            if (!s.IsDragging)
            {
                return;
            }
            // Each direction is checked only against the bound it moves toward. Moving the mouse
            // right lowers ViewLeft, so scrollMinX is tested, and moving it left tests the far
            // edge against scrollMaxX. Past a bound, the view keeps its last position instead of
            // being clamped.
            if (s.ViewportLocation.X - (e.Location.X - s.MouseDownLocation.X) > scrollMinX)
            {
                if (e.Location.X - s.MouseDownLocation.X > 0)
                {
                    ViewLeft = s.ViewportLocation.X - (e.Location.X - s.MouseDownLocation.X);
                }
            }

            if (s.ViewportLocation.X - (e.Location.X - s.MouseDownLocation.X) + Width < scrollMaxX)
            {
                if (e.Location.X - s.MouseDownLocation.X < 0)
                {
                    ViewLeft = s.ViewportLocation.X - (e.Location.X - s.MouseDownLocation.X);
                }
            }

            if (s.ViewportLocation.Y - (e.Location.Y - s.MouseDownLocation.Y) > scrollMinY)
            {
                if (e.Location.Y - s.MouseDownLocation.Y > 0)
                {
                    ViewTop = s.ViewportLocation.Y - (e.Location.Y - s.MouseDownLocation.Y);
                }
            }

            if (s.ViewportLocation.Y - (e.Location.Y - s.MouseDownLocation.Y) + Height < scrollMaxY)
            {
                if (e.Location.Y - s.MouseDownLocation.Y < 0)
                {
                    ViewTop = s.ViewportLocation.Y - (e.Location.Y - s.MouseDownLocation.Y);
                }
            }

            // Scroll indicators are shown after every drag step, even when neither axis moved.
            drawScrollIndicators = true;
            Invalidate();
        }

        #endregion
    }
    #endregion
}
