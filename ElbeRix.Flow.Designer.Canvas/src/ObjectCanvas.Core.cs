using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ElbeRix.Flow.Designer.Canvas.CanvasProviders;
using ElbeRix.Flow.Designer.Canvas.Extensions;
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.Canvas.States;
using ElbeRix.Flow.Designer.Canvas.Swimlanes;
using ElbeRix.Flow.Designer.Canvas.Swimlanes.Phases;

namespace ElbeRix.Flow.Designer.Canvas
{
    /// <summary>
    /// The members of the canvas that the other pieces call: coordinates, selection, item
    /// bookkeeping, zoom, undo and redo, and the owner side of the revisions.
    /// </summary>
    public partial class ObjectCanvas
    {
        /// <summary>
        /// Fired when the close button drawn in the corner of the canvas is clicked.
        /// </summary>
        public event EventHandler CloseButtonClicked;

        /// <summary>
        /// Dims the canvas and draws the pointer of the monitoring overlay.
        /// </summary>
        public bool ShowOverlay { get; set; }

        public bool EnableCloseButton { get; set; }

        #region Coordinates

        public PointF WorkspacePointAtScreenPoint(Point screenPoint)
        {
            // The inverse of the render transform: scale first, then the view origin is taken off.
            return new PointF((screenPoint.X + ViewLeft) / ViewScale, (screenPoint.Y + ViewTop) / ViewScale);
        }

        public Point ScreenPointAtWorkspacePoint(PointF workspacePoint)
        {
            return new Point((int)Math.Round(workspacePoint.X * ViewScale - ViewLeft), (int)Math.Round(workspacePoint.Y * ViewScale - ViewTop));
        }

        private bool IsItemWithinView(BoundedItem item)
        {
            return ScreenToWorkspaceRectangle(ClientRectangle).IntersectsWith(item.Bounds);
        }

        /// <summary>
        /// Scrolls so the item sits in the middle of the view.
        /// </summary>
        public void CenterOnItem(BoundedItem item)
        {
            if (item == null)
                return;
            ViewLeft = item.Center.X * ViewScale - Width / 2f;
            ViewTop = item.Center.Y * ViewScale - Height / 2f;
            Invalidate();
        }

        #endregion

        #region Zoom

        public void ZoomIn(Point screenPoint)
        {
            ZoomAt(screenPoint, Math.Min(MAX_ZOOM_SCALE, ViewScale + ZOOM_DELTA));
        }

        public void ZoomOut(Point screenPoint)
        {
            ZoomAt(screenPoint, Math.Max(MIN_ZOOM_SCALE, ViewScale - ZOOM_DELTA));
        }

        /// <summary>
        /// The workspace point under the given screen point stays where it is. Below scale 1 the
        /// canvas is only navigated: texts and editing are off.
        /// </summary>
        private void ZoomAt(Point screenPoint, float scale)
        {
            var workspacePoint = WorkspacePointAtScreenPoint(screenPoint);
            ViewScale = scale;
            ViewLeft = workspacePoint.X * scale - screenPoint.X;
            ViewTop = workspacePoint.Y * scale - screenPoint.Y;
            inNavigationMode = ViewScale < 1f;
            if (AllPoints.Any())
                CreateScrollingBounds();
            Invalidate();
        }

        #endregion

        #region Selection

        public bool IsItemSelected(BoundedItem item)
        {
            return item != null && selectedItems.Contains(item);
        }

        public void SelectItem(BoundedItem item, bool addToSelection)
        {
            if (item == null)
                return;
            if (!addToSelection)
                selectedItems.Clear();
            if (!selectedItems.Contains(item))
                selectedItems.Add(item);
            OnSelectionChanged(this, EventArgs.Empty);
            Invalidate();
        }

        public void DeselectItem(BoundedItem item)
        {
            if (!selectedItems.Remove(item))
                return;
            OnSelectionChanged(this, EventArgs.Empty);
            Invalidate();
        }

        public void ClearSelection()
        {
            if (selectedItems.Count == 0)
                return;
            selectedItems.Clear();
            OnSelectionChanged(this, EventArgs.Empty);
            Invalidate();
        }

        public IEnumerable<BoundedItem> GetSelectedItems()
        {
            return selectedItems.ToList();
        }

        /// <summary>
        /// The selected items and the arrows that run between two of them.
        /// </summary>
        public IEnumerable<CanvasItem> GetSelectedItemsAndArrows()
        {
            return selectedItems.Cast<CanvasItem>().Concat(selectedItems.GetSelectedArrows()).ToList();
        }

        #endregion

        #region Items

        public bool ItemIdentityExists(string identity)
        {
            return items.Any(i => i.Identity == identity);
        }

        public bool HasItem(string identity)
        {
            return ItemIdentityExists(identity);
        }

        public CanvasItem GetItemByIdentity(string identity)
        {
            var item = items.FirstOrDefault(i => i.Identity == identity);
            if (item == null)
                throw new KeyNotFoundException("No item with identity " + identity + " on the canvas.");
            return item;
        }

        private string CreateNewItemIdentity()
        {
            return Guid.NewGuid().ToString();
        }

        public TextLabelItem GetTextLabelOrNull(CanvasItem item)
        {
            return item == null ? null : items.TextLabels.FirstOrDefault(l => l.ParentItem == item);
        }

        /// <summary>
        /// Adds a label to the item and places it next to it.
        /// </summary>
        public TextLabelItem CreateTextLabel(BoundedItem parentItem, string text)
        {
            var label = new TextLabelItem { ParentItem = parentItem, Text = text };
            // Starts on the bottom spot of RecalculateLabelPositions (11 below the item), so that it
            // counts as placed there and not by hand.
            label.Center = new PointF(parentItem.Center.X, parentItem.Bounds.Bottom + label.Height / 2 + 11);
            Add(label);
            if (parentItem is ConnectableItem connectable)
                RecalculateLabelPositions(connectable);
            return label;
        }

        /// <summary>
        /// Takes the item off the canvas; labels and arrows that belong to it are left to the
        /// caller.
        /// </summary>
        public void Remove(CanvasItem item, bool makeDirty)
        {
            if (item == null || !items.Contains(item))
                return;
            items.Remove(item);
            if (item is BoundedItem boundedItem)
                selectedItems.Remove(boundedItem);
            if (item is ArrowItem arrow)
                arrow.PathChanged -= ArrowPathChanged;
            if (IsRevisionAware)
                PropertyMonitor.RegisterMonitoredObjectDeletion(item);
            OnCanvasItemRemoved(this, new CanvasItemRemovedEventArgs(item));
            GenerateItemsBoundingBox();
            Invalidate();
            if (makeDirty)
                IsDirty = true;
        }

        public void Clear()
        {
            foreach (var arrow in items.Arrows.ToList())
                arrow.PathChanged -= ArrowPathChanged;
            selectedItems.Clear();
            items.Clear();
            GenerateItemsBoundingBox();
            Invalidate();
        }

        /// <summary>
        /// The first item of the list is hit first and drawn last.
        /// </summary>
        private void MoveItemToTop(CanvasItem item)
        {
            if (item == null || !items.Contains(item))
                return;
            items.Remove(item);
            items.Insert(0, item);
        }

        private void GenerateItemsBoundingBox()
        {
            var points = AllPoints.ToList();
            if (!points.Any())
            {
                itemsBoundingBox = RectangleF.Empty;
                return;
            }
            var minX = points.Min(p => p.X);
            var minY = points.Min(p => p.Y);
            itemsBoundingBox = new RectangleF(minX, minY, points.Max(p => p.X) - minX, points.Max(p => p.Y) - minY);
        }

        /// <summary>
        /// Deletes the items with their labels and arrows as one revision. Each item is offered to
        /// BeforeItemDelete first, which may keep it.
        /// </summary>
        public void DeleteItems(string revisionName, IEnumerable<BoundedItem> itemsToDelete)
        {
            var toRemove = itemsToDelete.ToList();
            RevisionManager.StartRevision(revisionName);
            foreach (var item in toRemove)
            {
                var args = new BeforeItemDeleteEventArgs { Item = item, ItemsToBeRemoved = toRemove };
                BeforeItemDelete?.Invoke(this, args);
                if (args.Cancel)
                    continue;
                RemoveItem(item);
                AfterItemDelete?.Invoke(this, args);
            }
            RevisionManager.FinishRevision(true);
        }

        /// <summary>
        /// Puts the item into the arrow: the arrow now ends at the item, and an arrow of the same
        /// kind leads on from the item to the old target.
        /// </summary>
        public void InsertConnectable(ArrowItem arrow, ConnectableItem connectable)
        {
            RevisionManager.StartRevision("Insert item");
            var oldTarget = arrow.TargetItem;
            var nextArrow = arrow.Copy(true);
            nextArrow.Points.Clear();

            arrow.TargetItem = connectable;
            nextArrow.SinkItem = connectable;
            nextArrow.TargetItem = oldTarget;
            Add(nextArrow);

            var args = new ArrowModifiedEventArgs
            {
                Event = ArrowModifiedEventArgs.ArrowEvent.TargetChanged,
                Arrow = arrow,
                OldSinkItem = arrow.SinkItem,
                NewSinkItem = arrow.SinkItem,
                OldTargetItem = oldTarget,
                NewTargetItem = connectable
            };
            OnArrowChanged(this, args);
            OnArrowModified(this, args);
            RevisionManager.FinishRevision(true);
            IsDirty = true;
            Invalidate();
        }

        #endregion

        #region Designer commands

        /// <summary>
        /// The control the canvas is edited in.
        /// </summary>
        public Control Owner { get; set; }

        /// <summary>
        /// The text shown for an item: its own text, or the text of its label; never null.
        /// </summary>
        public string GetText(CanvasItem item)
        {
            switch (item)
            {
                case null:
                    return string.Empty;
                case ArrowItem arrow:
                    return arrow.Text ?? string.Empty;
                case TextLabelItem label:
                    return label.Text ?? string.Empty;
                case AnnotationItem annotation:
                    return annotation.Text ?? string.Empty;
                default:
                    return GetTextLabelOrNull(item)?.Text ?? string.Empty;
            }
        }

        /// <summary>
        /// Brings the start of the workflow into view.
        /// </summary>
        public void HomeOnInitialStepItem(BoundedItem initialStepItem)
        {
            CenterOnItem(initialStepItem);
        }

        /// <summary>
        /// Places a new item where it was created: dropped on an arrow that it can split, it goes
        /// into that arrow; elsewhere it is added as AddInContext adds it. The insert menu's
        /// factories have added their item already; it is not added twice.
        /// </summary>
        public void InsertConnectable(ConnectableItem item)
        {
            if (item == null)
                return;
            var arrow = ItemsInHitTestOrder.OfType<ArrowItem>().FirstOrDefault(a => a.HitTest(item.Center));
            if (arrow != null && item.CanSplitArrow(arrow))
            {
                if (!items.Contains(item))
                    Add(item);
                InsertConnectable(arrow, item);
            }
            else if (!items.Contains(item))
            {
                AddInContext(item);
            }
        }

        /// <summary>
        /// The arrow the context menu was opened on, and where.
        /// </summary>
        private ArrowItem ContextMenuArrow(out PointF workspacePoint)
        {
            var state = CurrentState as StateNone;
            workspacePoint = state == null ? PointF.Empty : WorkspacePointAtScreenPoint(Point.Round(state.MouseUpLocation));
            return state?.MouseUpItem as ArrowItem;
        }

        public void AddPointToArrow(string revisionText)
        {
            var arrow = ContextMenuArrow(out var point);
            if (arrow == null || !arrow.CanAddJoint(point))
                return;
            RevisionManager.StartRevision(revisionText);
            arrow.AddJoint(point);
            RevisionManager.FinishRevision(true);
            IsDirty = true;
            Invalidate();
        }

        public void RemovePointFromArrow(string revisionText)
        {
            var arrow = ContextMenuArrow(out _);
            if (arrow == null || !arrow.CanRemoveActivePoint)
                return;
            RevisionManager.StartRevision(revisionText);
            arrow.RemoveActiveJoint();
            RevisionManager.FinishRevision(true);
            IsDirty = true;
            Invalidate();
        }

        /// <summary>
        /// Removes the arrow the context menu was opened on, unless BeforeArrowDelete cancels.
        /// </summary>
        public void RemoveArrow(string revisionText)
        {
            var arrow = ContextMenuArrow(out _);
            if (arrow == null || !arrow.CanBeRemoved)
                return;
            var before = new BeforeArrowDeleteEventArgs { Arrow = arrow };
            OnBeforeArrowDelete(this, before);
            if (before.Cancel)
                return;
            var deleted = new ArrowDeletedEventArgs { SinkItem = arrow.SinkItem, TargetItem = arrow.TargetItem };
            RevisionManager.StartRevision(revisionText);
            RemoveItem(arrow);
            RevisionManager.FinishRevision(true);
            OnArrowDeleted(this, deleted);
        }

        public void SelectAllInTextLabel()
        {
            if (IsEditingText)
                GetTextBox.SelectAll();
        }

        public void PasteToTextLabel(string text)
        {
            if (IsEditingText)
                GetTextBox.SelectedText = text;
        }

        #endregion

        #region Undo and redo

        /// <summary>
        /// Rolls back the last revision; does nothing when there is none or an interaction is
        /// going on, or when a BeforeUndo handler cancels.
        /// </summary>
        public void Undo()
        {
            if (!CanUndo)
                return;
            var args = new BeforeUndoEventArgs { RevisionIdentifier = RevisionManager.LastUndoRevisionIdentifier };
            OnBeforeUndo(this, args);
            if (args.Cancel)
                return;
            RevisionManager.UndoLastRevision();
            OnChangesUndone(this, new ChangesUndoneEventArgs(args.RevisionIdentifier));
            AfterRevisionChange();
        }

        public void Redo()
        {
            if (!CanRedo)
                return;
            RevisionManager.RedoLastRevision();
            OnChangesRedone(this, EventArgs.Empty);
            AfterRevisionChange();
        }

        private void AfterRevisionChange()
        {
            NeedsIntersectionRefresh = true;
            GenerateItemsBoundingBox();
            IsDirty = true;
            Invalidate();
        }

        public void ReviveObject(IMonitoredObject obj)
        {
            switch (obj)
            {
                case Swimlane lane:
                    SwimlaneContainer.ReviveSwimlane(lane);
                    break;
                case SwimlanePhase phase:
                    SwimlanePhaseContainer.ReviveSwimlanePhase(phase);
                    break;
                case CanvasItem item when !items.Contains(item):
                    // Arrows stay at the front of the list, as Add keeps them.
                    if (item is ArrowItem arrow)
                    {
                        items.Insert(0, arrow);
                        arrow.PathChanged += ArrowPathChanged;
                    }
                    else
                    {
                        items.Add(item);
                    }
                    item.SetCanvasProvider(new DefaultCanvasProvider(this));
                    break;
            }
        }

        public void KillObject(IMonitoredObject obj)
        {
            switch (obj)
            {
                case Swimlane lane:
                    SwimlaneContainer.KillObject(lane);
                    break;
                case SwimlanePhase phase:
                    SwimlanePhaseContainer.KillObject(phase);
                    break;
                case CanvasItem item:
                    items.Remove(item);
                    if (item is BoundedItem boundedItem)
                        selectedItems.Remove(boundedItem);
                    if (item is ArrowItem arrow)
                        arrow.PathChanged -= ArrowPathChanged;
                    break;
            }
        }

        public object GetViewState()
        {
            return new ObjectCanvasViewState
            {
                ViewLeft = ViewLeft,
                ViewTop = ViewTop,
                ViewScale = ViewScale,
                SelectedItemIdentities = selectedItems.Select(i => i.Identity).ToArray()
            };
        }

        public void SetViewState(object viewState)
        {
            if (!(viewState is ObjectCanvasViewState state))
                return;
            ViewLeft = state.ViewLeft;
            ViewTop = state.ViewTop;
            ViewScale = state.ViewScale;
            inNavigationMode = ViewScale < 1f;
            selectedItems = state.SelectedItemIdentities
                .Select(identity => items.GetBoundedItemByIdentity(identity))
                .Where(i => i != null)
                .ToList();
            OnSelectionChanged(this, EventArgs.Empty);
            Invalidate();
        }

        #endregion
    }
}
