/*
 * Implements an abstract canvas connector drawn as a polyline through an ordered list of points.
 * The first point attaches to a sink item, the last to a target item, and any points in between
 * are editable joints. Every edit to the nested point collection swaps in a new monitored array.
 * When the array reports a change, the collection clears the cached GraphicsPath through
 * CalculatePath, raises PathChanged and recomputes the bounding box used for hit testing. Screen
 * and PDF rendering cut gaps at crossing points reported by Intersections, draw those gaps as
 * arcs, and fill dots at merge points. Hit tests record the point and segment under the cursor,
 * and the editing methods use those indices to insert or remove joints while re-anchoring the end
 * points on their connected items.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using ElbeRix.Flow.Designer.Canvas.Monitoring;
using PdfSharp.Drawing;

namespace ElbeRix.Flow.Designer.Canvas.Items
{
    /// <summary>
    /// Point 0 is always the sink end and the last point the target end, so most index arithmetic
    /// below assumes at least two points.
    /// </summary>
    public abstract class ArrowItem : CanvasItem
    {
        /// <summary>
        /// Item at the start of the arrow. It is set by the SinkItem setter or resolved from the
        /// monitored identity when that value changes outside the setter.
        /// </summary>
        private ConnectableItem sinkItem;
        private ConnectableItem targetItem;
        /// <summary>
        /// Lazily built straight-line path through Points. Null means it is rebuilt on the next
        /// read of Path, and CalculatePath resets it to null.
        /// </summary>
        private GraphicsPath path;
        private readonly MonitoredProperty<string> monitoredText;
        /// <summary>
        /// Identities of the end items are kept as monitored strings. When these values change from
        /// outside the setters, the ValueChanged handlers look the items up again on the canvas.
        /// </summary>
        private readonly MonitoredProperty<string> monitoredSinkItemIdentity;
        private readonly MonitoredProperty<string> monitoredTargetItemIdentity;
        private Font font;

        public const float MinimumDistanceBetweenJumps = 20;
        public const float MinimumDistanceFromEndToJump = 30;

        public abstract Pen Pen { get; }
        public abstract bool CanConnectToType<T>() where T : CanvasItem;

        /// <summary>
        /// Cached result of UpdateTextSize; it stays 0x0 while there is no text or font.
        /// </summary>
        private Size textSize = new Size(0, 0);
        /// <summary>
        /// Colours looked up by GetPenColor; a state missing from this map is drawn in black.
        /// </summary>
        public Dictionary<RenderState, Color> RenderStatePenColors { get; set; } = new Dictionary<RenderState, Color>();
        public Dictionary<RenderState, Color> RenderStateHighlightPenColors { get; set; } = new Dictionary<RenderState, Color>();

        protected ArrowItem()
        {
            // Points must exist before anything else, because the end-point setters, hit tests and
            // bounding-box checks all read it.
            Points = new PointCollection(this);
            // A value of -1 means no point or segment is active; HitTest and AddJoint set real
            // indices.
            ActivePoint = -1;
            ActiveSegment = -1;
            // Font is assigned before monitoredText is created, so UpdateTextSize's null check on
            // monitoredText is what stops it reading Text here; textSize stays 0x0.
            Font = new Font(FontFamily.GenericSansSerif, 8, FontStyle.Regular);
            HitWidth = 15;
            SmallPointSize = 8;
            LargePointSize = 12;
            ArcRadius = 8;
            MergePointSize = 10;

            monitoredSinkItemIdentity = new MonitoredProperty<string>(this);
            monitoredTargetItemIdentity = new MonitoredProperty<string>(this);

            monitoredSinkItemIdentity.ValueChanged += monitoredSinkItemIdentity_ValueChanged;
            monitoredTargetItemIdentity.ValueChanged += monitoredTargetItemIdentity_ValueChanged;

            monitoredText = new MonitoredProperty<string>(this);

            // Supplies the ArcPoints (line crossings that get a jump arc) and MergePoints (filled
            // dots) used by both render paths.
            Intersections = new ArrowIntersections(this);

            Attachments = new List<ArrowAttachmentItem>();
        }

        internal ArrowIntersections Intersections { get; private set; }

        /// <summary>
        /// The setter appends when the list is empty, so the first assigned point always becomes
        /// Points[0].
        /// </summary>
        private PointF SinkPoint
        {
            get { return Points[0]; }
            set
            {
                if (Points.Count == 0)
                    Points.Add(value);
                else
                    Points[0] = value;
            }
        }
        /// <summary>
        /// The setter appends while fewer than two points exist. For example, Points = [s] and
        /// TargetPoint = t gives [s, t] instead of overwriting the sink.
        /// </summary>
        public PointF TargetPoint
        {
            get { return Points[Points.Count - 1]; }
            private set
            {
                if (Points.Count < 2)
                    Points.Add(value);
                else
                    Points[Points.Count - 1] = value;
            }
        }
        internal IEnumerable<ArrowItemAdornment> Adornment { get; set; }
        /// <summary>
        /// A non-null identity is looked up on the canvas and cast to ConnectableItem; null clears
        /// the reference. The identity itself is left as it is.
        /// </summary>
        protected virtual void monitoredTargetItemIdentity_ValueChanged(object sender, EventArgs e)
        {
            string identity = monitoredTargetItemIdentity.Value;

            if (identity != null)
            {
                targetItem = (ConnectableItem)Canvas.GetItemByIdentity(identity);
            }
            else
                targetItem = null;
        }

        /// <summary>
        /// Same lookup as for the target, except that an identity the canvas does not know
        /// (KeyNotFoundException) leaves the sink null instead of failing.
        /// </summary>
        protected virtual void monitoredSinkItemIdentity_ValueChanged(object sender, EventArgs e)
        {
            string identity = monitoredSinkItemIdentity.Value;

            if (identity != null)
            {
                try
                {
                    sinkItem = (ConnectableItem)Canvas.GetItemByIdentity(identity);
                }
                catch (KeyNotFoundException)
                {
                    sinkItem = null;
                }
            }
            else
                sinkItem = null;
        }

        /// <summary>
        /// Setting the text remeasures it immediately, so GetTextSize always reflects the current
        /// text and font.
        /// </summary>
        public string Text
        {
            get { return monitoredText.Value; }
            set
            {
                monitoredText.Value = value;
                UpdateTextSize();
            }
        }

        public virtual IList<ArrowAttachmentItem> Attachments { get; protected set; }
        #region properties
        /// <summary>
        /// Built only from straight segments, with no jump arcs. HitTest tests against this path,
        /// and it stays cached until the next point edit clears it.
        /// </summary>
        public virtual GraphicsPath Path
        {
            get
            {
                if (path == null)
                {
                    path = new GraphicsPath();
                    path.AddLines(Points.ToArray());
                }

                return path;
            }
        }
        public Font Font
        {
            get { return font; }
            set
            {
                font = value;
                UpdateTextSize();
            }
        }
        /// <summary>
        /// Reads and writes the width of the instance returned by the abstract Pen, so a change
        /// reaches every later use of that pen.
        /// </summary>
        public float PenWidth { get { return Pen.Width; } set { Pen.Width = value; } }
        public float HitWidth { get; set; }
        public float SmallPointSize { get; set; }
        public float LargePointSize { get; set; }
        public float ArcRadius { get; set; }
        public float MergePointSize { get; set; }
        public int ActivePoint { get; protected set; }
        public int ActiveSegment { get; protected set; }

        public PointCollection Points { get; private set; }

        public event EventHandler PathChanged;

        [Flags]
        public enum ValidationDirectionValues
        {
            None = 1,
            Downstream = 2,
            Upstream = 4
        }

        /// <summary>
        /// Returns None unless a derived class overrides it.
        /// </summary>
        public virtual ValidationDirectionValues ValidationDirections
        {
            get { return ValidationDirectionValues.None; }
        }

        /// <summary>
        /// Returns a copy of segments with two extra points inserted around each crossing that lies
        /// on a segment. This cuts a gap of about 2 * arcRadius that RenderLines later fills with
        /// an arc.
        /// </summary>
        private static PointF[] AddJumpPointsToLine(PointF[] segments, IEnumerable<PointF> intersections, float arcRadius, Pen pen, bool pdfRender)
        {
            // The output starts with the first point, and each pass appends the segment's end
            // point after its gap points, so original points keep their order.
            List<PointF> points = new List<PointF>() { segments[0] };

            int i = 0;
            while (i < segments.Count() - 1)
            {
                // Crossings are matched using the pen width as tolerance and sorted by distance
                // from the segment start, so gaps are inserted in travel order along the segment.
                foreach (var intersection in intersections.Where(intersection =>
                    IsWorkspacePointOnLine(segments[i], segments[i + 1], pen, intersection))
                    .Select(intersection => new { Intersection = intersection, Distance = Geometry.GetDistance(intersection, segments[i]) })
                    .OrderBy(intersection => Geometry.GetDistance(intersection.Intersection, segments[i])))
                {
                    float relativeSegmentAngle = Geometry.GetAngle(segments[i], segments[i + 1]);
                    float point1Distance, point2Distance;
                    // For PDF the gap is narrowed by half the pen width on each side. With
                    // arcRadius 8 and width 2, a crossing 40 units along gives gap points at 33
                    // and 47 instead of 32 and 48.
                    if (pdfRender)
                    {
                        point1Distance = intersection.Distance - arcRadius + pen.Width / 2f;
                        point2Distance = intersection.Distance + arcRadius - pen.Width / 2f;
                    }
                    else
                    {
                        point1Distance = intersection.Distance - arcRadius;
                        point2Distance = intersection.Distance + arcRadius;
                    }

                    var point1 = Geometry.CreateRelativePoint(segments[i], point1Distance, relativeSegmentAngle);
                    points.Add(point1);
                    // The second gap point lies point2Distance along the same direction from the
                    // segment start as the first.
                    var point2 = new PointF((float)Math.Cos(relativeSegmentAngle) * point2Distance + segments[i].X, (float)Math.Sin(relativeSegmentAngle) * point2Distance + segments[i].Y);
                    points.Add(point2);
                }
                points.Add(segments[i + 1]);
                i++;
            }

            return points.ToArray();
        }

        /// <summary>
        /// Joints are the interior points. With 4 points there are 2 joints, at indices 1 and 2;
        /// with exactly 2 points the count is 0.
        /// </summary>
        public int NumberOfJoints { get { return Points.Count - 2; } }
        public bool HasJoints { get { return NumberOfJoints > 0; } }
        public int FirstJointIndex { get { return 1; } }
        public int LastJointIndex { get { return Points.Count - 2; } }

        /// <summary>
        /// Side length of the arrowhead triangle drawn in RenderAsPdf.
        /// </summary>
        internal int ArrowLength { get { return 15; } }

        public ConnectableItem SinkItem
        {
            get
            {
                return sinkItem;
            }
            // The sink point is snapped to the item's nearest point toward Points[1], or toward
            // the item's own location when no second point exists yet.
            set
            {
                sinkItem = value;
                if (sinkItem != null)
                {
                    // Points[1] is read only when a second point exists; otherwise the item's own
                    // location is used.
                    SinkPoint = sinkItem.GetNearestPoint(Points.Count > 1 ? Points[1] : sinkItem.Location);

                    // Without a target item, the target point is placed on the sink item as well,
                    // so the arrow has two points to work with.
                    if (targetItem == null)
                        TargetPoint = SinkItem.GetNearestPoint(SinkItem.Location);

                    // With a target item, the last point is reassigned to itself. This leaves two
                    // or more points unchanged, but on a single-point list it appends a copy so
                    // both ends exist.
                    if (targetItem != null)
                        TargetPoint = Points[Points.Count - 1];

                    // The identity is stored without raising ValueChanged, so the handler does not
                    // look up and overwrite the reference just assigned.
                    monitoredSinkItemIdentity.SetValueWithoutRaisingEvent(sinkItem.Identity);
                }
                else
                    monitoredSinkItemIdentity.SetValueWithoutRaisingEvent(null);
            }
        }

        public ConnectableItem TargetItem
        {
            get
            {
                return targetItem;
            }
            // Assigning a target re-snaps the target point toward the second-to-last point; this
            // needs at least two points. Without joints, the sink is re-snapped as well, because
            // its nearest edge depends on the new target point.
            set
            {
                targetItem = value;
                if (targetItem != null)
                {
                    RefreshTargetPoint();
                    if (!HasJoints)
                        RefreshSinkPoint();
                    monitoredTargetItemIdentity.SetValueWithoutRaisingEvent(targetItem.Identity);
                }
                else
                    monitoredTargetItemIdentity.SetValueWithoutRaisingEvent(null);

            }
        }

        public IEnumerable<PointF> JointPoints
        {
            get
            {
                for (var i = FirstJointIndex; i <= LastJointIndex; i++)
                    yield return Points[i];
            }
        }

        /// <summary>
        /// Each ConnectorJoint is a live view by index, so reading or setting its Point goes
        /// straight to Points.
        /// </summary>
        public IEnumerable<ConnectorJoint> Joints
        {
            get
            {
                for (var i = FirstJointIndex; i <= LastJointIndex; i++)
                    yield return new ConnectorJoint(this, i);
            }
        }
        #endregion

        public void ClearJoints()
        {
            // Removes index 1 repeatedly until only the sink and target remain. Each removal
            // rebuilds the point array and clears the path.
            while (Points.Count > 2)
                Points.RemoveAt(1);
        }

        public ConnectorJoint GetJoint(int pointIndex)
        {
            // Only interior indices are accepted; the end points are not joints.
            if (pointIndex < FirstJointIndex || pointIndex > LastJointIndex)
                throw new ArgumentException("Index is not a valid joint index");

            return new ConnectorJoint(this, pointIndex);
        }

        /// <summary>
        /// Holds an arrow and a point index. The index is not updated when points are inserted or
        /// removed before it.
        /// </summary>
        public class ConnectorJoint
        {
            public ConnectorJoint(ArrowItem arrow, int jointIndex)
            {
                Arrow = arrow;
                JointIndex = jointIndex;
            }

            public ArrowItem Arrow { get; private set; }
            public int JointIndex { get; private set; }
            public PointF Point
            {
                get { return Arrow.Points[JointIndex]; }
                set { Arrow.Points[JointIndex] = value; }
            }
        }

        public override void RenderAsPdf(XGraphics g, RenderState state, bool printFriendly)
        {
            // Hidden arrows draw nothing, not even their attachments.
            if (state == RenderState.Hidden)
                return;

            // In print-friendly output every part of the arrow is black; otherwise the
            // default-state colour is used whatever state is passed.
            Color penColor = printFriendly ? Color.Black : GetPenColor(RenderState.Default);
            using (Pen pen = new Pen(penColor, PenWidth))
            {
                // Fresh pens are used for PDF, copying only the dash style from the shared Pen.
                pen.DashStyle = Pen.DashStyle;

                using (Pen arcPen = new Pen(penColor, PenWidth))
                {
                    PointF[] segments = Points.ToArray();
                    if (Intersections.ArcPoints.Count != 0)
                        segments = AddJumpPointsToLine(segments, Intersections.ArcPoints, ArcRadius, arcPen, true);

                    XGraphicsPath graphicsPath = new XGraphicsPath();

                    using (SolidBrush brush = new SolidBrush(penColor))
                        foreach (PointF point in Intersections.MergePoints)
                            g.DrawEllipse(brush, new RectangleF(point.X - MergePointSize / 2, point.Y - MergePointSize / 2, MergePointSize, MergePointSize));

                    // Both ends are pulled inward: the start moves 5 units along the first segment
                    // and the end moves 10 units back along the last, so the line stops short of
                    // the arrowhead tip.
                    var p1Angle = Geometry.GetAngle(segments[0], segments[1]);
                    segments[0] = Geometry.CreateRelativePoint(segments[0], 5, p1Angle);
                    var angle = Geometry.GetAngle(segments[segments.Length - 2], segments[segments.Length - 1]);
                    segments[segments.Length - 1] = Geometry.CreateRelativePoint(segments[segments.Length - 1], 10, (float)(angle + Math.PI));

                    // Each segment that contains an arc point gets a half-circle arc of ArcRadius
                    // centred on that point instead of a straight line. The gap segment made by
                    // AddJumpPointsToLine is the one holding the crossing.
                    for (int i = 0; i < segments.Count() - 1; i++)
                    {
                        bool arcDrawn = false;
                        foreach (PointF point in Intersections.ArcPoints)
                        {
                            if (IsWorkspacePointOnLine(segments[i], segments[i + 1], arcPen, point))
                            {
                                float degAngle = (float)Geometry.GetAngle(segments[i], segments[i + 1]) * 180f / (float)Math.PI;
                                graphicsPath.AddArc(point.X - ArcRadius, point.Y - ArcRadius, ArcRadius * 2, ArcRadius * 2, degAngle - 180, (degAngle - 180) + degAngle < 180 ? 180 : -180);
                                arcDrawn = true;
                            }
                        }
                        if (!arcDrawn)
                            graphicsPath.AddLine(segments[i], segments[i + 1]);
                    }

                    g.DrawPath(pen, graphicsPath);

                    // The tip is placed 10 units forward from the shortened end, which lands back
                    // on the original end point when the last segment runs straight. For example,
                    // an end at (100,0) with angle 0 gives the tip (100,0) and base corners near
                    // (75.9,-5.1) and (75.9,5.1).
                    angle = Geometry.GetAngle(segments[segments.Length - 2], segments[segments.Length - 1]);
                    var p1 = Geometry.CreateRelativePoint(segments[segments.Length - 1], 10, angle);
                    var p2 = Geometry.CreateRelativePoint(segments[segments.Length - 1], ArrowLength, (float)(angle + 200 * Math.PI / 180));
                    var p3 = Geometry.CreateRelativePoint(segments[segments.Length - 1], ArrowLength, (float)(angle + 160 * Math.PI / 180));
                    var arrowPoints = new PointF[] { p1, p2, p3 };

                    g.DrawPolygon(new XSolidBrush(penColor.ToXColor()), arrowPoints, XFillMode.Alternate);

                    if (Adornment != null)
                        foreach (var adorn in Adornment)
                            adorn.RenderAsPdf(this, g, printFriendly);
                }
            }

            // Attachments are drawn after the arrow and its adornments, with the same state and
            // print flag.
            foreach (var attachment in Attachments)
                attachment.RenderAsPdf(g, state, printFriendly);
        }

        /// <summary>
        /// Point list the screen renderer draws. The base class returns the raw points; an override
        /// can reshape the line without touching Points.
        /// </summary>
        public virtual PointF[] RenderLine()
        {
            return Points.ToArray();
        }

        /// <summary>
        /// A segment is drawn either as one or more arcs (when any arc point lies on it within the
        /// pen width) or as a straight line, never both.
        /// </summary>
        protected void RenderLines(PointF[] segments, GraphicsPath graphicsPath, Pen arcPen)
        {
            for (int i = 0; i < segments.Count() - 1; i++)
            {
                bool arcDrawn = false;
                foreach (PointF point in Intersections.ArcPoints)
                {
                    if (IsWorkspacePointOnLine(segments[i], segments[i + 1], arcPen, point))
                    {
                        float degAngle = Geometry.GetAngle(segments[i], segments[i + 1]) * 180f / (float)Math.PI;
                        graphicsPath.AddArc(point.X - ArcRadius, point.Y - ArcRadius, ArcRadius * 2, ArcRadius * 2, degAngle - 180, (degAngle - 180) + degAngle < 180 ? 180 : -180);
                        arcDrawn = true;
                    }
                }
                if (!arcDrawn)
                    graphicsPath.AddLine(segments[i], segments[i + 1]);
            }
        }


        public override void Render(Graphics g, RenderState state, bool renderAsImage)
        {
            // Disabled arrows are left out only when rendering to an image; on screen they still
            // draw.
            if (renderAsImage && Disabled)
                return;

            if (Points.MaxX < g.ClipBounds.Left
                || Points.MinX > g.ClipBounds.Right)
            {
                if (Points.MaxY < g.ClipBounds.Bottom
                    || Points.MinY > g.ClipBounds.Top)
                {
                    return;
                }
            }

            // The shared Pen from the derived class is recoloured in place, so it keeps the colour
            // of the last rendered state.
            Color penColor = GetPenColor(state);
            Pen arrowPen = Pen;
            arrowPen.Color = penColor;

            PointF[] segments = RenderLine();
            if (Intersections.ArcPoints.Count != 0)
                segments = AddJumpPointsToLine(segments, Intersections.ArcPoints, ArcRadius, arrowPen, false);

            GraphicsPath graphicsPath = new GraphicsPath();

            // Merge dots are filled before the line, so the line is drawn over them.
            using (SolidBrush brush = new SolidBrush(penColor))
                foreach (PointF point in Intersections.MergePoints)
                    g.FillEllipse(brush, new RectangleF(point.X - MergePointSize / 2, point.Y - MergePointSize / 2, MergePointSize, MergePointSize));

            RenderLines(segments, graphicsPath, arrowPen);

            // Adornments are layered in order: UnderLine ones, then the path, then AboveLine ones.
            // This method draws no arrowhead itself.
            if (Adornment != null)
            {
                var bottomLayerAdornments = Adornment.Where(adornment => adornment.RenderOrder == ArrowItemAdornment.AdornmentRenderOrder.UnderLine).ToList();
                if (bottomLayerAdornments.Any())
                    foreach (var adorn in bottomLayerAdornments)
                        adorn.Render(this, g, state);
            }

            g.DrawPath(arrowPen, graphicsPath);

            if (Adornment != null)
            {
                foreach (var adorn in Adornment.Where(adornment => adornment.RenderOrder == ArrowItemAdornment.AdornmentRenderOrder.AboveLine))
                    adorn.Render(this, g, state);
            }
        }

        /// <summary>
        /// Draws straight segments only, with no jumps, dots or adornments, scaled about the
        /// origin. With scale 0.1, (200,50) becomes (20,5).
        /// </summary>
        public override void RenderAsMiniature(Graphics g, float scale)
        {
            GraphicsPath graphicsPath = new GraphicsPath();
            Func<PointF, float, PointF> point2scaledPoint = (p, mul) => new PointF(p.X * mul, p.Y * mul);

            for (int i = 0; i < Points.Count - 1; i++)
                graphicsPath.AddLine(point2scaledPoint(Points[i], scale), point2scaledPoint(Points[i + 1], scale));

            g.DrawPath(Pens.Black, graphicsPath);
        }

        private static readonly Color NodeColor = Color.White;
        private static readonly Color NodeBorderColor = Color.Black;
        private static readonly Color HighlightNodeColor = Color.White;

        /// <summary>
        /// Markers appear only while hovered or selected and only on unlocked arrows. The active
        /// point gets LargePointSize instead of SmallPointSize; both fills are white. A size of 8
        /// draws a square from x-4 to x+4 around the point.
        /// </summary>
        public void RenderMarkers(Graphics g, RenderState state)
        {
            using (Pen borderPen = new Pen(NodeBorderColor, 1))
                if (state == RenderState.Hover || state == RenderState.Selected)
                    if (!LockedArrow)
                    {
                        PointF[] pointArray = Points.ToArray();
                        for (int i = 0; i < pointArray.Length; i++)
                        {
                            var pointSize = ActivePoint == i ? LargePointSize : SmallPointSize;
                            var brush = new SolidBrush(ActivePoint == i ? HighlightNodeColor : NodeColor);
                            g.FillRectangle(brush, pointArray[i].X - pointSize / 2, pointArray[i].Y - pointSize / 2, pointSize, pointSize);
                            g.DrawRectangle(borderPen, pointArray[i].X - pointSize / 2, pointArray[i].Y - pointSize / 2, pointSize, pointSize);
                            brush.Dispose();
                        }
                    }
        }

        public virtual bool LockedArrow => false;

        /// <summary>
        /// States without an entry in RenderStatePenColors fall back to black.
        /// </summary>
        public virtual Color GetPenColor(RenderState state)
        {
            if (!RenderStatePenColors.ContainsKey(state))
                return Color.Black;
            else
                return RenderStatePenColors[state];
        }

        public override bool HitTest(PointF point)
        {
            // Quick reject against the bounding box widened by twice HitWidth. With MinX 100 and
            // HitWidth 15, any X below 70 misses. An empty point list keeps an inverted box, so
            // every point misses.
            if (point.X < Points.MinX - HitWidth * 2
                || point.X > Points.MaxX + HitWidth * 2)
                return false;

            if (point.Y < Points.MinY - HitWidth * 2
                || point.Y > Points.MaxY + HitWidth * 2)
                return false;

            // The precise test strokes the cached straight Path with a HitWidth-wide round-joined
            // pen, so jump arcs do not affect hits.
            Pen hitPen = new Pen(Color.White, HitWidth) { LineJoin = LineJoin.Round };
            bool visible = Path.IsOutlineVisible(point, hitPen);
            hitPen.Dispose();

            // Only a hit updates ActivePoint and ActiveSegment; a miss leaves their previous
            // values in place.
            if (visible)
            {
                ActivePoint = JointHitTest(point);
                ActiveSegment = SegmentHitTest(point);
            }

            return visible;
        }

        /// <summary>
        /// Tests whether a point falls inside the stroke of one segment drawn with the given pen,
        /// so the pen width is the tolerance.
        /// </summary>
        protected static bool IsWorkspacePointOnLine(PointF linePoint1, PointF linePoint2, Pen pen, PointF point, Graphics g = null)
        {
            // Segments shorter than 0.01 on both axes count as no line and never match.
            if (Math.Abs(linePoint1.X - linePoint2.X) < 0.01 && Math.Abs(linePoint1.Y - linePoint2.Y) < 0.01)
                return false;

            using (GraphicsPath path = new GraphicsPath())
            {
                path.AddLine(linePoint1, linePoint2);
                bool result = path.IsOutlineVisible(point, pen);

                // When a Graphics is passed and the point matches, the widened outline is drawn
                // with a 1-pixel purple pen.
                if (g != null && result)
                {
                    path.Widen(pen);
                    using (Pen testPen = new Pen(Color.Purple, 1))
                        g.DrawPath(testPen, path);
                }

                return result;
            }
        }

        /// <summary>
        /// Tests a LargePointSize square around each point in order and returns the first match, so
        /// earlier points win where squares overlap; -1 means no point.
        /// </summary>
        public int JointHitTest(PointF point)
        {
            PointF[] pointArray = Points.ToArray();
            for (int i = 0; i < pointArray.Length; i++)
            {
                RectangleF testRect = new RectangleF(pointArray[i].X - LargePointSize / 2, pointArray[i].Y - LargePointSize / 2, LargePointSize, LargePointSize);
                if (testRect.Contains(point))
                    return i;
            }

            return -1;
        }

        public int SegmentHitTest(PointF point)
        {
            // Square caps extend each segment's hit area by HitWidth/2 past its ends. The first
            // matching segment index is returned, or -1.
            Pen hitPen = new Pen(Color.White, HitWidth) { EndCap = LineCap.Square, StartCap = LineCap.Square };
            PointF[] pointArray = Points.ToArray();

            for (int i = 0; i < pointArray.Length - 1; i++)
            {
                using (GraphicsPath path = new GraphicsPath())
                {
                    path.AddLine(pointArray[i], pointArray[i + 1]);
                    if (path.IsOutlineVisible(point, hitPen))
                    {
                        hitPen.Dispose();
                        return i;
                    }
                }
            }

            hitPen.Dispose();
            return -1;
        }

        /// <summary>
        /// Inserts the point itself (not projected onto the line) after the start of the first
        /// segment whose round-capped HitWidth stroke contains it, and makes it active. For
        /// example, [(0,0),(100,0)] with (50,3) becomes [(0,0),(50,3),(100,0)] and returns 1.
        /// </summary>
        internal int AddJoint(PointF point)
        {
            bool segmentFound = false;

            using (Pen pen = new Pen(Color.Black, HitWidth) { StartCap = LineCap.Round, EndCap = LineCap.Round })
            using (GraphicsPath testPath = new GraphicsPath())
            {
                for (int i = 0; i < Points.Count - 1; i++)
                {
                    testPath.AddLine(Points[i], Points[i + 1]);
                    if (testPath.IsOutlineVisible(point, pen))
                    {
                        ActivePoint = i + 1;
                        Points.Insert(ActivePoint, point);
                        segmentFound = true;
                        break;
                    }
                    else
                        testPath.Reset();
                }
            }

            // Reaching here means no segment matched, which CanAddJoint would have reported in
            // advance.
            if (!segmentFound)
                throw new ElbeRix.Framework.ProgrammerSanityException("Should call CanAddJoint(point) first");

            return ActivePoint;
        }

        /// <summary>
        /// Runs the same per-segment test as AddJoint without changing anything, so a true result
        /// guarantees AddJoint succeeds for that point.
        /// </summary>
        internal bool CanAddJoint(PointF point)
        {
            using (Pen pen = new Pen(Color.Black, HitWidth) { StartCap = LineCap.Round, EndCap = LineCap.Round })
            using (GraphicsPath testPath = new GraphicsPath())
            {
                for (int i = 0; i < Points.Count - 1; i++)
                {
                    testPath.AddLine(Points[i], Points[i + 1]);
                    if (testPath.IsOutlineVisible(point, pen))
                        return true;

                    testPath.Reset();
                }
            }

            return false;
        }

        /// <summary>
        /// Inserts just before the target point. The returned value is the target's new index; the
        /// new joint sits one below it. With 3 points, the joint lands at 2 and the call returns 3.
        /// </summary>
        internal int AppendJoint(PointF point)
        {
            Points.Insert(Points.Count - 1, point);
            return Points.Count - 1;
        }

        /// <summary>
        /// False while no point is active, since CanRemovePoint rejects -1.
        /// </summary>
        public bool CanRemoveActivePoint { get { return ActivePoint != -1 && CanRemovePoint(ActivePoint); } }

        public virtual bool CanAddPoint { get { return ActivePoint == -1; } }
        public virtual bool CanBeRemoved { get { return true; } }
        #region Editing
        /// <summary>
        /// Only interior points can be removed. With 4 points, indices 1 and 2 qualify.
        /// </summary>
        internal bool CanRemovePoint(int point)
        {
            return point > 0 && point < Points.Count - 1;
        }
        internal void SetSinkPoint(PointF point)
        {
            SinkPoint = point;
        }

        /// <summary>
        /// Snaps the sink to the connection point of the sink item's edge nearest Points[1]; at
        /// least two points must exist.
        /// </summary>
        internal void RefreshSinkPoint()
        {
            if (SinkItem != null)
                SinkPoint = SinkItem.GetConnectionPoint(SinkItem.GetNearestEdge(Points[1]));
        }

        public virtual void Changed()
        {

        }

        internal void SetTargetPoint(PointF point)
        {
            TargetPoint = point;
        }

        /// <summary>
        /// Snaps the target to the connection point of the edge nearest the second-to-last point.
        /// </summary>
        internal void RefreshTargetPoint()
        {
            if (TargetItem != null)
                TargetPoint = TargetItem.GetConnectionPoint(TargetItem.GetNearestEdge(Points[Points.Count - 2]));
        }

        /// <summary>
        /// With no active point (-1), RemovePoint rejects the index and nothing happens.
        /// </summary>
        internal void RemoveActiveJoint()
        {
            RemovePoint(ActivePoint);
        }

        #endregion

        internal Size GetTextSize()
        {
            return textSize;
        }

        /// <summary>
        /// Text is measured inside a 100x20 proposed box with end ellipsis. Before monitoredText
        /// exists, or without text or font, the size is 0x0.
        /// </summary>
        private void UpdateTextSize()
        {
            if (monitoredText != null && Text != null && Font != null)
                textSize = TextRenderer.MeasureText(Text, Font, new Size(100, 20), TextFormatFlags.EndEllipsis);
            else
                textSize = new Size(0, 0);
        }

        public bool IsTextHidden { get; set; }

        /// <summary>
        /// Offsets from the start point along the first segment's direction, by half the text width
        /// plus 15 on X and half the height plus 15 on Y. At angle 0, a 40x12 text is centred 35
        /// units right of Points[0].
        /// </summary>
        internal PointF GetTextCenterPoint()
        {
            var angle = Geometry.GetAngle(Points[0], Points[1]);
            var textSize = GetTextSize();
            return new PointF((float)Math.Cos(angle) * (textSize.Width / 2 + 15) + Points[0].X, (float)Math.Sin(angle) * (textSize.Height / 2 + 15) + Points[0].Y);
        }

        /// <summary>
        /// Same placement as the text centre, but sized by the attachment instead of the text.
        /// </summary>
        internal PointF GetAttachmentCenterPoint(SizeF attachmentSize)
        {
            float angle = Geometry.GetAngle(Points[0], Points[1]);
            return new PointF((float)Math.Cos(angle) * (attachmentSize.Width / 2 + 15) + Points[0].X, (float)Math.Sin(angle) * (attachmentSize.Height / 2 + 15) + Points[0].Y);
        }

        /// <summary>
        /// Uses a round-joined HitWidth pen through IsWorkspacePointOnLine, so zero-length segments
        /// are skipped and ends are not extended as they are in SegmentHitTest.
        /// </summary>
        internal int GetSegmentAtWorkspacePoint(PointF point)
        {
            using (Pen pen = new Pen(Color.White, HitWidth) { LineJoin = LineJoin.Round })
                for (int i = 0; i < Points.Count - 1; i++)
                    if (IsWorkspacePointOnLine(Points[i], Points[i + 1], pen, point))
                        return i;

            return -1;
        }


        /// <summary>
        /// Sum of segment lengths; for example, (0,0),(30,0),(30,40) gives 30 + 40 = 70. It is 0
        /// with fewer than two points.
        /// </summary>
        public float Length
        {
            get
            {
                float length = 0;
                for (int i = 0; i < Points.Count - 1; i++)
                    length += GetSegmentLength(i);

                return length;
            }
        }

        public int LastPoint
        {
            get
            {
                return Points.Count - 1;
            }
        }

        public virtual bool AutoAlign => true;

        /// <summary>
        /// Yields consecutive point pairs, so n points give n-1 segments and fewer than two points
        /// give none.
        /// </summary>
        public IEnumerable<Tuple<PointF, PointF>> GetSegments()
        {
            for (var i = 1; i < Points.Count; i++)
                yield return new Tuple<PointF, PointF>(Points[i - 1], Points[i]);
        }

        public float GetSegmentLength(int segment)
        {
            return Geometry.GetDistance(Points[segment], Points[segment + 1]);
        }

        public float GetSegmentAngle(int segment)
        {
            return Geometry.GetAngle(Points[segment], Points[segment + 1]);
        }

        /// <summary>
        /// Clears the cached path so the next Path read rebuilds it, then raises PathChanged with
        /// null event arguments. The point collection calls this after each edit.
        /// </summary>
        public void CalculatePath()
        {
            path = null;
            OnPathChanged(this, null);
        }

        public void RemoveFirstJoint()
        {
            // Unlike RemovePoint, this and RemoveLastJoint do not re-anchor the end points on
            // their items.
            if (HasJoints)
                Points.RemoveAt(1);
        }

        public void RemoveLastJoint()
        {
            if (HasJoints)
                Points.RemoveAt(LastJointIndex);
        }

        /// <summary>
        /// Before the point is removed, the adjacent end is re-snapped toward its new neighbour.
        /// With a single joint at index 1, the sink snaps toward Points[2] and then the target
        /// toward the already moved Points[0].
        /// </summary>
        internal void RemovePoint(int point)
        {
            if (!CanRemovePoint(point)) return;

            if (point == FirstJointIndex)
                if (SinkItem != null)
                    SinkPoint = SinkItem.GetNearestPoint(Points[FirstJointIndex + 1]);

            if (point == LastJointIndex)
                if (TargetItem != null)
                    TargetPoint = TargetItem.GetNearestPoint(Points[LastJointIndex - 1]);

            Points.RemoveAt(point);
            // ActivePoint is reset only when it is the removed index; an active index above it is
            // not shifted.
            if (point == ActivePoint)
                ActivePoint = -1;
        }

        /// <summary>
        /// Segment -1 (the miss value from hit tests) is treated as neither vertical nor
        /// horizontal; otherwise a 0.001 tolerance applies.
        /// </summary>
        public bool IsSegmentVertical(int segment)
        {
            if (segment == -1)
                return false;

            return Math.Abs(Points[segment].X - Points[segment + 1].X) < 0.001;
        }

        public bool IsSegmentHorizontal(int segment)
        {
            if (segment == -1)
                return false;

            return Math.Abs(Points[segment].Y - Points[segment + 1].Y) < 0.001;
        }

        public virtual ArrowItem Copy()
        {
            return Copy(false);
        }
        /// <summary>
        /// Builds a new instance of the runtime type through its parameterless constructor and
        /// copies only the points, one Add at a time.
        /// </summary>
        public virtual ArrowItem Copy(bool config)
        {
            ArrowItem copyArrow = (ArrowItem)Activator.CreateInstance(GetType());
            foreach (PointF point in Points)
                copyArrow.Points.Add(point);

            return copyArrow;
        }

        /// <summary>
        /// Removes the last joint while more than segment joints remain, re-anchoring the target
        /// each time. With 4 joints and segment 2, joints 4 and 3 go and 2 remain.
        /// </summary>
        public void RemoveJointsToTarget(int segment)
        {
            while (segment < NumberOfJoints)
            {
                if (!HasJoints)
                    break;

                RemovePoint(NumberOfJoints);
            }
        }

        /// <summary>
        /// Removes the first joint segment times, re-anchoring the sink each time and stopping
        /// early once no joints remain.
        /// </summary>
        public void RemoveJointsToSink(int segment)
        {
            for (int i = 0; i < segment; i++)
            {
                if (!HasJoints)
                    break;

                RemovePoint(1);
            }
        }

        public override string ToString()
        {
            return $"{GetType().Name}, Identity: {Identity}";
        }

        protected virtual void OnPathChanged(object sender, EventArgs args)
        {
            PathChanged?.Invoke(sender, args);
        }

        #region Point collection
        /// <summary>
        /// Every mutator copies the current array, edits the copy and assigns a new array to the
        /// monitored property. Readers holding the old array or enumerator therefore never see it
        /// change, and the monitor compares arrays element by element.
        /// </summary>
        public class PointCollection : ICollection<PointF>
        {
            private readonly MonitoredProperty<PointF[]> monitoredPointArray;
            /// <summary>
            /// A weak reference, so the collection does not keep its owner alive. Path invalidation
            /// is skipped once the owner is collected, and the owner is cast to ArrowItem.
            /// </summary>
            private readonly WeakReference parentConnectableItem;
            public PointCollection(IMonitoredObject parentItem)
            {
                parentConnectableItem = new WeakReference(parentItem);
                monitoredPointArray = new MonitoredProperty<PointF[]>(parentItem)
                {
                    ValuesDifferFunction = AreArraysDifferent,
                    Value = new PointF[0]
                };
                monitoredPointArray.ValueChanged += monitoredPointArray_ValueChanged;
                // An empty collection gets MinX/MinY = float.MaxValue and MaxX/MaxY =
                // float.MinValue, an inverted box that fails every range check in HitTest.
                RecalculateBoundingBox();
            }

            public float MinX { get; private set; }
            public float MaxX { get; private set; }
            public float MinY { get; private set; }
            public float MaxY { get; private set; }

            /// <summary>
            /// A change reported by the monitored array invalidates the owner's path and recomputes
            /// the bounding box.
            /// </summary>
            private void monitoredPointArray_ValueChanged(object sender, EventArgs e)
            {
                RecalculateParentBoundingBox();
                RecalculateBoundingBox();
            }

            private static bool AreArraysDifferent(PointF[] a1, PointF[] a2)
            {
                return !a1.SequenceEqual(a2);
            }

            private void RecalculateParentBoundingBox()
            {
                if (parentConnectableItem.IsAlive)
                {
                    ((ArrowItem)parentConnectableItem.Target).CalculatePath();
                }
            }

            private void RecalculateBoundingBox()
            {
                if (this.Any())
                {
                    MinX = this.Min(p => p.X);
                    MaxX = this.Max(p => p.X);
                    MinY = this.Min(p => p.Y);
                    MaxY = this.Max(p => p.Y);
                }
                else
                {
                    MinX = MinY = float.MaxValue;
                    MaxX = MaxY = float.MinValue;
                }
            }

            public PointF this[int index]
            {
                get
                {
                    return monitoredPointArray.Value[index];
                }
                // Builds a full copy with one element replaced; an index outside the array
                // produces an unchanged copy instead of throwing.
                set
                {
                    PointF[] pointArray = new PointF[monitoredPointArray.Value.Length];
                    for (int i = 0; i < pointArray.Length; i++)
                        pointArray[i] = i == index ? value : monitoredPointArray.Value[i];

                    monitoredPointArray.Value = pointArray;
                    RecalculateParentBoundingBox();
                }
            }

            public void Add(PointF item)
            {
                List<PointF> pointList = new List<PointF>(monitoredPointArray.Value);
                pointList.Add(item);

                monitoredPointArray.Value = pointList.ToArray();
                RecalculateParentBoundingBox();
            }

            public IEnumerator<PointF> GetEnumerator()
            {
                // Enumerates the array current at call time. Because edits replace the array,
                // adding or removing points during a foreach does not disturb it.
                return monitoredPointArray.Value.Cast<PointF>().GetEnumerator();
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            public void Clear()
            {
                monitoredPointArray.Value = new PointF[0];
                RecalculateParentBoundingBox();
            }

            public bool Contains(PointF item)
            {
                return monitoredPointArray.Value.Contains(item);
            }

            public void CopyTo(PointF[] array, int arrayIndex)
            {
                monitoredPointArray.Value.CopyTo(array, arrayIndex);
            }

            public int Count => monitoredPointArray.Value.Length;

            public bool IsReadOnly => false;

            public void Insert(int index, PointF point)
            {
                List<PointF> pointList = new List<PointF>(monitoredPointArray.Value);
                pointList.Insert(index, point);
                monitoredPointArray.Value = pointList.ToArray();
                RecalculateParentBoundingBox();
            }

            /// <summary>
            /// Removes only the first equal point. A new array is assigned even when nothing
            /// matched.
            /// </summary>
            public bool Remove(PointF item)
            {
                List<PointF> pointList = new List<PointF>(monitoredPointArray.Value);
                bool result = pointList.Remove(item);
                monitoredPointArray.Value = pointList.ToArray();
                RecalculateParentBoundingBox();
                return result;
            }

            public void RemoveAt(int index)
            {
                List<PointF> pointList = new List<PointF>(monitoredPointArray.Value);
                pointList.RemoveAt(index);
                monitoredPointArray.Value = pointList.ToArray();
                RecalculateParentBoundingBox();
            }

            /// <summary>
            /// A null range is ignored. The whole range is added with one array replacement, so the
            /// path is invalidated once for the batch.
            /// </summary>
            public void AddRange(IEnumerable<PointF> range)
            {
                if (range == null)
                    return;

                List<PointF> pointList = new List<PointF>(monitoredPointArray.Value);
                pointList.AddRange(range);
                monitoredPointArray.Value = pointList.ToArray();
                RecalculateParentBoundingBox();
            }
        }
        #endregion
    }
}
