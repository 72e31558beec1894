/*
 * Draws the canvas in two ways: exporting a workflow to PDF pages, and painting the live control
 * or an image through Render. For PDF, NewPage sizes and adds a page from the item points, and
 * RenderNewPage draws swimlanes, phases and items onto it through an XForm. RenderNewPage also
 * recurses into every sub-item container, each on its own appended page. Render paints in a fixed
 * layer order: swimlane background, rubberband, notifications, arrows, bounded items, markers,
 * swimlane items, close button, indicators and debug output in world coordinates, then after a
 * transform reset the action menu, tooltip and overlay in screen coordinates. Render clears the
 * drawScrollIndicators and renderTextForZoomedOutItem flags after use, so they must be set again
 * before each paint that should show them.
 */
using ElbeRix.Flow.Designer.Canvas.Extensions;
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.Canvas.Swimlanes;
using ElbeRix.Flow.Designer.Canvas.Swimlanes.Phases;
using ElbeRix.Flow.Designer.Canvas.States;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Framework.Util;
using Elberix.Flow.Studio.Common.Extensions;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using PdfSharp.Pdf;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Canvas
{
    public partial class ObjectCanvas : Control,
        IEnumerable<CanvasItem>,
        IMonitoredObjectOwner
    {
        #region Print pdf workflow

        /// <summary>
        /// Draws one PDF page whose size NewPage already set from the same points, so the offsets
        /// here must match those in NewPage. Points must be non-empty, since LINQ Min throws on an
        /// empty sequence. For example, with minX 100, minY 50 and both swimlane kinds present, the
        /// translation is 12-100+30 = -58 and 12-50+30 = -8, so the item at (100,50) lands at
        /// (42,42).
        /// </summary>
        private void RenderNewPage(PdfPage page, PdfDocument doc, bool printFriendly, CanvasItemList newItems, string title, bool subWorkflow, PointF[] points)
        {
            var minX = points.Min(p => p.X);
            var minY = points.Min(p => p.Y);

            var moveX = 24; // padding for components that are outside of workflow
            var moveY = 24;
            // The extra 30 leaves room for swimlane headers to the left and above, and mirrors the
            // width added in NewPage.
            var swimlaneOffsetX = SwimlaneContainer.Swimlanes.Any() ? 30 : 0;
            var swimlaneOffsetY = SwimlanePhaseContainer.SwimlanesPhases.Any() ? 30 : 0;
            int pageWidth = (int)page.Width.Value;
            int pageHeight = (int)page.Height.Value;

            // Create a temporary XForm and a graphics object to create and draw the page
            using (XGraphics gfx = XGraphics.FromPdfPage(page))
            {
                // Everything is drawn into a form the size of the page and then placed on the page
                // in one step at the end.
                XForm form = new XForm(doc, pageWidth, pageHeight);

                using (XGraphics formgfx = XGraphics.FromForm(form))
                {
                    // Clipping to the page rectangle keeps shapes that fall outside the computed
                    // bounds from drawing past the page.
                    formgfx.Graphics.Clip = new Region(new Rectangle(0, 0, pageWidth, pageHeight));
                    // Print-friendly output uses a white background instead of the control's
                    // BackColor.
                    XBrush background = new XSolidBrush((printFriendly ? Color.White : BackColor).ToXColor());
                    formgfx.DrawRectangle(background, 0, 0, pageWidth, pageHeight);

                    // Prepend applies this shift before any existing transform, so item
                    // coordinates are moved first so that the smallest point sits half the padding
                    // plus the swimlane offset in from the corner.
                    formgfx.TranslateTransform(moveX / 2 - minX + swimlaneOffsetX, moveY / 2 - minY + swimlaneOffsetY, XMatrixOrder.Prepend);

                    //render connectableitems on the form;
                    if (!subWorkflow)
                    {
                        foreach (var swimlane in SwimlaneContainer.Swimlanes)
                        {
                            swimlane.RenderAsPdf(formgfx, printFriendly);
                        }
                        foreach (var swimlanePhases in SwimlanePhaseContainer.SwimlanesPhases)
                        {
                            swimlanePhases.RenderAsPdf(formgfx);
                        }
                    }
                    foreach (var item in newItems)
                    {
                        // Items are drawn as Disabled or Default only, because there is no
                        // selection or hover state on paper.
                        item.RenderAsPdf(formgfx, item.Disabled ? CanvasItem.RenderState.Disabled : CanvasItem.RenderState.Default, false);
                        var subItemsContainer = item as ISubItemsContainer;
                        if (subItemsContainer != null)
                        {
                            // An empty title falls back to a fixed label so the sub page still has
                            // a heading.
                            var subTitle = subItemsContainer.GetTitle(newItems);
                            if (subTitle == "")
                            {
                                subTitle = "Subworkflow";
                            }

                            var subPoints = GetAllPointsFromItems(subItemsContainer.GetItems());
                            // The sub page is added to the document while the parent page is still
                            // open, so sub pages follow their parent in document order. When the
                            // user declines an oversize page, NewPage returns null and the sub
                            // page is skipped, along with any containers nested inside it.
                            var newPage = NewPage(subPoints, doc, out var skipped);
                            if (!skipped)
                                RenderNewPage(newPage, doc, printFriendly, subItemsContainer.GetItems(), subTitle, true, subPoints);

                        }
                    }
                }
                // The finished form is stamped onto the page first, so the title drawn next sits
                // above the content.
                gfx.DrawImage(form, 0, 0);
                DrawPageText(gfx, title, pageWidth);

            }
        }

        /// <summary>
        /// Writes the page title at (5,5) in a box as wide as the page and 100 high, using the page
        /// graphics so the title is not shifted by the form's translation.
        /// </summary>
        private void DrawPageText(XGraphics gfx, string pageTitle, int pageWidth)
        {
            var layoutRect = new Rectangle(5, 5, pageWidth, 100);
            // Title size is 1.5 times the control's font size, in the same font family.
            var titleFont = new XFont(Font.FontFamily.Name, 1.5 * Font.Size, XFontStyleEx.Regular);
            XTextFormatter tf = new XTextFormatter(gfx) { LayoutRectangle = layoutRect.ToXRect() };
            tf.DrawString(pageTitle, titleFont, XBrushes.Black, layoutRect, XStringFormats.TopLeft);
        }

        /// <summary>
        /// Adds a page sized to the bounding box of the points plus padding and swimlane room, and
        /// asks the user what to do when either side is too large. For example, points spanning x
        /// 100 to 500 and y 50 to 250, with both swimlane kinds present, give a width of 400+48+30
        /// = 478 and a height of 200+48+30 = 278.
        /// </summary>
        private PdfPage NewPage(PointF[] points, PdfDocument doc, out bool tooBigPDF)
        {
            tooBigPDF = false;
            var moveX = 24; // padding for components that are outside of workflow
            var moveY = 24;
            var swimlaneOffsetX = SwimlaneContainer.Swimlanes.Any() ? 30 : 0;
            var swimlaneOffsetY = SwimlanePhaseContainer.SwimlanesPhases.Any() ? 30 : 0;

            var minX = points.Min(p => p.X);
            var minY = points.Min(p => p.Y);
            var maxX = points.Max(p => p.X);
            var maxY = points.Max(p => p.Y);

            // Create an empty page
            PdfPage page = doc.AddPage();
            int pageWidth = (int)(maxX - minX + (moveX * 2) + swimlaneOffsetX);

            page.Width = pageWidth;
            int pageHeight = (int)(maxY - minY + (moveY * 2) + swimlaneOffsetY);
            page.Height = pageHeight;

            // Pages wider or taller than this bound trigger the prompt.
            const int maxSize = 14400;
            if (pageWidth > maxSize || pageHeight > maxSize)
            {
                var dialog = MessageBox.Show("Your pdf is bigger than the max width or height, parts of the workflow will not show. Do you want to continue?", "Warning!", MessageBoxButtons.YesNo);
                // Answering Yes keeps the oversize page, and its content is drawn clipped.
                if (dialog == DialogResult.Yes)
                    return page;

                // The out flag tells the caller to skip rendering. The null page must not be
                // passed to RenderNewPage.
                tooBigPDF = true;
                return null;

            }
            return page;
        }

        #endregion

        /// <summary>
        /// Paints the canvas onto g. With renderAsImage true, all interaction states, culling and
        /// debug output are left out so the result shows only the workflow. picStartY and picHeight
        /// are passed through only to the swimlane background.
        /// </summary>
        public void Render(Graphics g, float viewScale, float viewLeft, float viewTop, bool renderAsImage, float picStartY = 0, float picHeight = 0)
        {
            g.SmoothingMode = SmoothingMode.HighQuality;

            // ADJUST AND MAP COORDINATES

            // scale everything
            g.ScaleTransform(viewScale, viewScale);

            // offset coordinaes
            g.TranslateTransform(-viewLeft, -viewTop, MatrixOrder.Append);

            // DRAW OBJECTS

            SwimlaneContainer.RenderBackground(g, renderAsImage, viewScale, picStartY, picHeight);

            // draw rubberband
            if (!renderAsImage && State == States.StateInformation.States.Rubberband)
            {
                RectangleF rect = ((StateRubberband)CurrentState).Rectangle;

                // Width and Height can be negative values (not allowed with DrawRectangle)
                //  if user is dragging rubberband northeast, southeast, or southwest.
                // Normalize x,y location and make w,h positive.
                float x = rect.X - (Math.Abs(rect.Width) - rect.Width) / 2;
                float y = rect.Y - (Math.Abs(rect.Height) - rect.Height) / 2;
                float w = Math.Abs(rect.Width);
                float h = Math.Abs(rect.Height);

                g.FillRectangle(Brushes.DarkGray, x, y, w, h);
                using (Pen rubberbandPen = new Pen(Color.DimGray) { DashStyle = DashStyle.Dash })
                {
                    g.DrawRectangle(rubberbandPen, x, y, w, h);
                }
            }

            // reclaculate any intersection
            if (NeedsIntersectionRefresh)
            {
                // Intersections are recomputed lazily, at most once per paint, and only when
                // something has flagged them.
                RecalculateIntersections();
                NeedsIntersectionRefresh = false;
            }

            // Notifications get the view origin and control size so they can place themselves
            // relative to the visible area.
            foreach (var notification in items.Notifications)
            {
                notification.Render(g, new PointF(viewLeft, viewTop), Size);
            }

            // ARROW ITEMS - to respect z-order, they need to be the deepest layer;
            foreach (var item in items.OfType<ArrowItem>().Reverse())
            {
                CanvasItem.RenderState state = CanvasItem.RenderState.Default;

                if (!renderAsImage)
                {
                    StateNone stateNone = CurrentState as StateNone;
                    StateWithArrows stateArrows = CurrentState as StateWithArrows;
                    StateEditText stateEditText = CurrentState as StateEditText;

                    // The else-if chain sets priority: hover beats selection, which beats text
                    // editing, which beats disabled. The ghost arrow shows as Disabled only while
                    // an end point is dragged.
                    if (stateNone != null && item == stateNone.MouseOverItem)
                    {
                        state = CanvasItem.RenderState.Hover;
                    }
                    else if (stateArrows != null && item == stateArrows.Arrow)
                    {
                        state = CanvasItem.RenderState.Selected;
                    }
                    else if (stateEditText != null && item == stateEditText.MouseDownItem)
                    {
                        state = CanvasItem.RenderState.Editing;
                    }
                    else if (item.Disabled || (stateArrows != null && item == stateArrows.GhostArrow && State.In(States.StateInformation.States.DragSinkPoint, States.StateInformation.States.DragTargetPoint)))
                    {
                        state = CanvasItem.RenderState.Disabled;
                    }

                    // if we're dragging in a connectable item, change color of the arrow to mark the drop location
                    StateDragBoundedItems stateDraggingBoundedItems = CurrentState as StateDragBoundedItems;
                    if (stateDraggingBoundedItems != null)
                    {
                        ConnectableItem conn = stateDraggingBoundedItems.MainDraggedItem as ConnectableItem;
                        // Targeted overrides the states above when the dragged connectable item is
                        // still unconnected and can be inserted into this arrow, marking where a
                        // drop would split it.
                        if (conn != null &&
                            item == stateDraggingBoundedItems.InsertArrow &&
                            conn.CanSplitArrow(item) && !conn.Connections.Any())
                        {
                            state = CanvasItem.RenderState.Targeted;
                        }
                    }
                }

                // When a selector is set, the adornment is chosen again on every paint, so changes
                // show without any further call.
                if (ArrowAdornmentSelector != null)
                    item.Adornment = ArrowAdornmentSelector.Invoke(item);

                item.Render(g, state, renderAsImage);

                foreach (ArrowAttachmentItem at in item.Attachments)
                {
                    CanvasItem.RenderState atState = CanvasItem.RenderState.Default;

                    // Hover on attachments is checked outside the renderAsImage guard and only
                    // while the state is None, where CurrentState is expected to be a StateNone.
                    if (State == States.StateInformation.States.None && at == ((StateNone)CurrentState).MouseOverItem)
                    {
                        atState = CanvasItem.RenderState.Hover;
                    }

                    // Attachments are hidden in navigation mode, but their parent arrow is still
                    // drawn.
                    if (!inNavigationMode)
                    {
                        at.Render(g, atState, renderAsImage);
                    }
                }
            }
            // BOUNDED ITEMS
            foreach (var item in items.OfType<BoundedItem>().Reverse())
            {
                CanvasItem.RenderState state = CanvasItem.RenderState.Default;

                // Adornments are refreshed before culling, so off-screen items are updated as
                // well.
                if (BoundedItemAdornmentSelector != null)
                    item.Adornments = BoundedItemAdornmentSelector.Invoke(item);

                if (!renderAsImage)
                {
                    // Off-screen items are skipped only on screen. Image rendering draws every
                    // item.
                    if (!IsItemWithinView(item))
                        continue;
                    var stateNone = CurrentState as StateNone;
                    var stateDragCoordinateSystem = CurrentState as StateDragCoordinateSystem;
                    var rubberBand = CurrentState as StateRubberband;
                    StateDragBoundedItems stateDraggingBoundedItems = CurrentState as StateDragBoundedItems;
                    StateEditText stateEditText = CurrentState as StateEditText;
                    StateWithArrowsAndTarget stateArrows = CurrentState as StateWithArrowsAndTarget;
                    StateResize resizingItem = CurrentState as StateResize;

                    if (stateEditText != null && item == stateEditText.Item)
                    {
                        state = CanvasItem.RenderState.Editing;
                    }
                    else if ((stateNone != null || stateDragCoordinateSystem != null || rubberBand != null) && IsItemSelected(item) || stateDraggingBoundedItems != null && IsItemSelected(item))
                    {
                        state = CanvasItem.RenderState.Selected;
                    }
                    else if (stateNone != null && item == stateNone.MouseOverItem)
                    {
                        state = CanvasItem.RenderState.Hover;
                    }
                    else if (stateArrows != null && item == stateArrows.Target)
                    {
                        state = CanvasItem.RenderState.Targeted;
                    }
                    else if (resizingItem != null)
                    {
                        state = CanvasItem.RenderState.Resizing;
                    }
                    else if (item.Disabled)
                    {
                        state = CanvasItem.RenderState.Disabled;
                    }
                    // Text labels are hidden in navigation mode, but their adornments are still
                    // drawn below.
                    if (!(item is TextLabelItem) || !inNavigationMode)
                    {
                        item.Render(g, state, false);
                    }
                }
                else
                {
                    item.Render(g, state, renderAsImage);
                }

                // Adornments use the same state as their item and are drawn right after it, so
                // they stay on top of it.
                if (item.Adornments != null)
                    foreach (var adornment in item.Adornments)
                        adornment.Render(item, g, state);
            }

            // Show anchor points if arrow is selected/drawing arrow
            if (!renderAsImage && (CurrentState is StateWithArrows || CurrentState is StateNone))
            {
                if (IsEditable)
                {
                    var stateNone = CurrentState as StateNone;
                    if (stateNone != null)
                    {
                        // Hovering a resizable item shows its resize handles.
                        bool isResizableHover = stateNone.MouseOverItem is ResizableItem;
                        if (isResizableHover)
                        {
                            ((ResizableItem)stateNone.MouseOverItem).RenderResizePoints(g);
                        }

                        // if mouse is over an arrow, show the text markers
                        var arr = stateNone.MouseOverItem as ArrowItem;
                        if (arr != null)
                        {
                            arr.RenderMarkers(g, CanvasItem.RenderState.Hover);
                        }
                    }
                    else if (!State.In(States.StateInformation.States.AddArrow, States.StateInformation.States.DragSinkPoint, States.StateInformation.States.DragTargetPoint))
                    {
                        ((StateWithArrows)CurrentState).Arrow.RenderMarkers(g, CanvasItem.RenderState.Selected);
                    }
                }
            }
            // Only swimlane items are gated by EnableSwimlanes. The swimlane background above is
            // always rendered.
            if (EnableSwimlanes)
            {
                SwimlaneContainer.RenderItems(g, renderAsImage, IsEditable, ViewScale, Height);
            }
            if (EnableCloseButton)
            {
                if (closeButton == null)
                {
                    // The close button is created lazily on the first paint that needs it.
                    closeButton = new CloseButton();
                }
                closeButton.DrawCloseButton(g, renderAsImage, ViewScale);
            }

            DrawVerticalScrollIndicator(g);
            DrawHorizontalScrollIndicator(g);
            // Scroll indicators and zoomed-out text show for one paint only. The flags are cleared
            // here, so whatever sets them must set them again to keep them visible.
            drawScrollIndicators = false;

            DrawZoomedOutItemText(g);
            renderTextForZoomedOutItem = false;

            if (ShowDebug && !renderAsImage)
            {
                // draw connectable item debug outlines
                using (Pen pen = new Pen(Color.DarkGray))
                {
                    // Outlines are drawn with the snap distance, which shows the area where arrows
                    // snap to each connectable item.
                    foreach (var item in items.Where(i => i is ConnectableItem).Cast<ConnectableItem>())
                    {
                        g.DrawPath(pen, item.Outline.CreateOutline(SNAP_DISTANCE));
                    }
                }

                using (Pen pen = new Pen(Color.Magenta))
                {
                    // Magenta marks the current mouse location and yellow marks the mouse-down
                    // point, both moved into workspace coordinates by the view offset.
                    g.DrawEllipse(
                        pen,
                        new Rectangle(
                            (int)(CurrentState.MouseLocation.X + ViewLeft - 5),
                            (int)(CurrentState.MouseLocation.Y + ViewTop - 5),
                            10, 10)
                    );
                }

                using (Pen pen = new Pen(Color.Yellow))
                {
                    g.DrawEllipse(
                        pen,
                        new Rectangle(
                            (int)(MouseDownPoint.X + ViewLeft - 5),
                            (int)(MouseDownPoint.Y + ViewTop - 5),
                            10, 10)
                    );
                }

                using (Pen pen = new Pen(Color.Blue))
                {
                    // The blue cross marks the centre of the visible area in workspace
                    // coordinates.
                    float xCenter = Size.Width / 2 + ViewLeft;
                    float yCenter = Size.Height / 2 + ViewTop;

                    g.DrawEllipse(pen, xCenter - 5, yCenter - 5, 10, 10);
                    g.DrawLine(pen, xCenter - 10, yCenter, xCenter + 10, yCenter);
                    g.DrawLine(pen, xCenter, yCenter - 10, xCenter, yCenter + 10);
                }

                // Dividing by the view scale keeps the debug text at 8 units on screen at any
                // zoom.
                Font debugFont = new Font(FontFamily.GenericSansSerif, 8 / ViewScale, FontStyle.Regular);
                using (var textBrush = new SolidBrush(Color.Gray))
                {
                    // Each line is placed 15 screen pixels below the previous one, and its screen
                    // position is converted to workspace coordinates because the transform is
                    // still active.
                    g.DrawString($"State: {Enum.GetName(typeof(States.StateInformation.States), State)}", debugFont, textBrush, WorkspacePointAtScreenPoint(new Point(0, 0)));
                    g.DrawString($"Location: {CurrentWorkspaceMousePosition.X}, {CurrentWorkspaceMousePosition.Y}", debugFont, textBrush, WorkspacePointAtScreenPoint(new Point(0, 15)));
                    g.DrawString($"Screen location: {ViewLeft}, {ViewTop}", debugFont, textBrush, WorkspacePointAtScreenPoint(new Point(0, 30)));
                    g.DrawString($"Revision Manager Active: {RevisionManager.IsActive}", debugFont, textBrush, WorkspacePointAtScreenPoint(new Point(0, 45)));
                    g.DrawString($"Item count: {this.Count()}", debugFont, textBrush, WorkspacePointAtScreenPoint(new Point(0, 60)));
                    g.DrawString($"Ghost arrow: {CurrentState is StateWithArrows && ((StateWithArrows)CurrentState).GhostArrow != null}", debugFont, textBrush, WorkspacePointAtScreenPoint(new Point(0, 75)));
                    g.DrawString($"Scroll canvas: {outOfBoundsScrollTimer.Enabled}", debugFont, textBrush, WorkspacePointAtScreenPoint(new Point(0, 90)));
                }

                using (var textBrush = new SolidBrush(Color.White))
                {
                    foreach (var item in items)
                    {
                        if (item is ConnectableItem)
                        {
                            ConnectableItem ci = item as ConnectableItem;
                            // Connectable IDs sit above the item. Arrow IDs sit at the midpoint of
                            // the first segment, so an arrow needs at least two points. Labels and
                            // resizable items get their IDs below the shape.
                            g.DrawString($"Item ID: {item.Identity}", debugFont, textBrush, ci.Location.X, ci.Location.Y - ci.Height * 0.5f);
                        }
                        else if (item is ArrowItem)
                        {
                            ArrowItem ai = item as ArrowItem;
                            g.DrawString($"Item ID: {item.Identity}", debugFont, textBrush, ai.Points[0].X + (ai.Points[1].X - ai.Points[0].X) / 2, ai.Points[0].Y + (ai.Points[1].Y - ai.Points[0].Y) / 2);
                        }
                        else if (item is TextLabelItem)
                        {
                            TextLabelItem ti = item as TextLabelItem;
                            g.DrawString($"Item ID: {item.Identity}", debugFont, textBrush, ti.Location.X + ti.Width / 4, ti.Location.Y + ti.Height * 1.2f);
                        }
                        else if (item is ResizableItem)
                        {
                            ResizableItem ri = item as ResizableItem;
                            g.DrawString($"Item ID: {item.Identity}", debugFont, textBrush, ri.Location.X + ri.Width / 4, ri.Location.Y + ri.Height + 3.14f);
                        }
                    }
                }

                debugFont.Dispose();
            }

            // From here on, drawing uses raw screen pixels, so the menu, tooltip and overlay do
            // not scale or scroll with the workspace.
            g.ResetTransform();

            DrawActionMenu(g);
            DrawTooltip(g);
            if (ShowOverlay)
                RenderOverlay(g);
        }

        /// <summary>
        /// Draws a triangle pointing up at the bottom centre of the clip area, with a base 30 wide
        /// and a height of SNAP_DISTANCE, together with a translucent cover. When the child is
        /// covered, the cover is drawn after the triangle and dims it; otherwise it is drawn first
        /// and the triangle stays bright.
        /// </summary>
        private void RenderOverlay(Graphics g)
        {
            var overlayIsCovered = IsOverlayChildCoveredFunc != null && IsOverlayChildCoveredFunc.Invoke();

            if (!overlayIsCovered)
                RenderCover(g);

            using (GraphicsPath path = new GraphicsPath())
            {
                var point = g.VisibleClipBounds.BottomCenterPoint();

                path.AddLine(point.X, point.Y - SNAP_DISTANCE, point.X + 15, point.Y);
                path.AddLine(point.X, point.Y - SNAP_DISTANCE, point.X - 15, point.Y);
                path.AddLine(point.X - 15, point.Y, point.X + 15, point.Y);
                // The fill colour comes from a hex string through GetFromHex.
                using (SolidBrush pathBrush = new SolidBrush("#ddeeed".GetFromHex()))
                {
                    g.FillPath(pathBrush, path);
                }
            }

            if (overlayIsCovered)
                RenderCover(g);
        }

        private static void RenderCover(Graphics g)
        {
            // Growing the clip bounds by one unit on each side makes sure the fill reaches the
            // edges despite rounding.
            var r = g.VisibleClipBounds;
            r.Inflate(1, 1);
            using (SolidBrush overlayColor = new SolidBrush(Color.FromArgb(40, Color.Black)))
            {
                g.FillRectangle(overlayColor, r);
            }
        }

        /// <summary>
        /// When set and returning true, the overlay cover is drawn on top of the triangle instead
        /// of under it.
        /// </summary>
        public Func<bool> IsOverlayChildCoveredFunc { get; set; }
        public bool EnableSwimlanes { get; set; }

        /// <summary>
        /// Draws a callout box with the text of an item when zoomed out. It does nothing unless the
        /// flag is set and the text is non-empty. The box size is given in screen pixels and
        /// divided by the view scale, then grown by 4 on each side, so it keeps a fixed screen size
        /// at any zoom.
        /// </summary>
        private void DrawZoomedOutItemText(Graphics g)
        {
            if (!renderTextForZoomedOutItem)
                return;

            if (string.IsNullOrEmpty(zoomedOutText))
                return;

            using (Pen pen = new Pen(Color.GhostWhite, 2.0f))
            {
                var state = g.SmoothingMode;
                var bgRect = new RectangleF(zoomedOutTextLocation.X, zoomedOutTextLocation.Y, zoomedOutTextSize.Width / ViewScale, zoomedOutTextSize.Height / ViewScale);
                bgRect.Inflate(4, 4);
                // All three chevron points lie two thirds of the way across the box: the base on
                // the top edge, the tip 15 units above it, and a second base point 8 units to the
                // right.
                var chevPoint = new Point[]
                {
                     new Point((int)(bgRect.X + 2.0f * bgRect.Width / 3.0f), (int)bgRect.Y),
                     new Point((int)(bgRect.X + 2.0f * bgRect.Width / 3.0f), (int)bgRect.Y - 15),
                     new Point((int)(bgRect.X + 2.0f * bgRect.Width / 3.0f) + 8, (int)bgRect.Y)
                };

                using (SolidBrush bg = new SolidBrush(Color.DarkSlateGray))
                {
                    g.FillRoundRectangle(bg, pen, bgRect.X, bgRect.Y, bgRect.Width, bgRect.Height, 10);
                }

                // Dropping the last point draws only the line from the base to the tip, which is
                // the left edge of the chevron.
                g.DrawLines(pen, Enumerable.Reverse(chevPoint).Skip(1).Reverse().ToArray());
                // Both base points are moved down by 2, so the filled triangle overlaps the box's
                // outline and covers it where they join.
                chevPoint[0].Y = chevPoint[0].Y += 2;
                chevPoint[2].Y = chevPoint[2].Y += 2;
                using (SolidBrush chevb = new SolidBrush(Color.DarkSlateGray))
                {
                    g.FillPolygon(chevb, chevPoint);
                }


                var points = new[]
                {
                    new Point((int)bgRect.X + 4, (int)bgRect.Y + 4)
                };

                // The text position is converted from world to device coordinates, because the
                // text is drawn with TextRenderer at its unscaled pixel size.
                g.TransformPoints(CoordinateSpace.Device, CoordinateSpace.World, points);

                var r = new Rectangle(points[0], new Size((int)zoomedOutTextSize.Width, (int)zoomedOutTextSize.Height));
                TextRenderer.DrawText(g, zoomedOutText, zoomedOutTextFont, r, Color.GhostWhite, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
                // Restores the smoothing mode saved above. The rounded-rectangle helper may change
                // it.
                g.SmoothingMode = state;
            }
        }

        /// <summary>
        /// Draws a bar along the bottom edge showing which part of the scrollable range from
        /// scrollMinX to scrollMaxX is in view. It does nothing unless the flag is set. The factor
        /// maps that range onto the control width, and the offset moves scrollMinX to the left
        /// edge. The bar runs from ViewLeft to ViewLeft plus Width, inset by the half thickness at
        /// each end, and sits 5 screen pixels above the bottom.
        /// </summary>
        private void DrawVerticalScrollIndicator(Graphics g)
        {
            if (!drawScrollIndicators)
                return;
            // Dividing by the view scale makes the pen 5 pixels wide on screen once the scale
            // transform is applied. For example, at scale 2 it is 2.5 workspace units.
            float halfLineThickness = 5.0f / ViewScale;
            var scale = Width / (scrollMaxX - scrollMinX);
            var offset = (int)Math.Abs(scrollMinX * scale);
            var scrollBarStartPoint = new Point(offset + (int)(ViewLeft * scale + halfLineThickness), (int)(Height - halfLineThickness * ViewScale));
            var scrollBarEndPoint = new Point(offset + (int)((ViewLeft + Width) * scale - halfLineThickness), (int)(Height - halfLineThickness * ViewScale));
            var pen = new Pen(Color.FromArgb(128, Color.White), halfLineThickness)
            {
                StartCap = LineCap.Round,
                EndCap = LineCap.Round
            };
            // The end points are computed in screen pixels and converted to workspace coordinates,
            // because the world transform is still active.
            g.DrawLine(pen, WorkspacePointAtScreenPoint(scrollBarStartPoint), WorkspacePointAtScreenPoint(scrollBarEndPoint));
            pen.Dispose();
        }

    }

}
