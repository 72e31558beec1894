/*
 * Keeps the ordered stack of horizontal lanes on the canvas: one TopSwimlane, one BottomSwimlane
 * and any MiddleSwimlanes between them, all sharing one vertical axis through StartY and EndY.
 * Rendering draws the lanes and then the phase container. During rendering the screen rectangles
 * of the two edge add buttons are recorded, and later hover and mouse-up calls hit-test against
 * them, so RenderItems must run before those calls mean anything. A click creates lanes either at
 * an edge, by splitting the top or bottom lane, or between two lanes, by pushing the neighbours
 * apart. Every add and delete done here goes through one helper pair that attaches the canvas and
 * reports creation or deletion to the property monitor when the canvas is revision aware.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.Canvas.Swimlanes.Phases;

namespace ElbeRix.Flow.Designer.Canvas.Swimlanes
{
    public class SwimlaneContainer
    {
        /// <summary>
        /// Stored in workspace coordinates by RenderItems and read by UpdateSwimlaneButtonsState,
        /// CanHandleMouseUp and HandleMouseUp.
        /// </summary>
        private RectangleF topAddSwimlaneButtonRect;
        private RectangleF bottomAddSwimlaneButtonRect;
        private bool topAddSwimlaneButtonHover, bottomAddSwimlaneButtonHover;
        public const int MIN_HEIGHT = 110;

        private ObjectCanvas Canvas { get; }
        private bool IsComponent { get; }
        /// <summary>
        /// Null while the container is empty; the edge-creation methods only read it after
        /// HandleEmpty has made sure lanes exist.
        /// </summary>
        private TopSwimlane TopSwimlane => Swimlanes.OfType<TopSwimlane>().FirstOrDefault();
        private BottomSwimlane BottomSwimlane => Swimlanes.OfType<BottomSwimlane>().FirstOrDefault();

        private SwimlanePhaseContainer SwimlanePhaseContainer => Canvas.SwimlanePhaseContainer;

        public IEnumerable<Swimlane> Swimlanes { get { return swimlanes; } }

        public bool IsEmpty { get { return swimlanes.Any() == false; } }

        public Image ConfigButtonIcon { get; set; }

        /// <summary>
        /// Collects the distinct roles of lanes holding at least one item that can start the
        /// workflow; lanes with null Roles are skipped, so the list may be empty.
        /// </summary>
        public List<string> RolesWhichCanStartWorkflow
        {
            get
            {
                return Swimlanes
                    .Where(s => s.BoundedItems.Any(bi => bi.CanStartWorkflow) && s.Roles != null)
                    .SelectMany(s => s.Roles)
                    .Distinct()
                    .ToList();

            }
        }


        #region Private Members

        private readonly List<Swimlane> swimlanes = new List<Swimlane>();
        /// <summary>
        /// Holds the top and bottom lanes handed to ReviveSwimlane until RedoTopAndBottomIfPossible
        /// puts them back into the list.
        /// </summary>
        private readonly RedoSwimlaneHelper redoHelper = new RedoSwimlaneHelper();
        #endregion Private Members



        public SwimlaneContainer(ObjectCanvas canvas, bool isComponent = false)
        {
            Canvas = canvas;
            IsComponent = isComponent;
        }

        public void AddSwimlane(Swimlane lane)
        {
            AddAndRegisterSwimlane(lane);
        }

        /// <summary>
        /// Deleting an edge lane keeps the edge object and lets it absorb its neighbour, so a
        /// TopSwimlane and a BottomSwimlane stay present whenever more than two lanes exist.
        /// </summary>
        public void DeleteSwimlane(Swimlane lane)
        {
            if (!this.Swimlanes.Any()) return;

            // With only the two edge lanes left, removing either one removes both and leaves the
            // canvas without lanes.
            if (this.Swimlanes.Count() == 2)
            {
                while (swimlanes.Count > 0)
                {
                    RemoveAndUnregisterSwimlane(swimlanes[0]);
                }
            }
            else if (lane is TopSwimlane)
            {
                // The top lane takes over the lower lane's extent, look, roles and mode, then the
                // lower lane is removed in its place.
                var swimlineBelow = this.LowerSwimlane(lane);
                lane.BackColor = swimlineBelow.BackColor;
                lane.EndY = swimlineBelow.EndY;
                lane.Name = swimlineBelow.Name;
                lane.Roles = swimlineBelow.Roles;
                lane.RunSeedsOffline = swimlineBelow.RunSeedsOffline;
                lane.SwimlaneMode = swimlineBelow.SwimlaneMode;
                RemoveAndUnregisterSwimlane(swimlineBelow);
            }
            else if (lane is BottomSwimlane)
            {
                // Mirror of the top case: the bottom lane grows upward to the lane above's StartY
                // and takes over its settings.
                var swimlaneAbove = this.HigherSwimlane(lane);
                lane.BackColor = swimlaneAbove.BackColor;
                lane.StartY = swimlaneAbove.StartY;
                lane.Name = swimlaneAbove.Name;
                lane.Roles = swimlaneAbove.Roles;
                lane.RunSeedsOffline = swimlaneAbove.RunSeedsOffline;
                lane.SwimlaneMode = swimlaneAbove.SwimlaneMode;
                RemoveAndUnregisterSwimlane(swimlaneAbove);
            }
            else
            {
                // A middle lane is removed and the lane below stretches upward to cover its space.
                var swimlineBelow = this.LowerSwimlane(lane);
                swimlineBelow.StartY = lane.StartY;
                RemoveAndUnregisterSwimlane(lane);
            }
        }

        /// <summary>
        /// Only middle lanes go straight back into the list; this path neither sets the canvas nor
        /// reports to the property monitor.
        /// </summary>
        public void ReviveSwimlane(Swimlane lane)
        {
            if (lane is TopSwimlane topSwimlane)
            {
                redoHelper.Top = topSwimlane;
                redoHelper.RedoTopAndBottomIfPossible(swimlanes);
            }
            else if (lane is BottomSwimlane bottomSwimlane)
            {
                redoHelper.Bottom = bottomSwimlane;
                redoHelper.RedoTopAndBottomIfPossible(swimlanes);
            }
            else swimlanes.Add(lane);
        }

        /// <summary>
        /// Drops the lane from the list without reporting a deletion to the property monitor.
        /// </summary>
        public void KillObject(Swimlane lane)
        {
            swimlanes.Remove(lane);
        }

        public void RenderBackground(Graphics graphics, bool renderAsImage, float viewScale, float picStartY, float picHeight)
        {
            foreach (var swimlane in Swimlanes)
                swimlane.RenderBackground(graphics, renderAsImage, viewScale, picStartY, picHeight);
            SwimlanePhaseContainer.RenderBackground(graphics);
        }

        /// <summary>
        /// The add buttons are drawn only on an editable, interactive canvas that is not a
        /// component.
        /// </summary>
        public void RenderItems(Graphics graphics, bool renderAsImage, bool isEditable, float viewScale, float canvasHeight)
        {
            var transform = graphics.Transform;
            // Lanes and buttons draw in screen pixels with the saved transform passed in
            // explicitly; the transform is restored before the phase container draws.
            graphics.ResetTransform();

            foreach (var swimlane in Swimlanes)
                swimlane.RenderItems(graphics, renderAsImage, isEditable, viewScale, transform);

            if (!renderAsImage && isEditable && !IsComponent)
            {
                topAddSwimlaneButtonRect = SwimlaneItemRenderer.RenderTopAddSwimlaneButton(TopSwimlane, graphics, transform, viewScale, topAddSwimlaneButtonHover);
                bottomAddSwimlaneButtonRect = SwimlaneItemRenderer.RenderBottomAddSwimlaneButton(BottomSwimlane, graphics, transform, viewScale, canvasHeight, bottomAddSwimlaneButtonHover);
            }

            graphics.Transform = transform;
            SwimlanePhaseContainer.RenderItems(graphics);

        }

        /// <summary>
        /// An add button takes priority over a splitter: when the point is on any lane's add
        /// button, no splitter is returned.
        /// </summary>
        public CanvasItem SwimlaneSplitterAtPointOrNull(PointF workspacePoint)
        {
            if (Swimlanes.Any(s => s.HitTestAddSwimlaneButton(workspacePoint)))
                return null;
            else
                return Swimlanes.FirstOrDefault(s => s.Splitter != null && s.Splitter.HitTest(workspacePoint))?.Splitter;
        }

        /// <summary>
        /// Returns true when any hover state changed, so the caller knows to repaint.
        /// </summary>
        public bool UpdateSwimlaneButtonsState(PointF workspacePoint)
        {
            var invalidate = false;
            var newBottomState = bottomAddSwimlaneButtonRect.Contains(workspacePoint);
            invalidate |= newBottomState != bottomAddSwimlaneButtonHover;
            bottomAddSwimlaneButtonHover = newBottomState;

            var newTopState = topAddSwimlaneButtonRect.Contains(workspacePoint);
            invalidate |= newTopState != topAddSwimlaneButtonHover;
            topAddSwimlaneButtonHover = newTopState;

            // The non-short-circuit |= makes every lane update its own hover state even after a
            // change is already found.
            foreach (var swimlane in Swimlanes)
                invalidate |= swimlane.UpdateSwimlaneButtonsState(workspacePoint);

            return invalidate;
        }

        public bool CanHandleMouseUp(PointF itemAtScreenPoint)
        {
            return topAddSwimlaneButtonRect.Contains(itemAtScreenPoint)
                || bottomAddSwimlaneButtonRect.Contains(itemAtScreenPoint)
                || Swimlanes.Any(s => s.HitTestAddSwimlaneButton(itemAtScreenPoint) || s.SwimlaneButton.HitTest(itemAtScreenPoint));
        }

        /// <summary>
        /// Each button test runs on its own, and each creation marks the canvas dirty and repaints
        /// it.
        /// </summary>
        public void HandleMouseUp(PointF itemAtScreenPoint)
        {
            if (topAddSwimlaneButtonRect.Contains(itemAtScreenPoint))
            {
                CreateSwimlaneAtTop();
                Canvas.IsDirty = true;
                Canvas.Invalidate();
            }
            if (bottomAddSwimlaneButtonRect.Contains(itemAtScreenPoint))
            {
                CreateSwimlaneAtBottom();
                Canvas.IsDirty = true;
                Canvas.Invalidate();
            }

            // A lane's add button inserts a new lane directly below that lane.
            var swimlan = Swimlanes.FirstOrDefault(s => s.HitTestAddSwimlaneButton(itemAtScreenPoint));
            if (swimlan != null)
            {
                CreateMiddleSwimlaneBetween(this.HigherOrEqualSwimlanes(swimlan), this.LowerSwimlanes(swimlan));
                Canvas.IsDirty = true;
                Canvas.Invalidate();
            }

            var configSwimlane = Swimlanes.FirstOrDefault(s => s.SwimlaneButton.HitTest(itemAtScreenPoint));
            if (configSwimlane != null)
            {
                ConfigButtonClicked?.Invoke(configSwimlane, EventArgs.Empty);
            }
        }

        public event EventHandler ConfigButtonClicked;

        /// <summary>
        /// The clicked lane is included in swimlanesAbove, so topHeightSwimlime is the clicked lane
        /// and bottomHeightSwimlime the lane just below it.
        /// </summary>
        private void CreateMiddleSwimlaneBetween(List<Swimlane> swimlanesAbove, List<Swimlane> swimlanesBelow)
        {
            Swimlane topHeightSwimlime = swimlanesAbove.OrderBy(x => x.StartY).Last();
            Swimlane bottomHeightSwimlime = swimlanesBelow.OrderBy(x => x.StartY).First();

            // The gap is a third of each neighbour's height, at least 55. The top lane's height is
            // counted from 0, and below a bottom lane the upper third is reused. Example: clicked
            // lane 100..400 gives 100 and lower lane 400..550 gives 50, raised to 55. Lanes above
            // shift up 100, lanes below shift down 55, and the new lane spans 300..455.
            var topHeight = (topHeightSwimlime.EndY - (topHeightSwimlime is TopSwimlane ? 0 : topHeightSwimlime.StartY)) / 3;
            var bottomHeight = bottomHeightSwimlime is BottomSwimlane ? topHeight : (bottomHeightSwimlime.EndY - bottomHeightSwimlime.StartY) / 3;

            MakeSpaceBelowSwimlanes(swimlanesAbove, Math.Max(topHeight, 55f));
            MakeSpaceAboveSwimlanes(swimlanesBelow, Math.Max(bottomHeight, 55f));

            var buttonMiddle = new SwimlaneButton() { ConfigIcon = ConfigButtonIcon };
            var middleSwimlane = new MiddleSwimlane(topHeightSwimlime.EndY, bottomHeightSwimlime.StartY, buttonMiddle, SwimlaneColors.GetRandom(topHeightSwimlime.BackColor, bottomHeightSwimlime.BackColor), SwimlaneMode.Machine);
            middleSwimlane.CanvasOrNull = Canvas;
            swimlanes.Add(middleSwimlane);

            if (Canvas.IsRevisionAware)
                Canvas.PropertyMonitor.RegisterMonitoredObjectCreation(middleSwimlane);
        }

        /// <summary>
        /// Shifts lanes and their items down by the offset; the bottom lane moves only its StartY.
        /// </summary>
        private static void MakeSpaceAboveSwimlanes(List<Swimlane> swimlanesBelow, float bottomOffset)
        {
            foreach (var swimlane in swimlanesBelow)
            {
                swimlane.MoveItems(bottomOffset);
                swimlane.StartY += bottomOffset;
                if ((swimlane is BottomSwimlane) == false)
                    swimlane.EndY += bottomOffset;
            }
        }

        /// <summary>
        /// Shifts lanes and their items up by the offset; the top lane moves only its EndY.
        /// </summary>
        private static void MakeSpaceBelowSwimlanes(List<Swimlane> swimlanesAbove, float topOffset)
        {
            foreach (var swimlane in swimlanesAbove)
            {
                swimlane.MoveItems(-topOffset);
                swimlane.EndY -= topOffset;
                if ((swimlane is TopSwimlane) == false)
                    swimlane.StartY -= topOffset;
            }
        }

        /// <summary>
        /// With no lanes, HandleEmpty creates the first pair instead, with the split above the
        /// highest item.
        /// </summary>
        private void CreateSwimlaneAtTop()
        {
            if (HandleEmpty(false)) return;

            // The new middle lane covers the top lane's part from ViewTop down and inherits its
            // name, roles, colour and mode. The shrunken top lane is reset and the view scrolls
            // up. Example: EndY 300 and ViewTop 100 give a middle lane 100..300 and a top lane
            // ending at 100, and ViewTop becomes -120.
            var yDelta = TopSwimlane.EndY - Canvas.ViewTop;
            var middleSwimlane = CreateMiddleFromTop(-yDelta, 0);
            AddAndRegisterSwimlane(middleSwimlane);

            UpdateTopSwimlane(-yDelta);
            Canvas.ViewTop -= 220f;
        }


        private void CreateSwimlaneAtBottom()
        {
            if (HandleEmpty(true)) return;

            // Example: Height 600, ViewTop 100 and bottom StartY 400 give yDelta 300, a middle
            // lane 400..700 and a bottom lane starting at 700, and ViewTop becomes 320.
            var yDelta = Canvas.Height - BottomSwimlane.StartY + Canvas.ViewTop;
            var middleSwimlane = CreateMiddleFromBottom(0, yDelta);
            AddAndRegisterSwimlane(middleSwimlane);

            UpdateBottomSwimlane(yDelta);
            Canvas.ViewTop += 220f;
        }

        private MiddleSwimlane CreateMiddleFromBottom(float startYdelta, float endYdelta)
        {
            var middlebutton = new SwimlaneButton() { ConfigIcon = ConfigButtonIcon };
            var middleSwimlane = new MiddleSwimlane(BottomSwimlane.StartY + startYdelta, BottomSwimlane.StartY + endYdelta, middlebutton, BottomSwimlane.BackColor, BottomSwimlane.SwimlaneMode) { Name = BottomSwimlane.Name, Roles = BottomSwimlane.Roles };
            return middleSwimlane;
        }

        private MiddleSwimlane CreateMiddleFromTop(float startYdelta, float endYdelta)
        {
            var middlebutton = new SwimlaneButton() { ConfigIcon = ConfigButtonIcon };
            var middleSwimlane = new MiddleSwimlane(TopSwimlane.EndY + startYdelta, TopSwimlane.EndY + endYdelta, middlebutton, TopSwimlane.BackColor, TopSwimlane.SwimlaneMode) { Name = TopSwimlane.Name, Roles = TopSwimlane.Roles };
            return middleSwimlane;
        }

        /// <summary>
        /// The shifted edge lane becomes a fresh lane: next bottom colour, no name, empty roles,
        /// Machine mode.
        /// </summary>
        private void UpdateBottomSwimlane(float startYdelta)
        {
            BottomSwimlane.StartY = BottomSwimlane.StartY + startYdelta;
            BottomSwimlane.BackColor = SwimlaneColors.GetNextBottom(BottomSwimlane.BackColor);
            BottomSwimlane.Name = null;
            BottomSwimlane.Roles = new List<string>();
            BottomSwimlane.SwimlaneMode = SwimlaneMode.Machine;
        }

        private void UpdateTopSwimlane(float endYdelta)
        {
            TopSwimlane.EndY = TopSwimlane.EndY + endYdelta;
            TopSwimlane.BackColor = SwimlaneColors.GetNextTop(TopSwimlane.BackColor);
            TopSwimlane.Name = null;
            TopSwimlane.Roles = new List<string>();
            TopSwimlane.SwimlaneMode = SwimlaneMode.Machine;
        }


        /// <summary>
        /// Returns true only when it created the first top and bottom pair, telling the caller to
        /// stop.
        /// </summary>
        private bool HandleEmpty(bool itemsBelongToTop)
        {
            if (Swimlanes.Any()) return false;

            if (itemsBelongToTop)
            {
                // With no BoundedItems on the canvas the split line falls in the middle of the view.
                // Otherwise it falls below the lowest item, so every item ends up in the top lane.
                var itemBounds = Canvas.Items.OfType<BoundedItem>().Select(i => i.Center.Y + i.Height).DefaultIfEmpty((Canvas.ViewTop + Canvas.Height / 2f) / Canvas.ViewScale).Max();
                AddAndRegisterSwimlane(new TopSwimlane(itemBounds, new SwimlaneButton() { ConfigIcon = ConfigButtonIcon }, SwimlaneColors.GetNextTop(Color.Empty), TopSwimlane?.SwimlaneMode ?? SwimlaneMode.Online));
                AddAndRegisterSwimlane(new BottomSwimlane(itemBounds, new SwimlaneButton() { ConfigIcon = ConfigButtonIcon }, SwimlaneColors.GetNextBottom(Color.Empty), SwimlaneMode.Machine));
            }
            else
            {
                // The split goes above the highest item, so every item falls into the bottom lane.
                // Without items it goes to mid-view in workspace units: ViewTop 200, Height 600
                // and ViewScale 2 give 250.
                var itemBounds = Canvas.Items.OfType<BoundedItem>().Select(i => i.Center.Y - i.Height).DefaultIfEmpty((Canvas.ViewTop + Canvas.Height / 2f) / Canvas.ViewScale).Min();
                AddAndRegisterSwimlane(new BottomSwimlane(itemBounds, new SwimlaneButton() { ConfigIcon = ConfigButtonIcon }, SwimlaneColors.GetNextBottom(Color.Empty), BottomSwimlane?.SwimlaneMode ?? SwimlaneMode.Online));
                AddAndRegisterSwimlane(new TopSwimlane(itemBounds, new SwimlaneButton() { ConfigIcon = ConfigButtonIcon }, SwimlaneColors.GetNextTop(Color.Empty), SwimlaneMode.Machine));
            }

            return true;
        }

        /// <summary>
        /// Attaching the canvas before registration lets the property monitor track the lane's
        /// later changes.
        /// </summary>
        private void AddAndRegisterSwimlane(Swimlane lane)
        {
            swimlanes.Add(lane);
            lane.CanvasOrNull = Canvas;
            if (Canvas.IsRevisionAware)
                Canvas.PropertyMonitor.RegisterMonitoredObjectCreation(lane);
        }

        /// <summary>
        /// CanvasOrNull is left set on the removed lane.
        /// </summary>
        private void RemoveAndUnregisterSwimlane(Swimlane lane)
        {
            swimlanes.Remove(lane);
            if (Canvas.IsRevisionAware)
                Canvas.PropertyMonitor.RegisterMonitoredObjectDeletion(lane);
        }
    }
}
