/*
 * Base class for a horizontal band of the flow canvas that spans StartY to EndY, keeps its state
 * in monitored properties, and draws itself on screen, in a miniature view and into a PDF.
 * RenderBackground computes and stores the lane rectangle that RenderItems,
 * PointWithinSwimLaneArea and the splitter rely on, so it has to run before those in each paint
 * pass. Item membership is decided by an item's centre Y, and that same test drives moving and
 * border-aligning items. Phases from the attached canvas split the fill into vertical strips that
 * alternate between BackColor and a more saturated tint of it.
 */
#region


using ElbeRix.Flow.Designer.Canvas.Extensions;
using ElbeRix.Flow.Designer.Canvas.Helpers;
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.Canvas.Monitoring;
using ElbeRix.Flow.Designer.Canvas.Swimlanes.Phases;
using PdfSharp.Drawing;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using Color = System.Drawing.Color;
using Point = System.Drawing.PointF;

#endregion

namespace ElbeRix.Flow.Designer.Canvas.Swimlanes
{
    public abstract class Swimlane : IMonitoredObject
    {
        /// <summary>
        /// Fixed grey for the name container of Machine-mode lanes; it is lightened by 30 on hover.
        /// </summary>
        public static readonly System.Drawing.Color MachineItemBackgroundColor = System.Drawing.ColorTranslator.FromHtml("#909090");

        /// <summary>
        /// Tile image for Machine-mode backgrounds, read once from the assembly's embedded
        /// resources when the type is initialised and shared by every instance.
        /// </summary>
        public static readonly System.Drawing.Image MachineSwimlanePattern = System.Drawing.Image.FromStream(typeof(SwimlaneItemRenderer).Assembly
            .GetManifestResourceStream("ElbeRix.Flow.Designer.Canvas.Resources.machine-swimlane-bgpattern.png"));
        /// <summary>
        /// Screen area of the add-swimlane button, saved by RenderItems; it stays empty until
        /// buttons have been rendered once.
        /// </summary>
        private System.Drawing.RectangleF addSwimlaneButtonRect;

        /// <summary>
        ///     Button for showing non-custom swimlane context menu
        /// </summary>
        public SwimlaneButton SwimlaneButton { get; }

        /// <summary>
        ///     Last rendered swimlane area
        /// </summary>
        RectangleF SwimLaneRectangle { get; set; }

        /// <summary>
        /// Last hover result for the add button, compared against in UpdateSwimlaneButtonsState to
        /// detect a change.
        /// </summary>
        private bool addSwimlaneButtonHover;

        /// <summary>
        /// is used only in render, to render only when the swimlane has canvas (like entity editor)
        /// </summary>
        private ObjectCanvas canvasOrNull;

        /// <summary>
        /// is used only in render, to render only when the swimlane has canvas (like entity editor)
        /// Just like CanvasOrNull - is within render item functions. It's okay.
        /// </summary>
        internal CanvasItemList AllCanvasItems { get; set; }

        /// <summary>
        /// Each lane property is kept in a MonitoredProperty owned by this object, so changes are
        /// visible to the canvas's property monitor.
        /// </summary>
        private readonly MonitoredProperty<float> monitoredStartY;
        private readonly MonitoredProperty<float> monitoredEndY;
        private  readonly MonitoredProperty<System.Drawing.Color> monitoredBackColor;
        private readonly MonitoredProperty<string> monitoredName;
        private readonly MonitoredProperty<System.Collections.Generic.List<string>> monitoredRoles;
        private readonly MonitoredProperty<SwimlaneMode> monitoredSwimlaneMode;
        private readonly MonitoredProperty<bool> monitoredRunSeedsOffline;

        /// <summary>
        /// The monitored wrappers are created first because the BackColor assignment below writes
        /// through monitoredBackColor. The splitter is given this lane as its owner.
        /// </summary>
        protected Swimlane(SwimlaneButton swimlaneButton, Color backColor)
        {
            monitoredStartY = new MonitoredProperty<float>(this);
            monitoredEndY = new MonitoredProperty<float>(this);
            monitoredBackColor = new MonitoredProperty<Color>(this);
            monitoredName = new MonitoredProperty<string>(this);
            monitoredRoles = new MonitoredProperty<List<string>>(this);
            monitoredSwimlaneMode = new MonitoredProperty<SwimlaneMode>(this);
            monitoredRunSeedsOffline = new MonitoredProperty<bool>(this);

            SwimlaneButton = swimlaneButton;
            BackColor = backColor;
            Splitter = new SwimlaneSplitter(this);
        }
        
        /// <summary>
        ///     Moves the swimlane by moving the endY property by delta value. Any resizing is prohibited.
        /// </summary>
        /// <param name="deltaY">The move delta.</param>
        public abstract void Move(float deltaY);

        /// <summary>
        ///     Expands the swimlane sizing by the shifting of EndY property.
        /// </summary>
        /// <param name="deltaY">The delta.</param>
        public abstract bool Expand(float deltaY);

        /// <summary>
        ///     Computes the swimlane area to be rendered.
        /// </summary>
        /// <param name="g">Graphics to be rendered on.</param>
        /// <param name="renderAsImage">
        ///     If the uses RenderAsImage, the swimlane should render with the height of all images in the
        ///     canvas.
        /// </param>
        protected abstract RectangleF RectangleForRender(Graphics g, bool renderAsImage, float picStartY, float picHeight);

        public virtual SwimlaneSplitter Splitter { get; }

        /// <summary>
        /// Setting a non-null canvas also caches its item list in AllCanvasItems; setting null
        /// leaves the previously cached list in place.
        /// </summary>
        internal ObjectCanvas CanvasOrNull
        {
            get => canvasOrNull;
            set
            {
                canvasOrNull = value;
                if (canvasOrNull != null)
                {
                    AllCanvasItems = canvasOrNull.Items;
                }
            }
        }

        public float StartY
        {
            get => monitoredStartY.Value;
            set => monitoredStartY.Value = value;
        }

        public float EndY
        {
            get => monitoredEndY.Value;
            set => monitoredEndY.Value = value;
        }

        public System.Drawing.Color BackColor
        {
            get => monitoredBackColor.Value;
            set => monitoredBackColor.Value = value;
        }

        public string Name
        {
            get => monitoredName.Value;
            set => monitoredName.Value = value;
        }

        public System.Collections.Generic.List<string> Roles
        {
            get => monitoredRoles.Value;
            set => monitoredRoles.Value = value;
        }

        public SwimlaneMode SwimlaneMode
        {
            // Falls back to Online, and RunSeedsOffline to false, whenever the backing monitored
            // property is null.
            get => monitoredSwimlaneMode?.Value ?? SwimlaneMode.Online;
            set => monitoredSwimlaneMode.Value = value;
        }

        public bool RunSeedsOffline
        {
            get { return monitoredRunSeedsOffline?.Value ?? false; }
            set { monitoredRunSeedsOffline.Value = value; }
        }

        /// <summary>
        /// Builds a new list on every read by filtering all canvas items through ContainedItems, so
        /// AllCanvasItems has to be set first.
        /// </summary>
        public List<BoundedItem> BoundedItems => ContainedItems(AllCanvasItems.OfType<BoundedItem>()).ToList();

        public Monitor PropertyMonitor => CanvasOrNull?.PropertyMonitor;

        /// <summary>
        /// A new Guid is generated for each instance at construction.
        /// </summary>
        public Guid Identifier { get; } = Guid.NewGuid();

        /// <summary>
        /// Uses the half-open range [StartY, EndY) on the item centre. With StartY 100 and EndY
        /// 200, a centre at 100 is inside and a centre at 200 is not.
        /// </summary>
        public bool Contains(BoundedItem item)
        {
            if (item.Center.Y >= StartY)
            {
                return item.Center.Y < EndY;
            }

            return false;
        }

        /// <summary>
        ///     Returns all the items located in his area.
        /// </summary>
        public IEnumerable<BoundedItem> ContainedItems(IEnumerable<BoundedItem> items)
        {
            // Applies the same half-open centre test as Contains, lazily, item by item.
            foreach (BoundedItem b in items)
                if (b.Center.Y >= StartY)
                    if (b.Center.Y < EndY)
                        yield return b;
        }

        public void RenderItems(Graphics graphics, bool renderAsImage, bool renderButtons, float viewScale,
            Matrix transform)
        {
            // Draws at the rectangle saved by the last RenderBackground. A null or whitespace name
            // is shown as "New Swimlane", and the hover state of SwimlaneButton selects the
            // lighter name colour.
            SwimlaneNameContainer.Draw(SwimLaneRectangle.Y, SwimLaneRectangle.Height, graphics,
                string.IsNullOrWhiteSpace(Name) ? "New Swimlane" : Name, SwimlaneButton, GetNameContainerColor(true), viewScale,
                transform, renderButtons, SwimlaneMode == SwimlaneMode.Machine);

            // BottomSwimlane instances get no add button. For the others the button sits at EndY,
            // and its returned rectangle is kept for hit-testing.
            if (!(this is BottomSwimlane) && renderButtons)
            {
                addSwimlaneButtonRect = SwimlaneItemRenderer.RenderAddSwimlaneButton(EndY, graphics, transform,
                    addSwimlaneButtonHover);
            }
        }

        public void RenderBackground(Graphics graphics, bool renderAsImage, float viewScale, float picStartY, float picHeight)
        {
            // sizing of swimlane area
            RectangleF rectForRender = RectangleForRender(graphics, renderAsImage, picStartY, picHeight);
            // Stored for RenderItems and PointWithinSwimLaneArea.
            SwimLaneRectangle = rectForRender;

            // filling of swimlane area
            if (CanvasOrNull.SwimlanePhaseContainer.SwimlanesPhases.Any())
            {
                bool even = true; // to alternate the background color for background per phase
                // Phases are sorted by StartX so the colour alternation follows their
                // left-to-right order, whatever order the container holds them in.
                foreach (SwimlanePhase phase in CanvasOrNull.SwimlanePhaseContainer.SwimlanesPhases.OrderBy(s => s.StartX))
                {
                    Color baseColor = even ? BackColor : GetNameContainerColor(false);
                    // Each phase is clamped to the horizontal clip bounds. With clip Left 0 and
                    // Width 800, a phase from -50 to 300 is filled from 0 with width 300.
                    float phaseStartX = phase.StartX < graphics.ClipBounds.Left ? graphics.ClipBounds.Left : phase.StartX;
                    float phaseEndX = phase.EndX > graphics.ClipBounds.Left + graphics.ClipBounds.Width
                        ? graphics.ClipBounds.Left + graphics.ClipBounds.Width
                        : phase.EndX;

                    RenderBackgroundCore(graphics, baseColor, phaseStartX, rectForRender.Y, phaseEndX - phaseStartX,
                        rectForRender.Height);
                    even = !even;
                }
            }
            else
            {
                // With no phases, one strip covers the full clip width.
                RenderBackgroundCore(graphics, BackColor, graphics.ClipBounds.Left, rectForRender.Y, graphics.ClipBounds.Width,
                    rectForRender.Height);
            }

            // splitter
            Splitter?.Render(graphics, rectForRender, viewScale);
        }

        /// <summary>
        /// Fills one strip of the lane, either with a solid colour or, in Machine mode, with the
        /// tiled pattern.
        /// </summary>
        private void RenderBackgroundCore(Graphics g, Color baseColor, float x, float y, float width, float height)
        {
            if (SwimlaneMode == SwimlaneMode.Machine)
            {
                // The pattern is filled in device space. The two corners are mapped through the
                // current transform, the transform is reset so the tiles are not scaled by zoom,
                // and the saved transform is put back afterwards so later drawing is unaffected.
                Matrix originalTransform = g.Transform;

                PointF[] points = {new Point(x, y), new Point(x + width, y + height)};
                g.Transform.TransformPoints(points);
                g.ResetTransform();
                using (TextureBrush brush = new TextureBrush(MachineSwimlanePattern, WrapMode.Tile))
                {
                    g.FillRectangle(brush, RectangleF.FromLTRB(points[0].X, points[0].Y, points[1].X, points[1].Y));
                }
                g.Transform = originalTransform;
            }
            else
            {
                using (SolidBrush brush = new SolidBrush(baseColor))
                {
                    g.FillRectangle(brush, x, y, width, height);
                }
            }
        }

        /// <summary>
        /// Compares against the rectangle from the last RenderItems call with buttons shown.
        /// </summary>
        internal bool HitTestAddSwimlaneButton(PointF workspacePoint)
        {
            return addSwimlaneButtonRect.Contains(workspacePoint);
        }

        /// <summary>
        /// Refreshes the hover flags of the add button and the config button from the pointer
        /// position. The result is true when either flag changed, for example when the pointer has
        /// just entered or left a button.
        /// </summary>
        public bool UpdateSwimlaneButtonsState(PointF workspacePoint)
        {
            bool result = false;

            // Holds the current hit-test result; it is compared with the stored flag before it
            // replaces it.
            bool oldAddSwimlaneButtonHover = addSwimlaneButtonRect.Contains(workspacePoint);
            result |= (oldAddSwimlaneButtonHover != addSwimlaneButtonHover);
            addSwimlaneButtonHover = oldAddSwimlaneButtonHover;

            bool oldSwimlaneButtonHover = SwimlaneButton.HitTest(workspacePoint);
            result |= (oldSwimlaneButtonHover != SwimlaneButton.IsInHoverState);
            SwimlaneButton.IsInHoverState = oldSwimlaneButtonHover;

            return result;
        }

        /// <summary>
        /// Same phase layout as RenderBackground, with every coordinate multiplied by scale before
        /// clamping. With scale 0.1 and StartY 500, the strip starts at 50, or at the clip top if
        /// that lies lower.
        /// </summary>
        public void RenderBackgroundAsMiniature(Graphics graphics, float scale)
        {
            float startY = Math.Max(StartY * scale, graphics.ClipBounds.Y);
            float height = Math.Min(EndY * scale, graphics.ClipBounds.Bottom) - startY;

            // filling of swimlane area
            if (CanvasOrNull.SwimlanePhaseContainer.SwimlanesPhases.Any())
            {
                bool even = true; // to alternate the background color for background per phase
                foreach (SwimlanePhase phase in CanvasOrNull.SwimlanePhaseContainer.SwimlanesPhases.OrderBy(s => s.StartX))
                {
                    Color baseColor = even ? BackColor : GetNameContainerColor(false);
                    float phaseStartX = phase.StartX * scale < graphics.ClipBounds.Left ? graphics.ClipBounds.Left : phase.StartX * scale;
                    float phaseEndX = phase.EndX * scale > graphics.ClipBounds.Left + graphics.ClipBounds.Width
                        ? graphics.ClipBounds.Left + graphics.ClipBounds.Width
                        : phase.EndX * scale;

                    RenderBackgroundCore(graphics, baseColor, phaseStartX, startY, phaseEndX - phaseStartX, height);
                    even = !even;
                }
            }
            else
            {
                RenderBackgroundCore(graphics, BackColor, graphics.ClipBounds.Left, startY, graphics.ClipBounds.Width, height);
            }
        }

        /// <summary>
        /// Draws the lane background and name for one PDF page. The vertical range is clamped to
        /// the visible clip and to the page height, and when printFriendly is set the colour fills
        /// are skipped.
        /// </summary>
        public void RenderAsPdf(PdfSharp.Drawing.XGraphics g, bool printFriendly)
        {
            float startY = Math.Max(StartY, g.Graphics.VisibleClipBounds.Y);
            // The bottom is limited to the page bottom, which is the page height plus the clip Y
            // offset, so height can be zero or negative when the lane is off the page.
            float height = Math.Min(EndY, (float)g.PageSize.Height + g.Graphics.VisibleClipBounds.Y) - startY;

            // filling of swimlane area
            if (CanvasOrNull.SwimlanePhaseContainer.SwimlanesPhases.Any())
            {
                bool even = true; // to alternate the background color for background per phase
                foreach (SwimlanePhase phase in CanvasOrNull.SwimlanePhaseContainer.SwimlanesPhases.OrderBy(s => s.StartX))
                {
                    Color baseColor = even ? BackColor : GetNameContainerColor(false);
                    float x = Math.Max(phase.StartX, g.Graphics.VisibleClipBounds.Left);
                    // The right edge is limited to the page width offset by the clip left.
                    float width = Math.Min(phase.EndX, (float)g.PageSize.Width + g.Graphics.VisibleClipBounds.Left) - x;
                    RectangleF rect = new RectangleF(x, startY, width, height);

                    if (!printFriendly)
                    {
                        using (SolidBrush brush = new SolidBrush(baseColor))
                        {
                            g.DrawRectangle(brush, rect);
                        }
                    }

                    // A light grey line marks the left edge of each phase and is drawn even in
                    // print-friendly mode.
                    g.DrawLine(Pens.LightGray, rect.Location, new PointF(rect.Left, rect.Bottom));

                    even = !even;
                }
            }
            else
            {
                // Without phases the fill spans the page width, and its height is capped at the
                // page height.
                RectangleF rect = new RectangleF(g.Graphics.VisibleClipBounds.Left, startY, (float)g.PageSize.Width,
                    Math.Min(height, (float)g.PageSize.Height));
                if (!printFriendly)
                {
                    if (SwimlaneMode == SwimlaneMode.Machine)
                    {
                        // Machine lanes are tiled with the pattern in 45 by 45 cells instead of a
                        // solid fill.
                        g.DrawTileImage(rect, MachineSwimlanePattern, 45, 45);
                    }
                    else
                    {
                            using (SolidBrush brush = new SolidBrush(BackColor))
                        {
                            g.DrawRectangle(brush, rect);
                        }
                    }
                }
            }
            // The name is drawn only when part of the lane falls on this page. A null name becomes
            // "New Swimlane".
            if (height > 0)
            {
                SwimlaneNameContainer.DrawAsPdf(g, Name ?? "New Swimlane", startY, height, GetNameContainerColor(false), printFriendly);
            }

            Splitter?.RenderAsPdf(g, CanvasItem.RenderState.Default, printFriendly);
        }

        /// <summary>
        /// Uses the rectangle from the last RenderBackground, so it reflects what was last drawn.
        /// </summary>
        public bool PointWithinSwimLaneArea(PointF point)
        {
            return SwimLaneRectangle.Contains(point);
        }

        public void AlignBorderItems()
        {
            // Pulls every item whose centre lies in the lane fully inside StartY to EndY.
            BoundedItems.ForEach(AlignBorderItem);
        }
        
        internal void MoveItems(float deltaY)
        {
            // Shifts the contained items vertically only, with no horizontal change.
            MoveItemsHelper.MoveItems(0, deltaY, BoundedItems);
        }

        /// <summary>
        /// Moves an item vertically so its whole box fits the lane. int.MinValue serves as a "no
        /// change" marker. When an item is both above StartY and past EndY, the EndY check runs
        /// second and wins. With StartY 100, EndY 200 and height 40: Y 90 becomes 100, and Y 180
        /// becomes 160.
        /// </summary>
        private void AlignBorderItem(BoundedItem boundedItem)
        {
            const float algnVal = int.MinValue;
            float newY = algnVal;
            if (boundedItem.Location.Y < StartY)
            {
                newY = StartY;
            }

            if (boundedItem.Location.Y + boundedItem.Height > EndY)
            {
                newY = EndY - boundedItem.Height;
            }

            if (newY <= algnVal)
            {
                return;
            }

            boundedItem.Location = new PointF(boundedItem.X, newY);

            // bottom/top-most items labels should be also properly aligned in case of connectable items
            if (boundedItem is ConnectableItem item)
            {
                // The item's labels are recalculated after the move so they follow it.
                CanvasOrNull.RecalculateLabelPositions(item);
            }
        }
        
        /// <summary>
        /// Gives the name-container colour, which is also the second colour of the alternating
        /// phase strips. Outside Machine mode, saturation is raised by 0.15, or by 0.25 on hover,
        /// and capped at 1. For example, a saturation of 0.9 on hover gives 1.0.
        /// </summary>
        private Color GetNameContainerColor(bool checkIsHoverState)
        {
            bool isHover = checkIsHoverState && this.SwimlaneButton != null && this.SwimlaneButton.IsInHoverState;

            if (SwimlaneMode == SwimlaneMode.Machine)
            {
                return isHover
                    ? MachineItemBackgroundColor.LightenBy(30)
                    : MachineItemBackgroundColor;
            }
            else
            {
                BackColor.ToHSV(out var hue, out var saturation, out var value);
                double lightener = isHover ? 0.25 : 0.15;
                return ColorExtensions.FromHSV(hue, Math.Min(1.0, saturation + lightener), value);
            }
        }

        public bool IsMachineSwimlane()
        {
            return SwimlaneMode == SwimlaneMode.Machine;
        }

        public bool IsOnlineSwimlane()
        {
            // Mixed mode counts as online here and also as offline in IsOfflineSwimlane.
            return SwimlaneMode == SwimlaneMode.Online || SwimlaneMode == SwimlaneMode.Mixed;
        }
        
        public bool IsOfflineSwimlane()
        {
            return SwimlaneMode == SwimlaneMode.Offline || SwimlaneMode == SwimlaneMode.Mixed;
        }
    }
}
