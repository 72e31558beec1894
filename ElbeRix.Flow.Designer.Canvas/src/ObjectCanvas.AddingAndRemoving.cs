/*
 * Handles how items enter and leave the canvas, and the geometry that depends on them. The add
 * paths give each item a unique identity and a canvas provider, and record its creation when
 * revisions are tracked. They place arrows near the front of the item list and then realign or
 * repaint, rebuild the scroll bounds and bounding box, and raise events. Removing a box takes its
 * label and attached arrows with it, and can bridge one incoming and one outgoing arrow of the
 * same type into a single arrow. Dragging reads the current drag state to move selected items,
 * joints and arrow segments by one shared delta.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using ElbeRix.Flow.Designer.Canvas.CanvasProviders;
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.Canvas.States;
using ElbeRix.Flow.Designer.Canvas.Swimlanes;
using ElbeRix.Framework.Util;
using ElbeRix.Framework.Util.Collections;

namespace ElbeRix.Flow.Designer.Canvas
{
    public partial class ObjectCanvas : Control, IEnumerable<CanvasItem>, IMonitoredObjectOwner
    {
        /// <summary>
        /// Must only run while CurrentState is a StateDragBoundedItems, because the cast throws
        /// otherwise. The main item's new position is its original position plus the mouse travel
        /// since mouse-down plus any viewport scroll, divided by ViewScale. For example, an
        /// original left of 100, a 40 px mouse move, no scroll and a scale of 2 give a left of 120.
        /// </summary>
        private void MoveSelectedBoundedItems()
        {
            var stateDragBoundedItems = (StateDragBoundedItems) CurrentState;

            var left = stateDragBoundedItems.OriginalItemLeft +
                       (stateDragBoundedItems.MouseLocation.X - this.MouseDownPoint.X +
                        (this.ViewLeft - stateDragBoundedItems.ViewportLocation.X)) / this.ViewScale;
            var top = stateDragBoundedItems.OriginalItemTop +
                    (stateDragBoundedItems.MouseLocation.Y - this.MouseDownPoint.Y +
                     (this.ViewTop - stateDragBoundedItems.ViewportLocation.Y)) / this.ViewScale;
            // The delta is measured from the main item's current location, not its original one,
            // so each call adds only the movement since the previous call to the other items and
            // joints.
            var deltaX = left - stateDragBoundedItems.MainDraggedItem.Location.X;
            var deltaY = top - stateDragBoundedItems.MainDraggedItem.Location.Y;
            // The lock applies only when exactly Ctrl and Alt are held. It pins one axis back to
            // its original value and zeroes that delta, so the joints and other items stay on the
            // same axis too.
            if (Control.ModifierKeys == (Keys.Control | Keys.Alt))
            {
                switch (this.directionLock)
                {
                    case ObjectCanvas.DirectionLock.XWise:
                        top = stateDragBoundedItems.OriginalItemTop;
                        deltaY = 0.0f;
                        break;
                    case ObjectCanvas.DirectionLock.YWise:
                        left = stateDragBoundedItems.OriginalItemLeft;
                        deltaX = 0.0f;
                        break;
                }
            }

            // Joints aligned on X follow only the horizontal delta, and joints aligned on Y follow
            // only the vertical one.
            foreach (var xalignedJoint in stateDragBoundedItems.XAlignedJoints)
                xalignedJoint.Point = new PointF(xalignedJoint.Point.X + deltaX, xalignedJoint.Point.Y);
            foreach (var yalignedJoint in stateDragBoundedItems.YAlignedJoints)
                yalignedJoint.Point = new PointF(yalignedJoint.Point.X, yalignedJoint.Point.Y + deltaY);
            stateDragBoundedItems.MainDraggedItem.Location = new PointF(left, top);
            foreach (var boundedItem in this.selectedItems.Where(i => i != stateDragBoundedItems.MainDraggedItem))
                boundedItem.Location = new PointF(boundedItem.Location.X + deltaX, boundedItem.Location.Y + deltaY);
            // Only the joint range from FirstJointIndex to LastJointIndex of each selected arrow
            // is shifted, and the points outside that range stay put.
            foreach (var selectedArrow in stateDragBoundedItems.SelectedArrows)
            {
                for (var firstJointIndex = selectedArrow.FirstJointIndex;
                    firstJointIndex <= selectedArrow.LastJointIndex;
                    ++firstJointIndex)
                    selectedArrow.Points[firstJointIndex] = new PointF(selectedArrow.Points[firstJointIndex].X + deltaX,
                        selectedArrow.Points[firstJointIndex].Y + deltaY);
            }

            // Labels and attachments are recomputed for every arrow connected to a moved
            // connectable, plus the selected arrows, because their paths may have changed.
            this.RecalculateLabelPositions(
                Enumerable.Cast<ConnectableItem>(
                    this.selectedItems.Where(x => x is ConnectableItem)).SelectMany(x =>
                        x.Connections.Select(y => y.Arrow))
                    .Concat(stateDragBoundedItems.SelectedArrows));
            this.RecalculateArrowAttachmentPosition(Enumerable.Cast<ConnectableItem>(
                    this.selectedItems.Where(x => x is ConnectableItem)).SelectMany(x =>
                        x.Connections.Select(y => y.Arrow))
                .Concat(stateDragBoundedItems.SelectedArrows).SelectMany(a => a.Attachments));
            this.IsDirty = true;
            this.Invalidate();
        }

        /// <summary>
        /// Compares the mouse position with the four scroll limits built by CreateScrollingBounds
        /// and runs the auto-scroll timer while the comparison holds.
        /// </summary>
        private void CheckForOutOfBoundsDrag(MouseEventArgs e)
        {
            this.outOfBoundsScrollTimer.Enabled = e.X > this.scrollMinX || e.X < this.scrollMaxX ||
                                                  e.Y > this.scrollMinY || e.Y < this.scrollMaxY;
        }

        /// <summary>
        /// Claiming the arrow keys and Home stops WinForms from using them for focus navigation, so
        /// they reach the canvas key handlers instead.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            if (keyData.In(Keys.Up, Keys.Down, Keys.Right, Keys.Left, Keys.Home))
                return true;
            return base.IsInputKey(keyData);
        }

        /// <summary>
        /// The item's text label is removed first without marking the canvas dirty. Type-specific
        /// cleanup then runs before the item itself is removed, and the makeDirty flag decides the
        /// dirty state.
        /// </summary>
        private void RemoveItem(CanvasItem item, bool makeDirty = true)
        {
            var textLabelOrNull = this.GetTextLabelOrNull(item);
            if (textLabelOrNull != null)
                this.Remove(textLabelOrNull, false);
            if (item is ArrowItem)
                this.RemoveArrow((ArrowItem) item);
            else if (item is ConnectableItem)
                this.RemoveConnectable((ConnectableItem) item);
            this.Remove(item, makeDirty);
            this.Invalidate();
        }

        /// <summary>
        /// Before the arrow is detached, preferredEdges is rebuilt for every connectable. Each one
        /// maps to the edge nearest its label's center, or to Bottom when it has no label. The
        /// arrow then loses both endpoints and all its points.
        /// </summary>
        private void RemoveArrow(ArrowItem item)
        {
            this.preferredEdges = this.Items.Where(x => x is ConnectableItem).Cast<ConnectableItem>().ToDictionary(x =>
                x, x =>
                {
                    if (x == null)
                        return ConnectableItem.ConnectionEdge.Bottom;
                    var labelByParentItem = this.GetLabelByParentItem(x);
                    if (labelByParentItem == null)
                        return ConnectableItem.ConnectionEdge.Bottom;
                    return x.GetNearestEdge(labelByParentItem.Center);
                });
            item.SinkItem = null;
            item.TargetItem = null;
            item.Points.Clear();
        }

       /// <summary>
       /// Connections are grouped by connection type into incoming and outgoing pairs. For each
       /// type that CanReattach, a bridging arrow is built from the first incoming and first
       /// outgoing arrow.
       /// </summary>
       private void RemoveConnectable(ConnectableItem connectable)
        {
            Action afterRemoveAction = null;
            var dictionary = new Dictionary<Type, InOutConnectionPair>();
            foreach (var connection in connectable.Connections)
            {
                if (!dictionary.ContainsKey(connection.Type))
                    dictionary.Add(connection.Type, new InOutConnectionPair());
                if (connection.IsIncoming)
                    dictionary[connection.Type].AddIncoming(connection);
                else
                    dictionary[connection.Type].AddOutgoing(connection);
            }

            foreach (var keyValuePair in dictionary.Where(c => c.Value.CanReattach()))
            {
                var incomingArrow = keyValuePair.Value.Incoming.First().Arrow;
                var outgoingArrow = keyValuePair.Value.Outgoing.First().Arrow;
                // The copy comes from the incoming arrow when the removed box shares a swimlane
                // with the outgoing arrow's target, and from the outgoing arrow otherwise. In both
                // cases the source, tag and text come from the incoming arrow and the target comes
                // from the outgoing one.
                var arrow = !(connectable.ParentSwimlane != outgoingArrow.TargetItem.ParentSwimlane)
                    ? (ArrowItem) incomingArrow.Copy(true)
                    : outgoingArrow.Copy(true);
                arrow.SinkItem = incomingArrow.SinkItem;
                arrow.Tag = incomingArrow.Tag;
                arrow.TargetItem = outgoingArrow.TargetItem;
                arrow.Text = incomingArrow.Text;
                incomingArrow.Joints.Each(x => arrow.AppendJoint(x.Point));
                outgoingArrow.Joints.Each(x => arrow.AppendJoint(x.Point));
                // A bridge that would loop back to its own source is not added. Adding is deferred
                // until after the old arrows are removed.
                if (arrow.TargetItem != arrow.SinkItem)
                    afterRemoveAction = () => this.Add(arrow);
            }

            // ToList takes a snapshot first, because removing each arrow can change the
            // Connections collection while it is being read.
            foreach (var connection in connectable.Connections.ToList())
                this.RemoveItem(connection.Arrow, false);
            if (afterRemoveAction == null)
                return;
            afterRemoveAction();
        }

        /// <summary>
        /// Finds the extent of all item points and turns it into scroll limits in screen units.
        /// Each limit is scaled by ViewScale, moved 50 px inward and widened by the control size.
        /// With minX 0, maxX 1000, scale 1 and a width of 800, scrollMinX is -750 and scrollMaxX is
        /// 1750.
        /// </summary>
        private void CreateScrollingBounds()
        {
            var minX = float.MaxValue;
            var maxX = float.MinValue;
            var minY = float.MaxValue;
            var maxY = float.MinValue;
            foreach (var allPoint in this.AllPoints)
            {
                if (allPoint.X < minX)
                    minX = allPoint.X;
                if (allPoint.X > maxX)
                    maxX = allPoint.X;
                if (allPoint.Y < minY)
                    minY = allPoint.Y;
                if (allPoint.Y > maxY)
                    maxY = allPoint.Y;
            }

            this.scrollMinX = minX * this.ViewScale + 50f - (float) this.Width;
            this.scrollMinY = minY * this.ViewScale + 50f - (float) this.Height;
            this.scrollMaxX = maxX * this.ViewScale - 50f + (float) this.Width;
            this.scrollMaxY = maxY * this.ViewScale - 50f + (float) this.Height;
        }

        /// <summary>
        /// Throws unless the current state is a StateWithArrows. The arrow being drawn is taken out
        /// of the items list directly instead of through Remove. Its deletion is recorded when
        /// revisions are tracked, and the canvas goes back to StateNone.
        /// </summary>
        private void ClearCurrentlyDraggedArrow()
        {
            var arrow = ((StateWithArrows) this.CurrentState).Arrow;
            arrow.SinkItem = null;
            this.items.Remove(arrow);
            if (this.IsRevisionAware)
                this.PropertyMonitor.RegisterMonitoredObjectDeletion(arrow);
            this.CurrentState = new StateNone(this);
            this.Invalidate();
        }

        /// <summary>
        /// A cheap center-distance test runs first. A bounded item then counts only if the point
        /// falls inside its outline grown by SNAP_DISTANCE.
        /// </summary>
        private IEnumerable<BoundedItem> FindItemsInCloseProximity(Point screenPoint)
        {
            var point = this.WorkspacePointAtScreenPoint(screenPoint);
            var distance = 5000;
            return this.items.BoundedItems.Where(b => Geometry.GetDistance2(b.Center, point) < distance)
                .Where(b =>
                {
                    try
                    {
                        using (var outline = b.Outline.CreateOutline(SNAP_DISTANCE))
                            return outline.IsVisible(point);
                    }
                    catch (System.Exception)
                    {
                        // If building or testing the grown outline throws, the item is treated as
                        // not nearby, so one bad outline does not stop the search.
                        return false;
                    }
                });
        }

        /// <summary>
        /// Only selected connectables with at least one connection that leaves the selection take
        /// part. For those, every inbound or outbound connection is counted. Detaching needs at
        /// least one connection, with at most one inbound and one outbound. For example, one box
        /// with one outside input and one outside output gives 1 and 1, which returns true.
        /// </summary>
        private bool CanDetatchSelection()
        {
            var inboundCount = this.selectedItems.OfType<ConnectableItem>()
                .Where(i => i.InboundConnections.Any(c => !this.selectedItems.Contains(c.Arrow.SinkItem)))
                .Sum(i => i.InboundConnections.Count());
            var outboundCount = this.selectedItems.OfType<ConnectableItem>()
                .Where(i => i.OutboundConnections.Any(c => !this.selectedItems.Contains(c.Arrow.TargetItem)))
                .Sum(i => i.OutboundConnections.Count());
            return inboundCount + outboundCount != 0 && inboundCount <= 1 && outboundCount <= 1;
        }

        public void Add(IEnumerable<CanvasItem> addItems)
        {
            this.Add(addItems, true);
        }

        public void Add(IEnumerable<CanvasItem> addItems, bool makeDirty)
        {
            foreach (var addItem in addItems)
            {
                // An empty identity, or one already on the canvas, is replaced with a fresh
                // identity, so pasted or duplicate items never share an identity.
                if (string.IsNullOrEmpty(addItem.Identity) || this.ItemIdentityExists(addItem.Identity))
                    addItem.Identity = this.CreateNewItemIdentity();
                addItem.SetCanvasProvider(new DefaultCanvasProvider(this));
                if (this.IsRevisionAware)
                    this.PropertyMonitor.RegisterMonitoredObjectCreation(addItem);
                if (addItem is ArrowItem)
                {
                    // preferredEdges is refreshed in the same way as in RemoveArrow before each
                    // arrow is inserted.
                    this.preferredEdges = this.Items.Where(x => x is ConnectableItem).Cast<ConnectableItem>().ToDictionary(x =>
                        x, x =>
                        {
                            if (x == null)
                                return ConnectableItem.ConnectionEdge.Bottom;
                            var labelByParentItem = this.GetLabelByParentItem(x);
                            if (labelByParentItem != null)
                                return x.GetNearestEdge(labelByParentItem.Center);
                            return ConnectableItem.ConnectionEdge.Bottom;
                        });
                    // Each new arrow goes right after the first arrow in the list, or at index 0
                    // when there is none. With [A1, B1, B2], a new arrow gives [A1, A2, B1, B2],
                    // so arrows stay ahead of the items appended at the end.
                    if (!this.items.Any(i => i is ArrowItem))
                    {
                        this.items.Insert(0, addItem);
                    }
                    else
                    {
                        var index = this.items.IndexOf(this.items.First(i => i is ArrowItem));
                        this.items.Insert(index + 1, addItem);
                    }
                    ((ArrowItem) addItem).PathChanged += this.ArrowPathChanged;
                    this.RecalculateLabelPositions((ArrowItem) addItem);
                }
                else
                {
                    this.items.Add(addItem);
                    addItem.SetCanvasProvider(new DefaultCanvasProvider(this));
                }
            }

            // The items-added event fires once for the whole batch, before alignment and before
            // the scroll bounds and bounding box are rebuilt.
            this.OnCanvasItemsAdded(this, new ObjectCanvas.CanvasItemsAddedEventArgs(addItems));
            if (this.AutoAlign)
                this.AlignEverything();
            else
                this.Invalidate();
            this.CreateScrollingBounds();
            this.GenerateItemsBoundingBox();
            if (!makeDirty)
                return;
            this.IsDirty = true;
        }

        public SwimlaneMode DefaultSwimlaneMode { get; set; }

        public void Add(CanvasItem item)
        {
            this.Add(item, true);
        }

        /// <summary>
        /// Unlike the batch overload, this one does not refresh preferredEdges or label positions
        /// for arrows. It also raises the added event after the geometry and the dirty flag are
        /// updated.
        /// </summary>
        public void Add(CanvasItem item, bool makeDirty)
        {
            if (string.IsNullOrEmpty(item.Identity) || this.ItemIdentityExists(item.Identity))
                item.Identity = this.CreateNewItemIdentity();
            item.SetCanvasProvider(new DefaultCanvasProvider(this));
            if (this.IsRevisionAware)
                this.PropertyMonitor.RegisterMonitoredObjectCreation(item);
            if (item is ArrowItem)
            {
                if (!this.items.Any(i => i is ArrowItem))
                {
                    this.items.Insert(0, item);
                }
                else
                {
                    var index = this.items.IndexOf(this.items.First(i => i is ArrowItem));
                    this.items.Insert(index + 1, item);
                }
                ((ArrowItem) item).PathChanged += this.ArrowPathChanged;
            }
            else
            {
                this.items.Add(item);
                item.SetCanvasProvider(new DefaultCanvasProvider(this));
            }

            if (this.AutoAlign)
                this.AlignEverything();
            else
                this.Invalidate();
            this.CreateScrollingBounds();
            this.GenerateItemsBoundingBox();
            if (makeDirty)
                this.IsDirty = true;
            this.OnCanvasItemsAdded(this,
                new ObjectCanvas.CanvasItemsAddedEventArgs(new Collection<CanvasItem>()
                {
                    item
                }));
            // Only arrows raise ArrowChanged and then ArrowCreated, and both receive the same
            // event args.
            if (!(item is ArrowItem))
                return;
            var changedEventArgs = new ObjectCanvas.ArrowChangedEventArgs() { Arrow = (ArrowItem)item };
            this.OnArrowChanged((object)this, changedEventArgs);
            this.OnArrowCreated((object)this, changedEventArgs);
        }

        public void AddInContext(CanvasItem item)
        {
            this.Add(item);
            // A box added while an outgoing arrow is being drawn ends that arrow at the new box.
            if (item is ConnectableItem && this.State == States.StateInformation.States.AddArrow)
            {
                this.StopAddingOutgoingArrow(item as ConnectableItem, false);
                if (!this.AutoAlign)
                    this.Invalidate();
            }

            // With AutoAlign on, everything is aligned again here, after the arrow from the
            // pending add-arrow state has been closed.
            if (!this.AutoAlign)
                return;
            this.AlignEverything();
        }

        /// <summary>
        /// The deletion happens inside one named revision, so all the selected bounded items go
        /// away together as a single revision. A snapshot list is taken before deleting so that the
        /// selection can change during deletion.
        /// </summary>
        public void DeleteSelectedItems(string revisionName)
        {
            this.RevisionManager.StartRevision(revisionName);
            var items = Enumerable.Where(Enumerable.OfType<BoundedItem>(this.Items), IsItemSelected).ToList();
            DeleteItems(revisionName, items);
            this.RevisionManager.FinishRevision(true);
        }
    }
}
