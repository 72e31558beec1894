/*
 * Handles mouse movement and mouse release for the canvas by acting on the current interaction
 * state object. Each mouse-move handler casts CurrentState to the state type it expects, so it
 * must only run while that state is active. In the idle state, a held left button can turn into a
 * drag of items, arrows, splitters or attachments, or into rubberband selection. Otherwise the
 * idle handler updates cursors, hover buttons and zoomed-out text, and raises enter and leave
 * events by comparing the item under the pointer with the state's MouseOverItem. OnMouseUp records
 * the release and gives the swimlane container first chance at it. It then dispatches to a
 * per-state handler and returns most states to StateNone. Helpers at the end re-snap arrow
 * attachments onto their arrow and gather items whose labels need repositioning.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Drawing;
using System.Windows.Forms;
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.Canvas.States;
using ElbeRix.Flow.Designer.Canvas.Swimlanes;
using ElbeRix.Flow.Designer.Canvas.Swimlanes.Phases;

namespace ElbeRix.Flow.Designer.Canvas
{
    public partial class ObjectCanvas : Control, IEnumerable<CanvasItem>, IMonitoredObjectOwner
    {
        /// <summary>
        /// While no drag is running, a left-button press on an editable canvas is first tested for
        /// turning into a drag, and each successful start returns early so no hover logic runs.
        /// Otherwise the cursor and hover visuals are updated. Enter and leave events are raised
        /// only when the item under the pointer differs from the state's MouseOverItem.
        /// </summary>
        private void OnMouseMoveStateNone(MouseEventArgs e)
        {
            StateNone currentState = (StateNone)CurrentState;
            if (currentState.MouseButtons == MouseButtons.Left && currentState.InMouseClick && IsEditable)
            {
                if (currentState.MouseOverItem != null)
                {
                    // When a CheckStart helper returns false, the else-if chain continues, so the
                    // item is still tested against the splitter and attachment types below.
                    if ((currentState.MouseOverItem is BoundedItem && CheckStartDragBoundedItem(e, currentState.MouseOverItem as BoundedItem))
                        || (currentState.MouseOverItem is ArrowItem && CheckStartDragArrowItem(e)))
                    {
                        return;
                    }
                    else if (currentState.MouseOverItem is SwimlaneSplitter)
                    {
                        // Splitters start their drag on the first move with the button held, and
                        // the state to install is returned by SwimlaneDrag.Start.
                        CurrentState = SwimlaneDrag.Start(currentState.MouseOverItem as SwimlaneSplitter);
                        return;
                    }
                    else if (currentState.MouseOverItem is SwimlanePhaseSplitter)
                    {
                        CurrentState = SwimlanePhaseDrag.Start(currentState.MouseOverItem as SwimlanePhaseSplitter);
                        return;
                    }
                    else if ((currentState.MouseOverItem is ArrowAttachmentItem)
                        && (currentState.MouseOverItem as ArrowAttachmentItem).Draggable)
                    {
                        // Attachments not flagged Draggable fall through to the ordinary hover
                        // handling below.
                        StartDraggingArrowAttachmentItem(currentState.MouseOverItem as ArrowAttachmentItem);
                        return;
                    }
                }
                else
                {
                    // A press on empty space can begin rubberband selection, measured from the
                    // location stored at mouse-down.
                    if (CheckStartRubberband(e, currentState.MouseDownLocation))
                    {
                        return;
                    }
                }
            }

            // change cursor when control is pressed
            if (ModifierKeys.HasFlag(Keys.Control))
            {
                // Returning here skips every hover update and enter or leave event while Control
                // is held, so MouseOverItem keeps its previous value until Control is released.
                Cursor = StateDragCoordinateSystem.Cursors.OpenHand;
                return;
            }

            // check update hover state for new item!
            var swimlaneButtonsChanged = SwimlaneContainer.UpdateSwimlaneButtonsState(WorkspacePointAtScreenPoint(e.Location));

            // Repaint only when a swimlane button's hover state actually changed, so plain
            // movement does not redraw the control.
            if (swimlaneButtonsChanged)
            {
                Invalidate();
            }

            // The close button is optional, and like the swimlane buttons it is hit-tested in
            // workspace coordinates rather than the screen coordinates in e.Location.
            if (closeButton != null)
            {
                var closeButtonChanged = closeButton.UpdateHoverState(WorkspacePointAtScreenPoint(e.Location));

                if (closeButtonChanged)
                {
                    Invalidate();
                }
            }

            CanvasItem item = ItemAtScreenPoint(e.Location);

            if (item != null)
            {
                // In navigation mode the hovered item's text, size, font and a placement are
                // captured for separate rendering. The flag stays set until the pointer reaches
                // empty space, so moving straight to another item keeps the first item's text.
                if (inNavigationMode && renderTextForZoomedOutItem == false)
                {
                    if (item is AnnotationItem)
                    {
                        var annotationItem = item as AnnotationItem;

                        if (!string.IsNullOrEmpty(annotationItem.Text))
                        {
                            renderTextForZoomedOutItem = true;
                            zoomedOutText = annotationItem.Text;
                            zoomedOutTextSize = annotationItem.Size;
                            zoomedOutTextFont = annotationItem.Font;
                            // The text is placed one item height below the top and shifted left by
                            // one and a half heights; for X=100, Y=50, Height=20 the location is
                            // (100 - 30, 70) = (70, 70).
                            zoomedOutTextLocation = new PointF(annotationItem.X - (3 * annotationItem.Height / 2), annotationItem.Y + annotationItem.Height);
                        }
                    }
                    else if (item is BoundedItem)
                    {
                        var boundedItem = item as BoundedItem;
                        // Bounded items take their text from the attached label; with no label or
                        // empty text nothing is captured and the flag stays false.
                        var textLabelItem = GetLabelByParentItem(boundedItem);

                        if (!string.IsNullOrEmpty(textLabelItem?.Text))
                        {
                            renderTextForZoomedOutItem = true;
                            zoomedOutText = textLabelItem.Text;
                            // For a center of (200, 100), item height 40 and label width 60, the
                            // text location is (140, 140).
                            zoomedOutTextLocation = new PointF(boundedItem.Center.X - textLabelItem.Width, boundedItem.Center.Y + boundedItem.Height);
                            zoomedOutTextSize = textLabelItem.Size;
                            zoomedOutTextFont = textLabelItem.Font;
                        }
                    }
                }

                // A resizable item shows the move cursor only when none of its handles is active
                // (ActivePoint -1); text labels always do. A resizable item with an active handle
                // falls through to the later branches.
                if (item is BoundedItem
                    && ((item is ResizableItem && (item as ResizableItem).ActivePoint == -1) || (item is TextLabelItem))
                    && IsEditable)
                {
                    Cursor = Cursors.SizeAll;
                }
                else if (item is ConnectableItem && IsEditable)
                {
                    Cursor = Cursors.SizeAll;
                    // Connectable items also start a hover timer for that item.
                    StartHoverTimer(item as ConnectableItem);
                }
                else if (item is ArrowItem && IsEditable)
                {
                    // Hover items are hidden while an editable arrow is under the pointer.
                    HideHoverItems();

                    ArrowItem arrow = item as ArrowItem;

                    if ((ModifierKeys & Keys.Shift) == Keys.Shift)
                    {
                        // if this is an arrow item,
                        // it means that we might want to add an arrow joint if Shift is pressed
                        //
                        // an existing active point means we may delete it
                        Cursor = arrow.ActivePoint != -1 ?
                            StateNone.Cursors.RemoveJoint : StateNone.Cursors.AddJoint;
                    }
                    else if (arrow.ActivePoint != -1)
                    {
                        // Without Shift, an active joint shows the move cursor; otherwise the
                        // cursor keeps whatever value it had.
                        Cursor = Cursors.SizeAll;
                    }
                }
                else if (item is SwimlaneSplitter)
                {
                    Cursor = Cursors.HSplit;
                }
                else if (item is SwimlanePhaseSplitter)
                {
                    Cursor = Cursors.VSplit;
                }
                else if (item is ActionMenuButton)
                {
                    // Action menu buttons leave the cursor unchanged and only refresh the hover
                    // items.
                    CheckHoverItems(e.Location);
                }
                else
                {
                    Cursor = Cursors.Default;
                }
            }
            else
            {
                CheckHoverItems(e.Location);
                Cursor = Cursors.Default;
                // Clearing the flag lets the next hovered item capture its own zoomed-out text.
                renderTextForZoomedOutItem = false;
            }

            // When the item is the same as on the previous move, only the active joint or resize
            // handle is synced, with a repaint only when it changed; no enter or leave event is
            // raised.
            if (item == currentState.MouseOverItem)
            {
                if (item is ArrowItem && IsEditable)
                {
                    ArrowItem arrow = item as ArrowItem;
                    if (currentState.ActivePoint != arrow.ActivePoint)
                    {
                        currentState.SetActivePoint(arrow.ActivePoint);
                        Invalidate();
                    }

                    // With no active joint the arrow body itself is hovered, so OnArrowEnter is
                    // raised on every move to learn which directions the active segment may move.
                    // If both flags are set, SizeWE wins because it is assigned last.
                    if (arrow.ActivePoint == -1)
                    {
                        ArrowEventArgs arrowEvent = new ArrowEventArgs()
                        {
                            Arrow = item as ArrowItem,
                            EventState = StatefulEventArgs.EventStates.None,
                            Location = e.Location,
                            Segment = (item as ArrowItem).ActiveSegment
                        };

                        OnArrowEnter(this, arrowEvent);
                        if (arrowEvent.CanMoveNS)
                        {
                            Cursor = Cursors.SizeNS;
                        }

                        if (arrowEvent.CanMoveWE)
                        {
                            Cursor = Cursors.SizeWE;
                        }
                    }
                }
                // This is a separate if rather than an else-if, so it is also evaluated after the
                // arrow branch.
                if (item is ResizableItem && IsEditable)
                {
                    ResizableItem resizableItem = item as ResizableItem;

                    if (currentState.ActivePoint != resizableItem.ActivePoint)
                    {
                        currentState.SetActivePoint(resizableItem.ActivePoint);
                        Invalidate();
                    }
                }

            }
            else
            {
                if (item == null)
                {
                    // Moving onto empty space raises a leave event for the previously hovered
                    // item; only the arrow case resets the cursor here.
                    if (currentState.MouseOverItem is BoundedItem)
                    {
                        BoundedItemLeaveEventArgs boundedItemLeaveEvent = new BoundedItemLeaveEventArgs()
                        {
                            Item = currentState.MouseOverItem as BoundedItem,
                            Location = e.Location
                        };

                        OnBoundedItemLeave(this, boundedItemLeaveEvent);
                    }
                    else if (currentState.MouseOverItem is ArrowItem)
                    {
                        ArrowEventArgs arrowEvent = new ArrowEventArgs()
                        {
                            Arrow = currentState.MouseOverItem as ArrowItem,
                            Location = e.Location
                        };

                        OnArrowLeave(this, arrowEvent);
                        Cursor = Cursors.Default;
                    }

                    // Clearing MouseOverItem makes the next item under the pointer count as a
                    // change and raise its enter event.
                    currentState.SetMouseOverItem(null);
                }
                else
                {
                    // Moving directly from one item to another raises only an enter event for the
                    // new item; no leave event is raised for the old one.
                    if (item is BoundedItem)
                    {
                        BoundedItemEnterEventArgs boundedItemEvent = new BoundedItemEnterEventArgs()
                        {
                            Item = item as BoundedItem,
                            Location = e.Location,
                            EventState = StatefulEventArgs.EventStates.None
                        };

                        OnBoundedItemEnter(this, boundedItemEvent);
                    }
                    else if (item is ArrowItem)
                    {
                        ArrowEventArgs arrowEvent = new ArrowEventArgs()
                        {
                            Arrow = item as ArrowItem,
                            EventState = StatefulEventArgs.EventStates.None,
                            Location = e.Location,
                            Segment = (item as ArrowItem).ActiveSegment
                        };

                        OnArrowEnter(this, arrowEvent);

                        // A labeled arrow in edit mode (checked on the arrow's own canvas) gets
                        // the move cursor, and the direction flags from the handler are then
                        // ignored.
                        if (!string.IsNullOrEmpty((item as ArrowItem).Text) && (item as ArrowItem).Canvas.InEditMode)
                        {
                            Cursor = Cursors.SizeAll;
                        }
                        else
                        {
                            if (arrowEvent.CanMoveNS)
                            {
                                Cursor = Cursors.SizeNS;
                            }

                            if (arrowEvent.CanMoveWE)
                            {
                                Cursor = Cursors.SizeWE;
                            }
                        }
                    }
                    // Recording the new item makes later moves over it take the same-item branch
                    // above.
                    currentState.SetMouseOverItem(item);
                }

                if (item is ArrowItem)
                {
                    currentState.SetActivePoint((item as ArrowItem).ActivePoint);
                }
                if (item is ResizableItem)
                {
                    // MouseOverItem was just set to item, so this reads the same item's handle;
                    // for a null item the type test fails, so nothing is cast.
                    currentState.SetActivePoint((currentState.MouseOverItem as ResizableItem).ActivePoint);
                }
                // Any change of the hovered item repaints the control.
                Invalidate();
            }
        }

        /// <summary>
        /// Moves the selected bounded items with the pointer, then looks for an arrow under the
        /// pointer. The state keeps that arrow as InsertArrow, or null when there is none, so its
        /// value always reflects the latest move.
        /// </summary>
        private void OnMouseMoveStateDragBoundedItems(MouseEventArgs e)
        {
            // IsDraggingItems is set on every move and cleared by the mouse-up handlers for
            // bounded-item and swimlane drags.
            IsDraggingItems = true;

            // Each drag handler runs the out-of-bounds check before applying the movement.
            CheckForOutOfBoundsDrag(e);

            MoveSelectedBoundedItems();

            var removedArrow = ItemAtScreenPoint<ArrowItem>(e.Location);
            if ( removedArrow != null)
            {
                ((StateDragBoundedItems)CurrentState).InsertArrow = removedArrow;
                Invalidate();
                return;
            }
            
            ((StateDragBoundedItems)CurrentState).InsertArrow = null;  
        }

        private void OnMouseMoveStateDragSwimlane(MouseEventArgs e)
        {
            IsDraggingItems = true;

            CheckForOutOfBoundsDrag(e);

            // The splitter follows the pointer in workspace coordinates.
            SwimlaneDrag.DragSwimlane(WorkspacePointAtScreenPoint(e.Location));

            Invalidate();
        }

        private void OnMouseMoveStateDragSwimLanePhase(MouseEventArgs e)
        {
            IsDraggingItems = true;

            CheckForOutOfBoundsDrag(e);

            SwimlanePhaseDrag.DragSwimLanePhase(WorkspacePointAtScreenPoint(e.Location));

            Invalidate();
        }

        private void OnMouseMoveStateDragArrowAttachment(MouseEventArgs e)
        {
            IsDraggingItems = true;

            CheckForOutOfBoundsDrag(e);

            var attachment = ((StateDragArrowAttachmentItem)CurrentState).MainDraggedItem;

            // Dragging forces Absolute positioning, because RecalculateArrowAttachmentPosition
            // leaves every other positioning mode untouched. The attachment is then snapped to the
            // point on the arrow nearest the pointer.
            attachment.Positioning = ArrowAttachmentItem.AttachmentPositioning.Absolute;

            RecalculateArrowAttachmentPosition(attachment, CurrentWorkspaceMousePosition);

            Invalidate();
        }

        /// <summary>
        /// Shared by the states that move one end of an arrow, such as adding an arrow or dragging
        /// its target or sink point. The connectable item under the pointer is tracked as a
        /// candidate end, with enter and leave events raised when it changes. The end snaps to that
        /// item's connection point when the item is accepted, and otherwise follows the pointer.
        /// </summary>
        private void OnMouseMoveArrows(MouseEventArgs e, StatefulEventArgs.EventStates eventState)
        {
            StateWithArrowsAndTarget currentState = (StateWithArrowsAndTarget)CurrentState;
            ArrowItem arrow = currentState.Arrow;
            ConnectableItem item = ItemAtScreenPoint<ConnectableItem>(e.Location);
            PointF targetScreenPoint = WorkspacePointAtScreenPoint(e.Location);

            CheckForOutOfBoundsDrag(e);

            if (item == null)
            {
                if (currentState.Target != null)
                {
                    // Leaving a previous candidate raises a leave event that carries the arrow and
                    // the caller's event state.
                    BoundedItemLeaveEventArgs boundedItemLeaveEvent = new BoundedItemLeaveEventArgs()
                    {
                        Arrow = arrow,
                        EventState = eventState,
                        Item = currentState.Target
                    };
                    OnBoundedItemLeave(this, boundedItemLeaveEvent);
                    Cursor = Cursors.Default;
                }
                else if (Cursor == Cursors.No)
                {
                    Cursor = Cursors.Default;
                }
            }
            else
            {
                if (item != currentState.Target)
                {
                    BoundedItemEnterEventArgs boundedItemEvent = new BoundedItemEnterEventArgs()
                    {
                        Arrow = arrow,
                        EventState = eventState,
                        Item = item
                    };

                    OnBoundedItemEnter(this, boundedItemEvent);
                    // Because && binds tighter than ||, this reads as (state check &&
                    // CanConnectArrow) || CanMove. The state check always holds since the cast at
                    // the top succeeded, so in effect either flag accepts the item.
                    if (CurrentState is StateWithArrowsAndTarget && boundedItemEvent.CanConnectArrow
                            || boundedItemEvent.CanMove)
                    {
                        Cursor = boundedItemEvent.CanMove ? Cursors.SizeAll : Cursors.Default;
                    }
                    else
                    {
                        Cursor = Cursors.No;
                        // A rejected item is nulled, so the end follows the pointer and no target
                        // is stored. The No cursor stays until the pointer reaches empty space,
                        // and the item is offered again on the next move.
                        item = null;
                    }
                }

                if (item != null)
                {
                    // The end snaps to the connection point on the item edge nearest the arrow's
                    // adjacent point, which is the first joint when dragging the sink and the last
                    // joint otherwise. An item already accepted on an earlier move snaps here
                    // without a new enter event.
                    targetScreenPoint = item.GetConnectionPoint(item.GetNearestEdge(arrow.Points[
                        (State == States.StateInformation.States.DragSinkPoint) ? arrow.FirstJointIndex : arrow.LastJointIndex]));
                }
            }

            // The point is truncated toward zero to whole units; for example (12.7, -3.7) becomes
            // (12, -3).
            targetScreenPoint = new Point((int)targetScreenPoint.X, (int)targetScreenPoint.Y);

            // AddArrow and DragTargetPoint move the target end and any other state moves the sink
            // end. The opposite end is refreshed only when the arrow has no joints.
            if (State == States.StateInformation.States.AddArrow || State == States.StateInformation.States.DragTargetPoint)
            {
                arrow.SetTargetPoint(targetScreenPoint);
                if (!arrow.HasJoints)
                {
                    arrow.RefreshSinkPoint();
                }
            }
            else
            {
                arrow.SetSinkPoint(targetScreenPoint);
                if (!arrow.HasJoints)
                {
                    arrow.RefreshTargetPoint();
                }
            }

            RecalculateLabelPositions(arrow);

            // The target is stored after a possible rejection, so a rejected item is never
            // remembered as the target.
            currentState.SetTarget(item);

            Invalidate();
        }

        /// <summary>
        /// Moves the active joint to the pointer and refreshes the sink or target end when that
        /// joint is the first or last one. Attachments are re-snapped to the reshaped arrow. When
        /// the arrow is missing or has no active joint, the canvas falls back to StateNone instead.
        /// </summary>
        private void OnMouseMoveStateDragArrowJoint(MouseEventArgs e)
        {
            ArrowItem arrow = ((StateDragArrowJoint)CurrentState).Arrow;
            if (arrow != null && arrow.ActivePoint != -1)
            {
                PointF movement = WorkspacePointAtScreenPoint(e.Location);

                // Joints are stored in workspace coordinates, not the screen coordinates of the
                // event.
                arrow.Points[arrow.ActivePoint] = movement;

                if (arrow.ActivePoint == arrow.FirstJointIndex)
                {
                    arrow.RefreshSinkPoint();
                }

                if (arrow.ActivePoint == arrow.LastJointIndex)
                {
                    arrow.RefreshTargetPoint();
                }

                // Each attachment is re-snapped using its own current position as the reference
                // point.
                RecalculateArrowAttachmentPosition(arrow.Attachments);

                Invalidate();
            }
            else
            {
                CurrentState = new StateNone(this);
            }
        }

        private void OnMouseMoveStateRubberband(MouseEventArgs e)
        {
            CheckForOutOfBoundsDrag(e);

            PointF movement = WorkspacePointAtScreenPoint(e.Location);

            StateRubberband currentState = (StateRubberband)CurrentState;
            // Width and height are measured from the anchor and go negative when the pointer moves
            // up or left; anchor (100, 100) with pointer (40, 160) gives width -60 and height 60.
            currentState.SetHeight(movement.Y - currentState.Rectangle.Y);
            currentState.SetWidth(movement.X - currentState.Rectangle.X);

            // Selection is updated on every move, so releasing the button only has to leave the
            // state.
            DoRubberbandSelection(currentState);

            Invalidate();
        }

        private void OnMouseMoveStateResize(MouseEventArgs e)
        {
            ResizableItem item = ((StateResize)CurrentState).Item;
            // The active handle index chosen while hovering tells the item which handle follows
            // the pointer.
            item.ResizeItem(WorkspacePointAtScreenPoint(e.Location), item.ActivePoint);
            Invalidate();
        }

        /// <summary>
        /// Moves both points of the active segment, at ActiveSegment and ActiveSegment + 1, along
        /// one axis: NorthSouth changes only Y, and the other direction changes only X. With a null
        /// arrow nothing happens.
        /// </summary>
        private void OnMouseMoveStateDragArrowSegment(MouseEventArgs e)
        {
            StateDragArrowSegment state = (StateDragArrowSegment)CurrentState;

            ArrowItem arrow = state.Arrow;

            if (arrow == null)
            {
                return;
            }

            CheckForOutOfBoundsDrag(e);

            PointF screenPoint = WorkspacePointAtScreenPoint(e.Location);
            // For ActiveSegment 2, NorthSouth and pointer Y 150, Points[2] and Points[3] both get
            // Y = 150 and keep their own X.
            for (int index = 0; index < 2; index++)
            {
                PointF newPoint = (state.Direction == BeforeArrowSegmentMoveEventArgs.Directions.NorthSouth) ?
                    new PointF(arrow.Points[arrow.ActiveSegment + index].X, screenPoint.Y) :
                    new PointF(screenPoint.X, arrow.Points[arrow.ActiveSegment + index].Y);

                arrow.Points[arrow.ActiveSegment + index] = newPoint;

                // When a moved point is the first or last point, the sink item (index 0) or target
                // item (last index) has its center moved to the new coordinate on the dragged
                // axis. Its text label is shifted by the same amount.
                if (arrow.ActiveSegment + index == 0 || arrow.ActiveSegment + index == arrow.LastPoint)
                {
                    ConnectableItem connectableItem =
                        (arrow.ActiveSegment + index == 0) ? arrow.SinkItem : arrow.TargetItem;

                    PointF targetPoint = connectableItem.Center;
                    PointF oldTargetPoint = targetPoint;

                    if (state.Direction == BeforeArrowSegmentMoveEventArgs.Directions.NorthSouth)
                    {
                        targetPoint.Y = newPoint.Y;
                    }
                    else
                    {
                        targetPoint.X = newPoint.X;
                    }

                    connectableItem.Center = targetPoint;

                    TextLabelItem connectableItemTextLabel = this.GetTextLabelOrNull(connectableItem);
                    if (connectableItemTextLabel != null)
                    {
                        // For a center moving from (50, 80) to (50, 120), the label moves by (0,
                        // 40).
                        var centerMovement = targetPoint.X - oldTargetPoint.X;
                        var centerYMovement = targetPoint.Y - oldTargetPoint.Y;

                        connectableItemTextLabel.Center = new PointF(
                            connectableItemTextLabel.Center.X + centerMovement,
                            connectableItemTextLabel.Center.Y + centerYMovement
                        );
                    }
                }

                // Points next to the ends (index 1 or LastPoint - 1) trigger a refresh of the sink
                // or target end.
                if (arrow.ActiveSegment + index == 1)
                {
                    arrow.RefreshSinkPoint();
                }
                else if (arrow.ActiveSegment + index == arrow.LastPoint - 1)
                {
                    arrow.RefreshTargetPoint();
                }
            }

            Invalidate();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Auto-scrolling stops as soon as the button is released; the out-of-bounds timer is
            // stopped at the very end.
            autoScrollTimer.Enabled = false;

            CurrentState.SetMouseLocation(e.Location);

            if (CurrentState is StateNone)
            {
                var screenPoint = WorkspacePointAtScreenPoint(e.Location);

                // In the idle state the swimlane container handles the release first, inside one
                // undoable revision. The normal idle handling below still runs afterwards.
                if (SwimlaneContainer.CanHandleMouseUp(screenPoint))
                {
                    RevisionManager.StartRevision("Handle mouse up in swimlane");

                    SwimlaneContainer.HandleMouseUp(screenPoint);

                    RevisionManager.FinishRevision(allowUndo: true);

                    Invalidate();
                }

                // The item and location under the release are recorded so OnMouseUpStateNone can
                // compare them with the mouse-down item to detect a click.
                StateNone currentNoneState = (StateNone)CurrentState;
                currentNoneState.SetMouseUpItem(ItemAtScreenPoint(e.Location));
                currentNoneState.SetMouseUpLocation(e.Location);
            }

            // While text is being edited the release is ignored past this point, and the state is
            // kept.
            if (State == States.StateInformation.States.EditText)
            {
                return;
            }

            switch (State)
            {
                case States.StateInformation.States.None:
                    OnMouseUpStateNone(e);
                    break;
                case States.StateInformation.States.AddArrow:
                    OnMouseUpStateAddArrow(e);
                    break;
                case States.StateInformation.States.DragArrowSegment:
                    OnMouseUpStateDragArrowSegment();
                    break;
                case States.StateInformation.States.DragBoundedItems:
                    OnMouseUpStateDragBoundedItems(e);
                    break;
                case States.StateInformation.States.DragSwimLine:
                    OnMouseUpStateDragSwimLine();
                    break;
                case States.StateInformation.States.DragSwimLanePhase:
                    OnMouseUpStateDragSwimLanePhase();
                    break;
                case States.StateInformation.States.DragArrowJoint:
                    // Joint drags have no handler of their own; the release only marks the canvas
                    // dirty.
                    IsDirty = true;
                    break;
                case States.StateInformation.States.DragCoordinateSystem:
                    OnMouseUpStateDragCoordinateSystem();
                    break;
                case States.StateInformation.States.Rubberband:
                    OnMouseUpStateRubberband();
                    break;
                case States.StateInformation.States.Resize:
                    OnMouseUpStateResize(e);
                    break;
            }

            // The state is still DragArrowJoint here because the reset to StateNone comes below,
            // so AutoAlign can react to a finished joint drag.
            if (AutoAlign && State == States.StateInformation.States.DragArrowJoint)
            {
                AlignEverything();
            }

            // The arrow end states stay active after the release, and every other non-idle state
            // returns to StateNone. This runs after the handlers, so a state installed by one of
            // them, such as the one from SwimlaneDrag.Stop, is also replaced unless it is
            // StateNone or an arrow end state.
            if (State != States.StateInformation.States.DragTargetPoint
                && State != States.StateInformation.States.DragSinkPoint
                && State != States.StateInformation.States.AddArrow
                && !(CurrentState is StateNone))
            {
                CurrentState = new StateNone(this);
            }

            // The items' bounding box is regenerated after every release that is not an EditText
            // release.
            GenerateItemsBoundingBox();

            outOfBoundsScrollTimer.Enabled = false;
        }

        private void OnMouseUpStateDragCoordinateSystem()
        {
            ((StateDragCoordinateSystem)CurrentState).StopDragging();
        }
        private void OnMouseUpStateDragArrowSegment()
        {
            StopDraggingArrowSegment();
        }
        private void OnMouseUpStateResize(MouseEventArgs e)
        {
            StopResizing(e);
        }
        private void OnMouseUpStateDragBoundedItems(MouseEventArgs e)
        {
            // The flag set on each drag move is cleared before the items are dropped.
            IsDraggingItems = false;

            StopDraggingBoundedItems(e.Location);
        }

        private void OnMouseUpStateDragSwimLine()
        {
            IsDraggingItems = false;

            // SwimlaneDrag.Stop returns the next state. The reset in OnMouseUp still replaces it
            // with StateNone unless it is StateNone or an arrow end state.
            CurrentState = SwimlaneDrag.Stop();
        }

        private void OnMouseUpStateDragSwimLanePhase()
        {
            IsDraggingItems = false;

            CurrentState = SwimlanePhaseDrag.Stop();
        }

        /// <summary>
        /// Stores the released button and ends the click, then acts by button: a left release can
        /// remove a joint or activate a button, and a right release opens a context menu.
        /// </summary>
        private void OnMouseUpStateNone(MouseEventArgs e)
        {
            StateNone currentState = (StateNone)CurrentState;

            currentState.SetMouseButtons(e.Button);
            currentState.SetInMouseClick(false);

            switch (currentState.MouseButtons)
            {
                case MouseButtons.Left:
                    // A Shift-click on an arrow removes its active joint in one undoable revision.
                    // IsDirty is set whenever the pressed item was an arrow, even when no joint
                    // was active.
                    if ((ModifierKeys & Keys.Shift) == Keys.Shift)
                    {
                        // if the item under the cursor is an arrow and an arrow joint is active, delete it
                        ArrowItem arrow = ((StateNone)CurrentState).MouseDownItem as ArrowItem;
                        if (arrow != null)
                        {
                            if (arrow.ActivePoint != -1)
                            {
                                RevisionManager.StartRevision("Remove arrow joint");
                                arrow.RemoveActiveJoint();
                                RevisionManager.FinishRevision(allowUndo: true);
                            }
                            IsDirty = true;
                        }
                    }

                    // The close button is hit-tested at the current workspace mouse position, not
                    // at e.Location.
                    if (closeButton != null && closeButton.HitTest(CurrentWorkspaceMousePosition))
                    {
                        CloseButtonClicked?.Invoke(this, EventArgs.Empty);
                    }

                    // An action button fires only when press and release landed on the same item.
                    // It is deselected and a repaint is requested before its click handler runs.
                    if (currentState.MouseDownItem is ActionMenuButton actionMenuButton && 
                        currentState.MouseDownItem.Equals(currentState.MouseUpItem))
                    {
                        actionMenuButton.Selected = false;
                        Invalidate();
                        actionMenuButton.OnClicked();
                    }

                    ((ItemAtScreenPoint(e.Location) as SwimlanePhaseConfigurationButton))?.ConfigurePhase();

                    break;
                case MouseButtons.Right:
                    // The item context menu opens when the release is over an item; otherwise the
                    // canvas context menu opens.
                    if (currentState.MouseUpItem != null)
                    {
                        ItemContextMenuEventArgs itemContextMenu = new ItemContextMenuEventArgs()
                        {
                            EventState = StatefulEventArgs.EventStates.None,
                            Item = currentState.MouseUpItem,
                            Location = e.Location
                        };

                        OnItemContextMenu(this, itemContextMenu);
                    }
                    else
                    {
                        CanvasContextMenuEventArgs canvasContextMenu = new CanvasContextMenuEventArgs()
                        {
                            EventState = StatefulEventArgs.EventStates.None,
                            Location = e.Location
                        };

                        OnCanvasContextMenu(this, canvasContextMenu);
                    }
                    break;
            }
        }

        private void OnMouseUpStateAddArrow(MouseEventArgs e)
        {
            // During arrow creation a right release opens the canvas menu with the arrow being
            // added and the AddArrow event state. A left release does nothing here, and the state
            // stays AddArrow because of the reset rule in OnMouseUp.
            if (e.Button == MouseButtons.Right)
            {
                CanvasContextMenuEventArgs canvasContextMenu = new CanvasContextMenuEventArgs()
                {
                    EventState = StatefulEventArgs.EventStates.AddArrow,
                    Location = e.Location,
                    Arrow = ((StateWithArrows)CurrentState).Arrow
                };

                OnCanvasContextMenu(this, canvasContextMenu);
            }
        }

        private void OnMouseUpStateRubberband()
        {
            // The selection was already applied while moving, so the release only returns to idle
            // and repaints.
            CurrentState = new StateNone(this);

            Invalidate();
        }

        private void RecalculateLabelPositions(IEnumerable<ArrowItem> arrows)
        {
            // Collects every arrow's target item, and the sink item only for arrows longer than
            // SNAP_DISTANCE or with length zero or less. Distinct keeps each item once, so an item
            // shared by several arrows is processed a single time. An arrow of positive length at
            // or below SNAP_DISTANCE contributes only its target.
            foreach (var connectableItem in arrows.Select(x => x.TargetItem)
                .Concat(arrows.Where(x => x.Length > SNAP_DISTANCE || x.Length <= 0).Select(x => x.SinkItem))
                .Distinct())
            {
                RecalculateLabelPositions(connectableItem);
            }
        }

        private ElbeRix.Flow.Designer.Canvas.Items.TextLabelItem GetLabelByParentItem(BoundedItem item)
        {
            // Returns the first label whose parent is the item, or null when the item has no
            // label.
            return items.TextLabels.FirstOrDefault(label => label.ParentItem == item);
        }

        private void RecalculateArrowAttachmentPosition(IEnumerable<ArrowAttachmentItem> attachments)
        {
            foreach (var attachment in attachments)
            {
                RecalculateArrowAttachmentPosition(attachment, attachment.Position);
            }
        }

        /// <summary>
        /// Only attachments with Absolute positioning are moved. They snap to the nearest clamped
        /// point over all of the arrow's segments, measured from oldPos. With no segments the
        /// position stays as it is, because newPoint starts at the current position.
        /// </summary>
        private void RecalculateArrowAttachmentPosition(ArrowAttachmentItem attachment, PointF oldPos)
        {
            if (attachment.Positioning != ArrowAttachmentItem.AttachmentPositioning.Absolute)
            {
                return;
            }

            // Clamps a value into [min, max]; for example between(150, 0, 100) gives 100.
            Func<float, float, float, float> between = (val, min, max) =>
            {
                return val < min ? min : val > max ? max : val;
            };

            float minDist = float.MaxValue;
            PointF newPoint = attachment.Position;

            foreach (var segment in attachment.Arrow.GetSegments())
            {
                var p = Geometry.ClosestPointOnLine(oldPos, segment.Item1, segment.Item2);

                // Clamping each coordinate into the segment's bounding box keeps the candidate
                // within the segment's extent. For a segment from (0, 0) to (100, 0), a projected
                // point at (150, 0) becomes (100, 0).
                p.X = between(p.X, Math.Min(segment.Item1.X, segment.Item2.X), Math.Max(segment.Item1.X, segment.Item2.X));
                p.Y = between(p.Y, Math.Min(segment.Item1.Y, segment.Item2.Y), Math.Max(segment.Item1.Y, segment.Item2.Y));

                var dist = Geometry.GetDistance2(oldPos, p);

                // The comparison is strict, so on equal distances the earlier segment keeps the
                // attachment.
                if (dist < minDist)
                {
                    newPoint = p;
                    minDist = dist;
                }
            }

            attachment.Position = newPoint;
        }
    }
}
