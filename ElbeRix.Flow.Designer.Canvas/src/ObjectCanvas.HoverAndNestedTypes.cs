/*
 * Hover feedback, picture export and the nested helper and event-argument types of the canvas
 * control. StartHoverTimer records an item and starts a 720 ms timer. On the tick, if the canvas
 * is idle and the pointer is still on that item, ShowTooltip and ShowActionMenu build overlays
 * that DrawTooltip and DrawActionMenu paint on later repaints, and HideHoverItems removes both.
 * The tooltip renderer, rectangle, path and showing flag, and the action menu configuration, are
 * shared fields that these methods set and clear together. ToImage renders the whole canvas to one
 * bitmap, then RenderNewSubworkFlowImage adds one bitmap per nested container.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Linq;
using System.Runtime.InteropServices;
using System.Collections;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Designer.Canvas.States;
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.Canvas.Swimlanes;
using ElbeRix.Flow.Designer.Canvas.Swimlanes.Phases;

namespace ElbeRix.Flow.Designer.Canvas
{
	/// <summary>
    /// Control that manages all the objects that the user can see and interact with on a workflow.
	/// </summary>
	public partial class ObjectCanvas : Control, IEnumerable<CanvasItem>, IMonitoredObjectOwner
	{
        #region Private State

        #region Private Types

        /// <summary>
        /// Snapshot of the visible view: the workspace offset, the zoom factor and the identities
        /// of the selected items.
        /// </summary>
        private class ObjectCanvasViewState
        {
            public float ViewLeft { get; set; }
            public float ViewTop { get; set; }
            public string[] SelectedItemIdentities { get; set; }
            public float ViewScale { get; set; }
        }

        /// <summary>
        /// Collects the connections entering and leaving an item, together with the arrow text, tag
        /// and end items kept alongside them.
        /// </summary>
        private class InOutConnectionPair
        {
            public InOutConnectionPair()
            {
                Incoming = new List<ConnectableItem.Connection>();
                Outgoing = new List<ConnectableItem.Connection>();
            }

            public void AddIncoming(ConnectableItem.Connection connection)
            {
                Incoming.Add(connection);
            }

            public void AddOutgoing(ConnectableItem.Connection connection)
            {
                Outgoing.Add(connection);
            }

            /// <summary>
            /// True only with exactly one incoming and one outgoing connection; zero, two or more
            /// on either side gives false.
            /// </summary>
            public bool CanReattach()
            {
                return Incoming.Count == 1 && Outgoing.Count == 1;
            }

            public IList<ConnectableItem.Connection> Incoming { get; private set; }
            public IList<ConnectableItem.Connection> Outgoing { get; private set; }
            public string ArrowText { get; set; }
            public object ArrowTag { get; set; }
            public ConnectableItem SinkItem { get; set; }
            public ConnectableItem TargetItem { get; set; }
        }

        private enum DirectionLock
        {
            XWise, YWise, None
        }

        #endregion
        #endregion

        #region Public Events

        #region StatefulEventArgs Defination

        /// <summary>
        /// Base for event arguments that report which canvas interaction was in progress: adding an
        /// arrow, or dragging an arrow's target or sink end.
        /// </summary>
        public class StatefulEventArgs : EventArgs
        {
            public enum EventStates
            {
                None,
                AddArrow,
                DragTarget,
                DragSink
            }

            public EventStates EventState { get; set; }
        }

        #endregion
        #endregion

        #region Rendering

        #region H-Scroll Indicator

        /// <summary>
        /// Draws a rounded bar along the right edge whose position and length show the visible
        /// vertical range against the whole scrollable range scrollMinY..scrollMaxY. It returns at
        /// once when indicators are turned off.
        /// </summary>
        private void DrawHorizontalScrollIndicator(Graphics g)
        {
            if (this.drawScrollIndicators == false)
            {
                return;
            }
            // This is the pen width in workspace units. The screen x below multiplies it by
            // ViewScale, which puts the bar 5 pixels in from the right edge at any zoom.
            var indicatorHeight = 5 / this.ViewScale;
            // Maps workspace Y onto the control height. Example: Height 600 and a scroll range of
            // -200..1000 give scale 0.5 and offset 100, so ViewTop 0 starts the bar at y 100 plus
            // the cap inset.
            var scale = this.Height / (this.scrollMaxY - this.scrollMinY);
            var offset = (int)Math.Abs(this.scrollMinY * scale);

            // what we REALLY want is just the location of the corners 
            // relative to the workspace but drawing a line whose end points
            // are the corners will result into often longer lines since the
            // corners are p2p likely to be outside the control
            var sp = new Point((int)(this.Width - indicatorHeight * this.ViewScale), offset + (int)(this.ViewTop * scale + indicatorHeight));
            // The bottom of the view (ViewTop + Height) is mapped the same way and pulled up by
            // the bar width, which keeps the round end cap inside.
            var ep = new Point((int)(this.Width - indicatorHeight * this.ViewScale), offset + (int)((this.ViewTop + this.Height) * scale - indicatorHeight));
            
            // The bar is half-transparent white, and both ends are converted back to workspace
            // points before drawing.
            using (var p = new Pen(Color.FromArgb(128, Color.White), indicatorHeight) { StartCap = LineCap.Round, EndCap = LineCap.Round })
                g.DrawLine(p, this.WorkspacePointAtScreenPoint(sp), this.WorkspacePointAtScreenPoint(ep));
        }
        #endregion

        #region Config File Designer Functions

        /// <summary>
        /// Returns the full workflow picture first, titled with workflowTile, followed by one
        /// picture per nested container. Navigation mode and zoom are switched off for the render
        /// and restored before returning. A separate canvas at scale 1 renders the containers'
        /// contents.
        /// </summary>
        public List<ExportImage> ToImage(string workflowTile)
        {
            var images = new List<ExportImage>();
            
            // disable navigation mode (makes items show at proper location and rendered width (including alpha) )
            var currentinNavigationMode = this.inNavigationMode;
            this.inNavigationMode = false;
            
            var currentViewScale = this.ViewScale;
            this.ViewScale = 1;

            var newCanvas = new ObjectCanvas();
            newCanvas.IsRevisionAware = false;
            newCanvas.ViewScale = 1;
            
            // search our Bounds; an empty canvas counts as the single point 0,0 so the picture is
            // just the blank margin.
            var points = GetAllPointsFromItems(this.Items).DefaultIfEmpty();

            var backColor = Color.White;

            // This is the bounding box of all item points. The bitmap adds 124 pixels and the
            // origin moves 62 back, so each side gets a 62-pixel margin. Example: items spanning x
            // 100..500 give a 524-pixel width and origin 38, so x 100 lands at pixel 62.
            var minx = points.Min(p => p.X);
            var miny = points.Min(p => p.Y);
            var maxx = points.Max(p => p.X);
            var maxy = points.Max(p => p.Y);

            images.Add(new ExportImage(new Bitmap((int)(maxx - minx) + 124, (int)(maxy - miny) + 124), workflowTile));
            // and export picture...
            using (var picG = Graphics.FromImage(images[0].Image))
            {
                picG.Clear(backColor);
                Render(picG, 1.0F, minx - 62, miny - 62, true, miny - 62, images[0].Image.Height);
            }

            this.RenderNewSubworkFlowImage(newCanvas, images, Items,  124, backColor);
            
            newCanvas.Dispose();
            
            // restore prevailing states
            this.ViewScale = currentViewScale;
            this.inNavigationMode = currentinNavigationMode;

            return images;
        }

        /// <summary>
        /// Walks the items depth-first. For each container it loads the container's items into the
        /// shared newCanvas, renders them to their own bitmap titled by the container, clears the
        /// canvas, then recurses into those items. A container's picture is therefore directly
        /// followed by the pictures of the containers nested inside it. Items that are not
        /// containers add nothing.
        /// </summary>
        private void RenderNewSubworkFlowImage(ObjectCanvas newCanvas, List<ExportImage> images, CanvasItemList items, int pixelMargin, Color backColor)
        {
            backColor = Color.FromArgb(255, 221, 238, 237);
            pixelMargin = 24;
            foreach (var item in items)
            {
                if (item is ISubItemsContainer subItemsContainer)
                {
                    var title = subItemsContainer.GetTitle(items);
                    var innerItems = subItemsContainer.GetItems();
                    // newCanvas must be empty here. The Clear after rendering keeps one
                    // container's items out of the next picture.
                    newCanvas.Add(innerItems);
                 
                    // A container with no items counts as the single point 0,0, so its picture is
                    // just the blank margin.
                    var points = GetAllPointsFromItems(subItemsContainer.GetItems()).DefaultIfEmpty();

                    var minx = points.Min(p => p.X);
                    var miny = points.Min(p => p.Y);
                    var maxx = points.Max(p => p.X);
                    var maxy = points.Max(p => p.Y);
                    
                    // Uses the same box-plus-margin sizing as the full picture, with half the
                    // margin on each side.
                    var pic = new Bitmap((int)(maxx - minx) + pixelMargin, (int)(maxy - miny) + pixelMargin);
                    using (var picG = Graphics.FromImage(pic))
                    {
                        picG.Clear(backColor);
                        newCanvas.Render(picG, 1F, minx - pixelMargin/2, miny - pixelMargin/2, true, 0f, 0f);
                    }
                    
                    images.Add(new ExportImage(pic, title));

                    newCanvas.Clear();
                    RenderNewSubworkFlowImage(newCanvas, images, subItemsContainer.GetItems(),pixelMargin, backColor);
                }
            }
        }
        #endregion
        #region Tooltip & Action Menu Hover State Functions

        /// <summary>
        /// Restarts the delay only when the pointer has reached a different item or the timer is
        /// not running. Repeated calls while hovering one item therefore don't keep postponing the
        /// tooltip. The timer is created on first use and its Tick goes to hoverTimer_Tick.
        /// </summary>
        protected void StartHoverTimer(BoundedItem item)
        {
            if (!object.ReferenceEquals(this.hoverItem, item) || !this.tooltipTimer.Enabled)
            {
                if (this.tooltipTimer == null)
                {
                    this.tooltipTimer = new System.Windows.Forms.Timer();
                    this.tooltipTimer.Interval = 720;       // Magic number
                    this.tooltipTimer.Tick += this.hoverTimer_Tick;
                }
                else
                {
                    if (this.tooltipTimer.Enabled)
                    {
                        // Stopping before Start makes the full interval count from now for the new
                        // item.
                        this.tooltipTimer.Stop();
                    }
                }

                this.hoverItem = item;
                this.tooltipTimer.Start();
            }
        }
        
        protected void AbortTooltipTimer()
        {
            if (this.tooltipTimer != null && this.tooltipTimer.Enabled)
            {
                this.tooltipTimer.Stop();
            }
        }

        /// <summary>
        /// Any tooltip already shown is removed first, so at most one exists. Nothing is shown in
        /// navigation mode, when the item declines, or when it supplies no renderer. Otherwise the
        /// renderer's content size sets the bubble size, and a repaint draws it.
        /// </summary>
        protected void ShowTooltip(BoundedItem item)
        {
            if (IsTooltipShowing)
            {
                this.HideTooltip();
            }

            if (!item.WantsToShowTooltip || this.inNavigationMode)
            {
                return;
            }

            ICanvasTooltipRenderer renderer = item.CreateTooltipRenderer();
            if (renderer == null)
            {
                return;
            }

            Size contentSize = renderer.ContentSize;

            // create tooltip overlay
            this.CreateTooltip(item, contentSize.Width, contentSize.Height, out this.tooltipScreenRectangle, out this.tooltipPath);
            this.tooltipRenderer = renderer;
            this.isTooltipShowing = true;

            this.Invalidate();
        }

        protected void ShowActionMenu(BoundedItem item)
        {
            if (!item.HasActionMenu || this.inNavigationMode)
            {
                return;
            }

            // The menu hangs from the bottom centre of the item, converted to screen coordinates.
            this.actionMenuConfiguration = item.CreateActionMenuConfiguration(this);
            var location = new PointF(item.Center.X, item.Bounds.Bottom);
            Point anchor = this.ScreenPointAtWorkspacePoint(location);
            this.actionMenuConfiguration.ConnectToItem(item, anchor);
            this.isActionMenuShowing = true;
            this.Invalidate();
        }

        /// <summary>
        /// Builds a bubble centred above the item's top edge in screen coordinates. The content
        /// rectangle ends 8 pixels above that edge, and its outline is 2 pixels larger all round
        /// with rounded corners. A 12x6 tail points down at the item. Example: item top centre at
        /// screen (300,200) with 100x40 content gives rectangle (250,152), moved to (250,144),
        /// outline (248,142,104,44) and tail tip (300,192).
        /// </summary>
        private void CreateTooltip(BoundedItem item, int width, int height, out Rectangle screenRect, out GraphicsPath path)
        {
            var p = new PointF(item.Center.X, item.Location.Y);
            var sp = this.ScreenPointAtWorkspacePoint(p);
            
            screenRect = new Rectangle(sp.X - width / 2, sp.Y - height, width, height);
            screenRect.Offset(0, -8);

            var region = screenRect;
            region.Inflate(2, 2);

            // create a region path
            path = new GraphicsPath();
            path.AddRoundRectangle(region, 8);

            // add callout tail
            int tailWidth = 12;
            int tailHeight = 6;

            // Triangle under the outline's bottom centre; the repeated first point closes it.
            var tail = new[]
            {
                new Point(region.Left + region.Width / 2 - tailWidth / 2, region.Bottom),
                new Point(region.Left + region.Width / 2, region.Bottom + tailHeight),
                new Point(region.Left + region.Width / 2 + tailWidth / 2, region.Bottom),
                new Point(region.Left + region.Width / 2 - tailWidth / 2, region.Bottom)
            };

            path.AddPolygon(tail);
        }

        /// <summary>
        /// The bubble is a semi-transparent dark grey. The content is drawn at the content
        /// rectangle's top-left, inside the 2-pixel border.
        /// </summary>
        protected void DrawTooltip(Graphics g)
        {
            if (this.IsTooltipShowing)
            {
                using (SolidBrush brush = new SolidBrush(Color.FromArgb(200, 60, 60, 60)))
                {
                    g.FillPath(brush, this.tooltipPath);
                }

                this.tooltipRenderer.DrawContent(g, this.tooltipScreenRectangle.Left, this.tooltipScreenRectangle.Top);
            }
        }

        protected void DrawActionMenu(Graphics g)
        {
            if (this.isActionMenuShowing)
            {
                this.actionMenuConfiguration.Render(g);
            }
        }

        public void HideHoverItems()
        {
            this.HideTooltip();
            this.HideActionMenu();
            this.Invalidate();
        }

        /// <summary>
        /// Also stops any pending hover delay, so that delay will not open a tooltip afterwards.
        /// The path is disposed only while showing, because it exists only then.
        /// </summary>
        private void HideTooltip()
        {
            AbortTooltipTimer();
            if (this.IsTooltipShowing)
            {
                this.tooltipRenderer = null;
                this.tooltipPath.Dispose();
                this.tooltipPath = null;
            }

            this.isTooltipShowing = false;
        }

        private void HideActionMenu()
        {
            if (this.isActionMenuShowing)
            {
                this.actionMenuConfiguration = null;
            }

            this.isActionMenuShowing = false;
        }

        protected bool IsTooltipShowing
        {
            get { return this.isTooltipShowing; }
        }

        /// <summary>
        /// Runs after the hover delay. It acts only when no interaction is in progress and the item
        /// under the pointer is still the one the timer was started for. A pointer that moved onto
        /// another item or onto empty space shows nothing.
        /// </summary>
        private void hoverTimer_Tick(object sender, EventArgs e)
        {
            if (this.State == States.StateInformation.States.None)
            {
                CanvasItem curItem = this.ItemAtWorkspacePoint(this.CurrentWorkspaceMousePosition);
                if (curItem is BoundedItem item && object.ReferenceEquals(curItem, this.hoverItem))
                {
                    if (item.WantsToShowTooltip)
                    {
                        this.ShowTooltip(item);
                    }

                    if (item.HasActionMenu)
                    {
                        this.ShowActionMenu(item);
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the action menu in step with the pointer. With no menu there is nothing to do.
        /// Leaving the menu hides both the menu and the tooltip. Moving inside it repaints only
        /// when SetHover reports a change.
        /// </summary>
        private void CheckHoverItems(Point location)
        {
            if (this.actionMenuConfiguration == null)
            {
                return;
            }
            if (!this.actionMenuConfiguration.CoverPoint(location))
            {
                this.HideHoverItems();
                return;
            }
            
            if (this.actionMenuConfiguration.SetHover(location))	//If any items should have their hover state change, we need to repaint
            {
                this.Invalidate();
            }
        }
        #endregion
        #endregion
        #region Event Arguments

        public class ContextMenuEventArgs : StatefulEventArgs
        {
            public Point Location { get; set; }
        }

        public class ItemContextMenuEventArgs : ContextMenuEventArgs
        {
            public CanvasItem Item { get; set; }
        }

        public class CanvasContextMenuEventArgs : ContextMenuEventArgs
        {
            public bool CanPaste { get; set; }
            public ArrowItem Arrow { get; set; }
        }

        public class BeforeItemDeleteEventArgs : EventArgs
        {
            public CanvasItem Item { get; set; }
            public bool Cancel { get; set; }

            public IEnumerable<CanvasItem> ItemsToBeRemoved { get; set; }
        }

        public class CanvasItemReplaceVersionDependencyEventArgs : EventArgs
        {
            public CanvasItem Item { get; set; }
            public Guid OldVersion { get; set; }
            public Guid NewVersion { get; set; }
        }

        public class ItemContextMenuOpeningEventArgs : EventArgs
        {
            public CanvasItem Item { get; set; }
        }

        public class ArrowChangedEventArgs : EventArgs
        {
            public ArrowItem Arrow { get; set; }
        }

        public class BeforeArrowDeleteEventArgs : EventArgs
        {
            public ArrowItem Arrow { get; set; }
            public bool Cancel { get; set; }
        }

        public class ArrowDeletedEventArgs : EventArgs
        {
            public ConnectableItem TargetItem { get; set; }
            public ConnectableItem SinkItem { get; set; }
        }

        public class ArrowModifiedEventArgs : ArrowChangedEventArgs
        {
            public enum ArrowEvent
            {
                SinkChanged,
                TargetChanged
            }

            public ArrowEvent Event { get; set; }
            public ConnectableItem OldSinkItem { get; set; }
            public ConnectableItem NewSinkItem { get; set; }
            public ConnectableItem OldTargetItem { get; set; }
            public ConnectableItem NewTargetItem { get; set; }
        }

        public class BeforeUndoEventArgs : EventArgs
        {
            public object RevisionIdentifier { get; set; }
            public bool Cancel { get; set; }
        }

        public class ChangesUndoneEventArgs : EventArgs
        {
            public ChangesUndoneEventArgs(object revisionIdentifier)
            {
                this.RevisionIdentifier = revisionIdentifier;
            }

            public object RevisionIdentifier { get; private set; }
        }

        public class CanvasItemsAddedEventArgs : EventArgs
        {
            public CanvasItemsAddedEventArgs(IEnumerable<CanvasItem> canvasItems)
            {
                this.CanvasItems = canvasItems;
            }

            public IEnumerable<CanvasItem> CanvasItems { get; set; }
        }

        public class CanvasItemRemovedEventArgs : EventArgs
        {
            public CanvasItemRemovedEventArgs(CanvasItem canvasItem)
            {
                this.CanvasItem = canvasItem;
            }

            public CanvasItem CanvasItem { get; private set; }
        }

        public class ItemDoubleClickedEventArgs : EventArgs
        {
            public BoundedItem Item { get; set; }
        }

        public class ArrowAttachmentDoubleClickedEventArgs : EventArgs
        {
            public ArrowAttachmentItem Attachment { get; set; }
        }

        public class BoundedItemEnterEventArgs : StatefulEventArgs
        {
            public BoundedItem Item { get; set; }
            public ArrowItem Arrow { get; set; }
            public Point Location { get; set; }
            public bool CanMove { get; set; }
            public bool CanAddArrow { get; set; }
            public bool CanConnectArrow { get; set; }
        }

        public class BoundedItemLeaveEventArgs : StatefulEventArgs
        {
            public BoundedItem Item { get; set; }
            public ArrowItem Arrow { get; set; }
            public Point Location { get; set; }
        }

        public class ConnectableItemClickEventArgs : StatefulEventArgs
        {
            public ConnectableItem Item { get; set; }
            public ArrowItem Arrow { get; set; }
            public Point Location { get; set; }
            public bool CanConnectArrow { get; set; }
        }

        public class ArrowEventArgs : StatefulEventArgs
        {
            public bool CanMoveNS { get; set; }
            public bool CanMoveWE { get; set; }
            public ArrowItem Arrow { get; set; }
            public Point Location { get; set; }
            public int Segment { get; set; }
        }

        public class BeforeArrowSegmentMoveEventArgs : EventArgs
        {
            public enum Directions
            {
                None,
                NorthSouth,
                WestEast
            }

            public Directions Direction { get; set; }
            public ArrowItem Arrow { get; set; }
            public bool Cancel { get; set; }
        }
        #endregion
        #region Action Menu Callbacks

        public void DoActionMenuPostAction()
        {
            this.ActionMenuPostAction?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raises ReplaceVersionDependency for hoverItem, the item the action menu was opened from,
        /// then closes the hover overlays.
        /// </summary>
        public void DoUpdateVersionDependency(Guid oldVersionIdentifier, Guid newVersionIdentifier)
        {
            this.ReplaceVersionDependency?.Invoke(this, new CanvasItemReplaceVersionDependencyEventArgs()
            {
                Item = this.hoverItem,
                NewVersion = newVersionIdentifier,
                OldVersion = oldVersionIdentifier
            });

            this.HideHoverItems();
            this.Invalidate();
        }

        public void CloseActionMenu()
        {
            this.HideHoverItems();
        }

        #endregion
    }
}
