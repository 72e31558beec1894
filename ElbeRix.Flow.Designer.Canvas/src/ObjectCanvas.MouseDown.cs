using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ElbeRix.Flow.Designer.Canvas.CanvasProviders;
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.Canvas.States;

namespace ElbeRix.Flow.Designer.Canvas
{
    public partial class ObjectCanvas : Control, IEnumerable<CanvasItem>, IMonitoredObjectOwner
    {
        #region Recalculations

        /// <summary>
        /// Method used for recalculating the label item positions.
        /// </summary>
        /// <param name="arrow">Arrow including it's labels (for recalculation)</param>
        private void RecalculateLabelPositions(ArrowItem arrow)
        {
            // The sink-side label is recalculated only when the arrow is longer than SNAP_DISTANCE
            // or has a length of zero or less. The target-side label is always recalculated.
            if (arrow.Length > SNAP_DISTANCE || arrow.Length <= 0)
                RecalculateLabelPositions(arrow.SinkItem);

            RecalculateLabelPositions(arrow.TargetItem);
        }

        private void ArrowChangedEvent(ArrowItem arrow)
        {
            arrow.Changed();
        }

        /// <summary>
        /// Method used for recalculating the label item positions. Depends on the items connection points.
        /// </summary>
        /// <param name="item">Item including it's labels (for recalculation)</param>
        public void RecalculateLabelPositions(ConnectableItem item)
        {
            // Labels are repositioned only while a revision is open. Outside a revision this
            // returns without touching the label.
            if (!RevisionManager.IsActive) return;

            // While the user is dragging a label directly, the label must stay where the user
            // drops it, so no automatic repositioning happens.
            if (CurrentState is StateDragBoundedItems && (CurrentState as StateDragBoundedItems).MainDraggedItem is TextLabelItem)
                return;

            if (item == null) //We need the parent item
                return;

            TextLabelItem label = GetLabelByParentItem(item);

            //We need the label to reposition.
            if (label == null)
                return;

            // A label is treated as belonging to a slot only if its center lies within this many
            // pixels of that slot's candidate position. Any label farther away was placed by hand
            // and is left alone.
            int movementThreshold = (int)CLOSE_PROXIMITY_DISTANCE;
            // This is the gap in pixels between the shape's edge point and the label's near side.
            // For example, with a label 20 high, the bottom candidate center is 20/2 + 11 = 21
            // below the bottom connection point.
            int labelOffset = 11;

            //Label positioning candidates
            List<KeyValuePair<PointF, PointF>> positioningCandidates
                = new List<KeyValuePair<PointF, PointF>>() 
            { 
                new KeyValuePair<PointF,PointF>
                    (item.BottomConnectionPoint,
                     new PointF(item.BottomConnectionPoint.X, item.BottomConnectionPoint.Y + label.Bounds.Height / 2 + labelOffset)),
                new KeyValuePair<PointF,PointF>
                    (item.TopConnectionPoint, 
                     new PointF(item.TopConnectionPoint.X, item.TopConnectionPoint.Y - label.Bounds.Height / 2 - labelOffset)),
                new KeyValuePair<PointF,PointF>
                    (item.LeftConnectionPoint, 
                     new PointF(item.LeftConnectionPoint.X - label.Bounds.Width / 2 - labelOffset, item.LeftConnectionPoint.Y)),
                new KeyValuePair<PointF,PointF>
                    (item.RightConnectionPoint, 
                     new PointF(item.RightConnectionPoint.X + label.Bounds.Width / 2 + labelOffset, item.RightConnectionPoint.Y))
            };

            // Bottom is the default edge. An entry in preferredEdges for this item overrides it.
            ConnectableItem.ConnectionEdge favoredEdge = ConnectableItem.ConnectionEdge.Bottom;

            // First throws if no candidate key equals the favored edge's point. GetConnectionPoint
            // is therefore expected to return one of the four points above. The favored candidate
            // stays in the list twice, which does no harm because FirstOrDefault picks the first
            // free one.
            if (preferredEdges != null && preferredEdges.ContainsKey(item))
                favoredEdge = preferredEdges[item];

            //Adding the favored edge at the start of the list.
            positioningCandidates.Insert(0, positioningCandidates.First(x => x.Key == item.GetConnectionPoint(favoredEdge)));

            //If the label is not close to any candidate position, we leave it where it is.
            if (!positioningCandidates.Any(x => Math.Pow(label.Center.X - x.Value.X, 2) + Math.Pow(label.Center.Y - x.Value.Y, 2) < movementThreshold * movementThreshold))
                return;

            //Retrieving connections.
            var connections = item.Connections.ToList();

            //We remove connection points used by connections.
            KeyValuePair<PointF, PointF> newPosition
                = positioningCandidates.FirstOrDefault(
                    x =>
                    !(connections.Any(y => y.Arrow.Points.Contains(x.Key))));

            //If we have a valid label position, we set that.
            if (!newPosition.Value.IsEmpty)
                label.Center = newPosition.Value;
        }


        /// <summary>
        /// Recalculates the arrow intersections.
        /// </summary>
        private void RecalculateIntersections()
        {
            ArrowItem ghostArrow = null;

            StateWithArrows stateWithArrows = CurrentState as StateWithArrows;
            if (stateWithArrows != null)
            {
                ghostArrow = stateWithArrows.GhostArrow;
            }

            //Execution - Be sure the ghost arrow won't be updated!
            foreach(ArrowItem item in items.Arrows.Where(c => c != ghostArrow))
            {
               item.Intersections.ClearIntersections();
            }

            Stack<ArrowItem> stack = new Stack<ArrowItem>(items.Arrows.Where(c => c != ghostArrow));

            while (stack.Any())
            {
                // get the last checked item.
                ArrowItem currentItem = stack.Pop();
                // Loop through the rest of the stack.
                foreach (ArrowItem item in stack)
                {
                    // Check for intersection.
                    currentItem.Intersections.CheckIntersections(item);
                }
            }
        }

        #endregion

        #region Event handlers
        
        protected override void OnMouseDown(MouseEventArgs e)
        {
            Focus();

            // A fresh, empty context menu is assigned on every press. Any menu for this click has
            // to be built later by the handlers.
            ContextMenu = new ContextMenu();
            CurrentState.SetMouseLocation(e.Location);
            MouseDownPoint = e.Location;
            ///Look what was clicked on.
            CanvasItem mouseDownItem = ItemAtScreenPoint(e.Location);

            // Each state handles a press differently. The drag states (segment, bounded items,
            // joint) ignore presses and complete on mouse up or move instead.
            switch (State)
            {
                case StateInformation.States.EditText:
                    // Editing ends when the user clicks empty space, an annotation, a different
                    // item, or anywhere while an arrow label is being edited. Clicking inside the
                    // same non-arrow label keeps the editor open.
                    if (mouseDownItem == null
                        || mouseDownItem is AnnotationItem
                        || mouseDownItem != (CurrentState as StateEditText).Item
                        || (CurrentState as StateEditText).Item is ArrowItem)
                    {
                        StopEditingText(false);
                        // If stopping the edit showed a "not unique" message box, that click is
                        // used up and is not handled as a normal press.
                        if (!isNotUniqueMsgBoxShown)
                            OnMouseDownStateNone(e, mouseDownItem);
                    }
                    break;
                case StateInformation.States.None:
                    OnMouseDownStateNone(e, mouseDownItem);
                    break;
                case StateInformation.States.AddArrow:
                    OnMouseDownStateAddArrow(e);
                    break;
                case StateInformation.States.DragSinkPoint:
                case StateInformation.States.DragTargetPoint:
                    OnMouseDownDragArrowEndpoints(e);
                    break;
                case StateInformation.States.DragCoordinateSystem:
                    OnMouseDownDragCoordinateSystem(e);
                    break;
                case StateInformation.States.DragArrowSegment:
                    break;
                case StateInformation.States.DragBoundedItems:
                    break;
                case StateInformation.States.DragArrowJoint:
                    break;
            }
        }

        private void OnMouseDownDragCoordinateSystem(MouseEventArgs e)
        {
            StateDragCoordinateSystem newState = (StateDragCoordinateSystem)CurrentState;

            if (e.Button == MouseButtons.Left)
            {
                newState.StartDragging(new PointF(this.ViewLeft, this.ViewTop), e.Location);
                Cursor = StateDragCoordinateSystem.Cursors.ClosedHand;
            }
            else if (e.Button == MouseButtons.Right)
            {
                // Stop dragging the coordinate system.
                CurrentState = new StateNone(this);
                Cursor = Cursors.Default;

                // Fire off context menu event.
                CanvasContextMenuEventArgs args = new CanvasContextMenuEventArgs();
                args.EventState = StatefulEventArgs.EventStates.None;
                args.Location = e.Location;

                OnCanvasContextMenu(this, args);
            }
        }

        private void OnMouseDownStateNone(MouseEventArgs e, CanvasItem mouseDownItem)
        {
            // The auto-scroll timer runs while the button is held, so dragging near the edges can
            // scroll the view.
            autoScrollTimer.Enabled = true;

            PointF workspacePoint = WorkspacePointAtScreenPoint(e.Location);
            
            var currentState = (StateNone)CurrentState;
            currentState.SetMouseButtons(e.Button);
            currentState.SetMouseDownItem(mouseDownItem);
            currentState.SetMouseDownLocation(e.Location);
            currentState.SetInMouseClick(true);

            // Clear hover items before going any deeper.
            if (!(currentState.MouseDownItem is ActionMenuButton))
            {
                HideHoverItems();
            }

            // No item was clicked, start multiselect or drag coordinate system.
            if (currentState.MouseDownItem == null)
            {
                if (e.Button == MouseButtons.Left)
                {
                    // Control key is pressed, start dragging workspace (change module offset).
                    if (Control.ModifierKeys == Keys.Control)
                    {
                        CurrentState = new StateDragCoordinateSystem(this);
                        ((StateDragCoordinateSystem)CurrentState).StartDragging(new PointF(ViewLeft, ViewTop), e.Location);
                        Cursor = StateDragCoordinateSystem.Cursors.ClosedHand;
                    }
                    // Clear selection list.
                    else if (Control.ModifierKeys != Keys.Shift)
                    {
                        ClearSelection();
                    }
                }
            }
            else if (currentState.MouseDownItem is BoundedItem)
            {
                // A right-click on an item that is already selected leaves the multiselection in
                // place, so a context menu can act on the whole group. A right-click on a label
                // never changes the selection.
                if (e.Button == MouseButtons.Right)
                {
                    //Retain multiselect if already selected item was right clicked.
                    if (!IsItemSelected(currentState.MouseDownItem as BoundedItem)
                        && !(currentState.MouseDownItem is TextLabelItem))
                    {
                        SelectItem(currentState.MouseDownItem as BoundedItem
                            , (Control.ModifierKeys & Keys.Shift) == Keys.Shift);
                    }
                }
                else //Left button
                {
                    // Single item select on left mouse click on unselected item.
                    if (IsItemSelected(currentState.MouseDownItem as BoundedItem)
                        && (Control.ModifierKeys & Keys.Shift) == Keys.Shift)
                    {
                        DeselectItem(currentState.MouseDownItem as BoundedItem);
                    }
                    else if (!IsItemSelected(currentState.MouseDownItem as BoundedItem)
                        && !(currentState.MouseDownItem is TextLabelItem))
                    {
                        SelectItem(currentState.MouseDownItem as BoundedItem
                            , (Control.ModifierKeys & Keys.Shift) == Keys.Shift);
                    }

                    if (currentState.MouseDownItem is ResizableItem && IsEditable)
                    {
                        // Mark resizable item as resizing.
                        ResizableItem resizableItem = currentState.MouseDownItem as ResizableItem;
                        // Resizing is marked at press time. Whether an actual resize or a move
                        // follows is decided later by the state machine.
                        StartResizing(resizableItem);
                        // Annotation item resize if if clicked outside computed bounds.
                        if (currentState.MouseDownItem is AnnotationItem)
                        {
                            using (Graphics g = CreateGraphics())
                            {
                                AnnotationItem annotation = currentState.MouseDownItem as AnnotationItem;
                                // Clicking the expand box of an annotation whose text overflows
                                // grows it to fit the text, as one undoable revision.
                                if (annotation.TextOutOfBounds && annotation.OverExpandBox)
                                {
                                    if (IsRevisionAware)
                                        this.RevisionManager.StartRevision("Autoresize");

                                    annotation.ResizeToFitText(g);

                                    // The revision is finished only if one is active. A revision
                                    // started elsewhere is also closed here.
                                    if (this.RevisionManager.IsActive)
                                        this.RevisionManager.FinishRevision(true);

                                    this.Invalidate();
                                }
                            }
                        }
                    }

                    // The viewport position at press time is stored so later drag code can make up
                    // for auto-scrolling.
                    currentState.SetViewportLocation(new PointF(ViewLeft, ViewTop));
                }

                // The selection may have changed above, so the bounding box is rebuilt for every
                // press on a bounded item.
                GenerateItemsBoundingBox();
            }
            else if (currentState.MouseDownItem is ArrowItem && IsEditable)
            {
                /// Single arrow select on click.
                ClearSelection();
                if (e.Button == MouseButtons.Left)
                {
                    // Bring target item to top of all items.
                    MoveItemToTop(currentState.MouseDownItem);

                    ArrowItem targetArrow = currentState.MouseDownItem as ArrowItem;
                    ArrowItem targetGhostArrow = null;

                    //Add joint
                    if ((Control.ModifierKeys & Keys.Shift) == Keys.Shift) //Add joint
                    {
                        // and a joint at the mini joint location.
                        // Then change state to drag joint state.
                        if (targetArrow.ActivePoint == -1)
                        {
                            // The revision brackets only the joint insertion. Dragging the new
                            // joint happens in the state that follows.
                            RevisionManager.StartRevision("Add connector joint");

                            if (targetArrow.CanAddJoint(workspacePoint))
                                targetArrow.AddJoint(workspacePoint);

                            RevisionManager.FinishRevision(true);

                            CurrentState = new StateDragArrowJoint(targetArrow, targetGhostArrow, this);
                        }
                        IsDirty = true;
                        return;
                    }
                    /// Click was on an arrow segment.
                    /// Move the arrow segment if it is the middle segment.
                    else if (targetArrow.ActivePoint == -1 && targetArrow.ActiveSegment != -1)
                    {
                        // Fire event that we want to move an arrow segment.
                        BeforeArrowSegmentMoveEventArgs args = new BeforeArrowSegmentMoveEventArgs();
                        args.Arrow = targetArrow;
                        OnBeforeArrowSegmentMove(this, args);

                        // Handlers can cancel the segment move or restrict its direction. Only an
                        // unrestricted move or a West-East move starts dragging here.
                        if (!args.Cancel && (args.Direction == BeforeArrowSegmentMoveEventArgs.Directions.None
                            || args.Direction == BeforeArrowSegmentMoveEventArgs.Directions.WestEast))
                        {
                            // Arrow points that are not the source or target should be moved, change to dragging state.
                            StartDraggingArrowSegment(args, (PointF)MouseDownPoint);
                        }
                    }
                    /// Click was on a special kind of point or a joint.
                    else
                    {
                        // User wants to move either the source or the target arrow endpoint.
                        if (targetArrow.ActivePoint == 0 || targetArrow.ActivePoint == targetArrow.Points.Count - 1)
                        {
                            if (!targetArrow.LockedArrow)
                            {
                                // Save given arrow to ghost and locate point nearest to mouse pointer position
                                targetGhostArrow = targetArrow.Copy();

                                if (targetArrow.ActivePoint == 0)
                                {
                                    ///Sink point clicked; change to dragging sink point
                                    StartDraggingSinkPoint(workspacePoint, targetArrow, targetGhostArrow);
                                }
                                else if (targetArrow.ActivePoint == targetArrow.Points.Count - 1)
                                {
                                    ///Target point clicked; Change to dragging target point
                                    StartDraggingTargetPoint(workspacePoint, targetArrow, targetGhostArrow);
                                }

                                // Set up ghost.
                                foreach (var arrow in Arrows.Where(c => c != targetGhostArrow && c != targetArrow))
                                {
                                    targetGhostArrow.Intersections.CheckIntersections(arrow);
                                }

                                // The ghost is added to the canvas only after its intersections
                                // are set up, and it is then raised above the others. The real
                                // arrow is raised last so it is drawn over its own ghost.
                                Add(targetGhostArrow, false);

                                // Bring ghost and target item to the top of all items.
                                MoveItemToTop(targetGhostArrow);
                                MoveItemToTop(targetArrow);
                            }
                        }
                        else if (targetArrow.ActivePoint != -1
                                 && targetArrow.ActivePoint != 0 && targetArrow.ActivePoint != targetArrow.Points.Count - 1)
                        {
                            //Start dragging joint
                            CurrentState = new StateDragArrowJoint(targetArrow, targetGhostArrow, this);
                        }
                    }
                }
            }
            else if (currentState.MouseDownItem is ActionMenuButton)
            {
                (currentState.MouseDownItem as ActionMenuButton).Selected = true;
                Invalidate();
            }
        }

        private void OnMouseDownStateAddArrow(MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left) return;

            PointF workspacePoint = WorkspacePointAtScreenPoint(e.Location);
            var boundedItem = this.ItemAtScreenPoint<BoundedItem>(e.Location);

            var state = (StateAddArrow)CurrentState;
            var targetArrow = state.Arrow;

            // Didn't find any items, just finish arrow in given point.
            if (boundedItem == null)
            {
                // A free point is added only if nothing lies near the click. This keeps a bend
                // from landing just beside a shape the user probably meant to hit.
                if (!FindItemsInCloseProximity(e.Location).Any())
                    targetArrow.Points.Add(workspacePoint);
            }
            // Target item found.
            else if (boundedItem is ConnectableItem)
            {
                // Click over connectable item.
                ConnectableItemClickEventArgs args = new ConnectableItemClickEventArgs();
                args.Item = (boundedItem as ConnectableItem);
                args.Arrow = targetArrow;
                args.EventState = StatefulEventArgs.EventStates.AddArrow;
                args.Location = e.Location;

                OnConnectableItemClick(this, args);

                // Whether the arrow may connect is decided by the event handler. When it refuses,
                // the click is ignored and adding continues.
                if (args.CanConnectArrow)
                    StopAddingOutgoingArrow(args.Item, false);
            }
        }

        private void OnMouseDownDragArrowEndpoints(MouseEventArgs e)
        {
            //Retrieving StateWithArrowsAndTarget
            var state = (StateWithArrowsAndTarget)CurrentState;

            //Retrieving arrow from the state.
            ArrowItem arrow = state.Arrow;

            //Determining hit point
            PointF workspacePoint;
            CanvasItem collisionResult;

            //Target point was not hit.
            if (state.Target == null)
            {
                //Get point
                workspacePoint = WorkspacePointAtScreenPoint(e.Location);
                //Check if there is anything there.
                collisionResult = ItemAtWorkspacePoint(workspacePoint);
                // May not stop if the hit point is over another arrow.
                //Only arrows are acceptable if not empty
                if (collisionResult != null && !(collisionResult is ArrowItem))
                    return;

                switch (e.Button)
                {
                        //Add point at the location.
                    case MouseButtons.Left:

                        // When dragging the target end, new points are appended after the existing
                        // ones. When dragging the sink end, they are inserted before the first
                        // joint, keeping them next to the end that is moving.
                        if (State == StateInformation.States.DragTargetPoint)
                            arrow.Points.Add(workspacePoint);
                        else
                            arrow.Points.Insert(arrow.FirstJointIndex, workspacePoint);
                    break;
                    //Remove point
                    case MouseButtons.Right:

                        if (State == StateInformation.States.DragTargetPoint)
                            arrow.RemoveLastJoint();
                       else
                            arrow.RemoveFirstJoint();

                    break;

                    default:
                    break;
                }

                return;
            }

            //Target item is present.
            ConnectableItemClickEventArgs args = new ConnectableItemClickEventArgs();
            args.Item = state.Target;
            args.Arrow = arrow;

            // The event tells handlers which end is being reconnected, so they can check the
            // connection from the right direction.
            args.EventState = (State == StateInformation.States.DragTargetPoint) ? StatefulEventArgs.EventStates.DragTarget : StatefulEventArgs.EventStates.DragSink;
            args.Location = e.Location;

            OnConnectableItemClick(this, args);

            // Add connection to current item and stop adding arrow.
            if (args.CanConnectArrow)
            {
                if (State == StateInformation.States.DragTargetPoint)
                    StopDraggingTargetPoint();
                if (State == StateInformation.States.DragSinkPoint)
                    StopDraggingSinkPoint();
            }

        }

        protected override void OnDoubleClick(EventArgs e)
        {
            CanvasItem doubleClickedItem;

            // The double-clicked item comes from the current state's idea of the hovered or
            // targeted item, not from a new hit test at the cursor.
            if (CurrentState is StateNone)
            {
                doubleClickedItem = (CurrentState as StateNone).MouseOverItem;
            }
            else if (CurrentState is StateWithArrowsAndTarget)
            {
                doubleClickedItem = (CurrentState as StateWithArrowsAndTarget).Target;
            }
            else if(CurrentState is StateDragArrowSegment)
            {
                doubleClickedItem = (CurrentState as StateDragArrowSegment).Arrow;
            }
            else
            {
                return;
            }

            // Label editing is checked first, so a label is never passed on as a double-clicked
            // bounded item.
            if (IsEditable && doubleClickedItem is TextLabelItem && !doubleClickedItem.Disabled && !inNavigationMode)
            {
                StartEditingText(doubleClickedItem as TextLabelItem);
            }
            else if (doubleClickedItem is BoundedItem && State == StateInformation.States.None && !(doubleClickedItem is AnnotationItem))
            {
                // Bounded item double clicked.
                ItemDoubleClickedEventArgs args = new ItemDoubleClickedEventArgs();
                args.Item = (doubleClickedItem as BoundedItem);

                OnItemDoubleClick(this, args);
            }
            else if (doubleClickedItem is ArrowAttachmentItem && State == StateInformation.States.None)
            {
                // Arrow attachment double clicked.
                ArrowAttachmentDoubleClickedEventArgs args = new ArrowAttachmentDoubleClickedEventArgs();
                args.Attachment = (doubleClickedItem as ArrowAttachmentItem);

                OnArrowAttachmentDoubleClick(this, args);
            }
            else if (IsEditable && doubleClickedItem is AnnotationItem && State == StateInformation.States.None && !inNavigationMode)
            {
                StartEditingText(doubleClickedItem as AnnotationItem);
            }

        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            // The wheel is ignored while editing, because the text box is placed in screen
            // coordinates and would no longer line up with its label after a zoom.
            if (State == StateInformation.States.EditText)
                return;

            if (e.Delta < 0)
            {
                ZoomOut(e.Location);
            }
            else
            {
                ZoomIn(e.Location);
            }
        }

        #endregion

        #region Dragging

        private bool CheckStartDragBoundedItem(MouseEventArgs e, BoundedItem target)
        {
            int deltaX = Math.Abs(e.Location.X - this.MouseDownPoint.X);
            int deltaY = Math.Abs(e.Location.Y - this.MouseDownPoint.Y);

            //Check if mouse has made x pixel delta since last poll time. Then change to drag bounded item state.
            if (deltaX > 4 || deltaY > 4)
            {
                // If Alt and Control keys are held down at the same time when user drags items they will be constrained
                // A Cursor in Arrow-2 shape will be shown depending on direction in which mouse moves
                if (Control.ModifierKeys == (Keys.Control | Keys.Alt))
                {
                    if (deltaX > deltaY)
                        directionLock = DirectionLock.XWise;
                    else if (deltaX < deltaY)
                        directionLock = DirectionLock.YWise;
                }
                else
                    directionLock = DirectionLock.None;
                
                // Change to dragging state.
                StartDraggingBoundedItems(target);
                return true;
            }

            return false;
        }

        private bool CheckStartDragArrowItem(MouseEventArgs e )
        {
            int deltaX = Math.Abs(e.Location.X - this.MouseDownPoint.X);
            int deltaY = Math.Abs(e.Location.Y - this.MouseDownPoint.Y);

            return deltaX > 4 || deltaY > 4;
        }

        private bool CheckStartRubberband(MouseEventArgs e, Point location)
        {
            // The rubber band starts after the mouse moves more than 4 pixels in straight-line
            // distance from the press point.
            if (Geometry.GetDistance(location, e.Location) > 4)
            {
                // Clear selection unless Shift key is pressed
                if (Control.ModifierKeys != Keys.Shift)
                    ClearSelection();
                // Change to rubber band state.
                StartRubberbandSelection(this.selectedItems, location);
                return true;
            }

            return false;
        }

        private void StartDraggingArrowSegment(BeforeArrowSegmentMoveEventArgs args, PointF startPoint)
        {
            CurrentState = new StateDragArrowSegment(args.Arrow, null /*Ghost arrow*/
                , args.Direction, startPoint, this);
        }

        private void StartDraggingSinkPoint(PointF workspacePoint, ArrowItem arrow, ArrowItem ghostArrow)
        {
            CurrentState = new StateDragSinkPoint(arrow, ghostArrow, null /*Target item*/, this);

            // Sever connection to current item.
            arrow.SinkItem = null;
            arrow.SetSinkPoint(workspacePoint);

            // Now set the flag that indicates an arrow with just a source point is present.
            HasNonCompleteArrow = true;

            // Update Arrow intersections.
            RecalculateIntersections();
        }

        private void StartDraggingTargetPoint(PointF workspacePoint, ArrowItem arrow, ArrowItem ghostArrow)
        {
            CurrentState = new StateDragTargetPoint(arrow, ghostArrow, null /*Target item*/, this);

            // Sever connection to current item.
            arrow.TargetItem = null;
            arrow.SetTargetPoint(workspacePoint);

            // Now set the flag that indicates an arrow with just a source point is present.
            HasNonCompleteArrow = true;

            // Update Arrow intersections.
            RecalculateIntersections();
        }

        public void StartEditingText(TextLabelItem item)
        {
            // The parent item decides whether its label may be edited at all.
            if (!item.ParentItem.AllowLabelEdit)
                return;

            // In case we're already editing text, cancel that first.
            if (State == StateInformation.States.EditText)
                StopEditingText(false);

            item.SetCanvasProvider(new DefaultCanvasProvider(this));

            MeasuringTextBox textBoxEditor = new MeasuringTextBox()
            {
                Text = item.Text,
                BackColor = item.BackColor,
                Font = new Font(item.Font.FontFamily,item.Font.Size * (float)(Math.Pow(ViewScale, 0.625f))),
                BorderStyle = BorderStyle.None
            };

            // The label is hidden and made non-clickable while the editor covers it, so the text
            // is not drawn twice and clicks go to the text box.
            item.Visible = false;
            item.Clickable = false;

            textBoxEditor.Multiline = true;
            textBoxEditor.TextAlign = HorizontalAlignment.Center;
            // The height is measured with word wrap at the maximum label width. The width is fixed
            // there and the height can grow (MaximumSize height 0).
            textBoxEditor.Height = TextRenderer.MeasureText(textBoxEditor.Text, textBoxEditor.Font,
                new Size((int)MaxTextLabelSize.Width, (int)MaxTextLabelSize.Height), TextFormatFlags.TextBoxControl | TextFormatFlags.WordBreak).Height;
            textBoxEditor.Width = (int)MaxTextLabelSize.Width;
            textBoxEditor.MaximumSize = new Size((int)(MaxTextLabelSize.Width), 0);
            textBoxEditor.TextSize = (SizeF)textBoxEditor.Size;

            textBoxEditor.Center = ScreenPointAtWorkspacePoint(item.GetEditorLocation());

            this.Controls.Add(textBoxEditor);
            textBoxEditor.Focus();

            // Invalidate after increasing text box size.
            textBoxEditor.SizeChanged += delegate(Object sender, EventArgs args)
            {
                this.Invalidate();
                
            };

            // This cast assumes editing starts from StateNone. Any other state gives null and
            // throws here.
            CanvasItem prevItem = (CurrentState as StateNone).MouseDownItem;
            CurrentState = new StateEditText(item, textBoxEditor, prevItem, this);

            // Focus is the only way we can track the leaving of this control to a menu or else, to programatically stop edit mode.
            // We use lostFocus as such so it's true for all parent levels.
            textBoxEditor.LostFocus += this.TextBoxEditor_LostFocus;

            this.Invalidate();
        }

        private void TextBoxEditor_LostFocus(object sender, EventArgs e)
        {
            if (this.State == StateInformation.States.EditText)
                this.StopEditingText(false);
        }

        #endregion
    }
}
