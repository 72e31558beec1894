/*
 * Gives canvas items four edge-midpoint anchors and links them into a graph of ArrowItem
 * connections supplied by CanvasItems. Connections, InboundConnections and OutboundConnections are
 * the single source for neighbour queries, graph walks, connection-rule checks and arrow
 * re-routing, and they are empty while CanvasItems is null. Moving or resizing the item refreshes
 * the endpoints of attached arrows before the base handlers run. The virtual Accepts* hooks feed
 * CanAdd*Connection, CanSplitArrow and the upstream walk. IntersectionT.GetLastIntersection
 * separately finds where an arrow's polyline last crosses a swimlane's bottom line.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Designer.Canvas.Items
{
    public class ConnectableItem : BoundedItem
    {
        /// <summary>
        /// Midpoint of the left edge; e.g. Location (10, 20) and Size 100 x 40 give (10, 40). All
        /// four anchors are recomputed from Location and Size on every read.
        /// </summary>
        public PointF LeftConnectionPoint 
        {
            get 
            {
                return new PointF(Location.X, Location.Y + Size.Height / 2);
            }
        }

        public PointF TopConnectionPoint
        {
            get 
            {
                return new PointF(Location.X + Size.Width / 2, Location.Y);
            }
        }

        public PointF RightConnectionPoint 
        {
            get 
            {
                return new PointF(Location.X + Size.Width, Location.Y + Size.Height / 2);
            }
        }

        public PointF BottomConnectionPoint
        {
            get
            {
                return new PointF(Location.X + Size.Width/2, Location.Y + Size.Height);
            }
        }

        /// <summary>
        /// Lazily yields the anchors in the same order as the ConnectionEdge values: Left, Top,
        /// Right, Bottom.
        /// </summary>
        public IEnumerable<PointF> AllConnectionPoints
        {
            get
            {
                yield return LeftConnectionPoint;
                yield return TopConnectionPoint;
                yield return RightConnectionPoint;
                yield return BottomConnectionPoint;
            }
        }

        /// <summary>
        /// Looked up through the canvas on each access; it is null without a Canvas or when the
        /// canvas has no label for this item.
        /// </summary>
        public TextLabelItem TextLabelItem => Canvas?.GetTextLabelOrNull(this);

        /// <summary>
        /// Reads as empty without a label; writing then throws, even when a canvas exists but has
        /// no label for this item.
        /// </summary>
        public string TextLabelItemText
        {
            get
            {
                return TextLabelItem != null ? TextLabelItem.Text : string.Empty;
            }
            set
            {
                if (TextLabelItem == null)
                {
                    throw new InvalidOperationException("Cannot set the TextLabelItemText property because the item has not been added to a canvas");
                }
                TextLabelItem.Text = value;
            }
        }
        

        protected override void OnItemMoved(object sender, EventArgs args)
        {
            MoveArrows();
            base.OnItemMoved(sender, args);
        }

        protected override void OnItemResized(object sender, EventArgs args)
        {
            MoveArrows();
            base.OnItemResized(sender, args);
        }

        public enum ConnectionEdge
        {
            Left,
            Top,
            Right,
            Bottom
        }

        /// <summary>
        /// Picks an edge by the angle from Center to the point, split into four 90-degree sectors.
        /// Y grows downward, so negative angles lie above the centre: with Center (50, 50), the
        /// point (50, 0) gives atan2(-50, 0) = -π/2 and so Top, and (0, 50) gives π and falls
        /// through to Left. Exact diagonals go to the sector starting there, e.g. -π/4 gives Right
        /// and 3π/4 gives Left.
        /// </summary>
        public ConnectionEdge GetNearestEdge(PointF point)
        {
            double angle = Math.Atan2(point.Y - Center.Y, point.X - Center.X);
            if (angle >= -3 * Math.PI/4 && angle < Math.PI / -4)
                return ConnectionEdge.Top;
            if (angle >= Math.PI / -4 && angle < Math.PI / 4)
                return ConnectionEdge.Right;
            if (angle >= Math.PI / 4 && angle < 3 * Math.PI / 4)
                return ConnectionEdge.Bottom;

            return ConnectionEdge.Left;
        }

        public PointF GetConnectionPoint(ConnectionEdge edge)
        {
            switch (edge)
            {
                case ConnectionEdge.Left:
                    return LeftConnectionPoint;

                case ConnectionEdge.Top:
                    return TopConnectionPoint;

                case ConnectionEdge.Right:
                    return RightConnectionPoint;

                case ConnectionEdge.Bottom:
                    return BottomConnectionPoint;

                default:
                    throw new ArgumentException();
            }
        }

        /// <summary>
        /// An item can be inserted into the middle of an arrow only if it both receives and emits
        /// that arrow's runtime type.
        /// </summary>
        public bool CanSplitArrow(ArrowItem arrow)
        {
            return AcceptsIncomingConnections(arrow.GetType()) && AcceptsOutgoingConnections(arrow.GetType());
        }

        internal PointF GetNearestPoint(PointF point)
        {
            return GetConnectionPoint(GetNearestEdge(point));
        }

        /// <summary>
        /// Returns all items connected downstream via an edge of type T
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public IEnumerable<T> NextItems<T>()
        {
            return NextItems().OfType<T>();
        }

        /// <summary>
        /// Returns all items connected upstream via an edge of type T
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public IEnumerable<T> PreviousItems<T>()
        {
            return PreviousItems().OfType<T>();
        }

        /// <summary>
        /// Returns all items connected downstream
        /// </summary>
        /// <returns></returns>
        public IEnumerable<ConnectableItem> NextItems()
        {
            // Outgoing connections lead to the arrow's TargetItem; incoming ones, in
            // PreviousItems, lead back to its SinkItem, which is the upstream end.
            return Connections.Where(c => c.IsOutgoing).Select(c => c.Arrow.TargetItem);
        }

        /// <summary>
        /// Returns all items connected upstream
        /// </summary>
        /// <returns></returns>
        public IEnumerable<ConnectableItem> PreviousItems()
        {
            return Connections.Where(c => c.IsIncoming).Select(c => c.Arrow.SinkItem);
        }

        public IEnumerable<ConnectableItem> GetGuaranteedUpstreamItems<T>() where T : ArrowItem
        {
            List<T> edgesAlreadyExplored = new List<T>();
            return GetAllUpstreamItems<T>(edgesAlreadyExplored).Distinct();
        }

        /// <summary>
        /// Unlike the upstream variant, no Distinct is applied here, so an item reachable through
        /// several arrows appears several times.
        /// </summary>
        public IEnumerable<ConnectableItem> GetAllDownstreamItems<T>() where T : ArrowItem
        {
            List<T> edgesAlreadyExplored = new List<T>();
            return GetDownstreamItems( edgesAlreadyExplored);
        }

        /// <summary>
        /// Depth-first walk that yields this item first, then follows outbound arrows of type T.
        /// The explored list is shared by the whole walk and the Where filter runs lazily, so an
        /// arrow marked deeper in the recursion is skipped later and cycles end. For A→B, A→C and
        /// B→C the result is A, B, C, C, because A→C is still unexplored when the walk returns to
        /// A.
        /// </summary>
        private IEnumerable<ConnectableItem> GetDownstreamItems<T>(ICollection<T> edgesAlreadyExplored) where T : ArrowItem
        {
            yield return this;

            foreach (var connection in OutboundConnections.Where(c => c.Arrow is T && !edgesAlreadyExplored.Contains<ArrowItem>(c.Arrow)))
            {
                edgesAlreadyExplored.Add((T)connection.Arrow);
                if (connection.Arrow.TargetItem != null)
                {
                    foreach (var item in connection.Arrow.TargetItem.GetDownstreamItems(edgesAlreadyExplored))
                        yield return item;
                }
            }
        }

        /// <summary>
        /// Yields this item, then builds one lazy branch per unexplored inbound arrow of type T,
        /// each recursing from that arrow's SinkItem with the explored edges extended by the arrow
        /// through And. The explored set is per path rather than shared, so sibling branches may
        /// walk the same arrows again.
        /// </summary>
        private IEnumerable<ConnectableItem> GetAllUpstreamItems<T>(IEnumerable<ArrowItem> edgesAlreadyExplored) where T : ArrowItem
        {
            yield return this;

            var inlinks = (from connection in InboundConnections where connection.Arrow is T && !edgesAlreadyExplored.Contains(connection.Arrow) select connection.Arrow).ToList();
            var d = new List<IEnumerable<ConnectableItem>>();
            foreach (var inlink in inlinks)
            {
                d.Add(inlink.SinkItem.GetAllUpstreamItems<T>(edgesAlreadyExplored.And(inlink)));
            }

            // Keeps only branches that reach an item refusing incoming T arrows; the branches stay
            // lazy, so Any and Intersections each enumerate them.
            var cap = d.Where(l => l.Any(i => !i.AcceptsIncomingConnections(typeof(T))));

            foreach (var item in cap.Intersections())
            {
                yield return item;
            }
        }

        public class Connection
        {
            public ArrowItem Arrow { get; set; }

            public ConnectableItem TargetItem => Arrow.TargetItem;

            public Type Type => Arrow.GetType();

            public Swimlanes.Swimlane TargetSwimlane => TargetItem.ParentSwimlane;

            public Swimlanes.Swimlane SourceSwimlane => Arrow.SinkItem.ParentSwimlane;


            
            public bool IsOutgoing { get; set; }
            /// <summary>
            /// Stored only as the negation of IsOutgoing, so setting either flag sets the other.
            /// </summary>
            public bool IsIncoming
            {
                get
                {
                    return !IsOutgoing;
                }
                set
                {
                    IsOutgoing = !value;
                }
            }
        }

        public IEnumerable<Connection> InboundConnections
        {
            get
            {
                if (CanvasItems == null)
                    return Enumerable.Empty<Connection>();
                return CanvasItems.InboundConnections(this);
            }
        }

        public IEnumerable<Connection> OutboundConnections
        {
            get
            {
                if (CanvasItems == null)
                    return Enumerable.Empty<Connection>();
                return CanvasItems.OutboundConnections(this);
            }
        }
        public IEnumerable<Connection> Connections
        {
            get
            {
                return CanvasItems != null ? CanvasItems.Connections(this) : Enumerable.Empty<Connection>();
            }
        }

        public IEnumerable<ArrowItem> ConnectedArrows
        {
            get { return Connections.Select(c => c.Arrow); }
        }
        
        /// <summary>
        /// Each attached arrow gets the end at this item refreshed; an arrow without joints also
        /// gets its far end refreshed on the other item, while arrows with joints keep their far
        /// end. MoveSinkArrow and MoveTargetArrow refresh every matching arrow on the item they run
        /// on, so an item with several arrows repeats some refreshes.
        /// </summary>
        private void MoveArrows()
        {
            // We always move the end points of the arrows (unless there are joints)
            foreach (var outboundArrow in (from c in Connections where c.IsOutgoing select c))
            {
                outboundArrow.Arrow.SinkItem.MoveSinkArrow();
                if (!outboundArrow.Arrow.HasJoints)
                {
                    outboundArrow.Arrow.TargetItem?.MoveTargetArrow();
                }
            }

            foreach (var inboundArrow in (from c in Connections where c.IsIncoming select c))
            {
                inboundArrow.Arrow.TargetItem.MoveTargetArrow();
                if (!inboundArrow.Arrow.HasJoints)
                {
                    inboundArrow.Arrow.SinkItem?.MoveSinkArrow();
                }
            }
        }

        /// <summary>
        /// Filters all connections by SinkItem identity rather than by direction, so every arrow
        /// starting at this item is refreshed.
        /// </summary>
        private void MoveSinkArrow()
        {
            // Only update the end point of the arrow(s) that are connected with us
            var downstreamArrows = from c in Connections where c.Arrow.SinkItem == this select c;
            foreach (var outboundArrow in downstreamArrows)
            {
                outboundArrow.Arrow.RefreshSinkPoint();
            }
        }

        private void MoveTargetArrow()
        {
            // Only update the end point of the arrow(s) that are connected with us
            var upstreamArrows = from c in Connections where c.Arrow.TargetItem == this select c;
            foreach(var inboundArrow in upstreamArrows)
            {
                inboundArrow.Arrow.RefreshTargetPoint();
            }
        }

        public bool CanAddOutgoingConnection<T>() where T : ArrowItem
        {
            return CanAddOutgoingConnection<T>(null);
        }

        /// <summary>
        /// Uses the arrow's runtime type when given, else T. Without multiple-connection support,
        /// only an existing outbound arrow of exactly that type blocks the add; a subclass or base
        /// class arrow does not count.
        /// </summary>
        public bool CanAddOutgoingConnection<T>(ArrowItem arrow) where T : ArrowItem
        {
            var type = arrow?.GetType() ?? typeof(T);
            return AcceptsOutgoingConnections(type) && 
                (AcceptsMultipleOutgoingConnections(type) || OutboundConnections.All(c => c.Arrow.GetType() != type));
        }

        public bool CanAddIncomingConnection<T>(ArrowItem arrow) where T : ArrowItem
        {
            var type = arrow?.GetType() ?? typeof(T);
            return AcceptsIncomingConnections(type) &&
                (AcceptsMultipleIncomingConnections(type) || InboundConnections.All(c => c.Arrow.GetType() != type));
        }


        /// <summary>
        /// Every Accepts* hook returns true here; subclasses narrow the rules checked by
        /// CanAdd*Connection, CanSplitArrow and the upstream walk.
        /// </summary>
        public virtual bool AcceptsMultipleOutgoingConnections(Type arrowType)
        {
            return true;
        }
        public virtual bool AcceptsMultipleIncomingConnections(Type arrowType)
        {
            return true;
        }

        public virtual bool AcceptsOutgoingConnections(Type arrowType)
        {
            return true;
        }

        public virtual bool AcceptsIncomingConnections(Type arrowType)
        {
            return true;
        }
    }

    public class Intersection
    {
        public ArrowItem IntersectedArrow { get; private set; }
        public PointF IntersectionPoint;

        public Intersection(ArrowItem a_mergedArrow)
        {
            IntersectedArrow = a_mergedArrow;
        }
    }

    public class IntersectionT<T> 
    {
        public T IntersectedObject { get; private set; }
        public PointF IntersectionPoint { get; private set; }

        /// <summary>
        /// Tests each segment of the arrow's polyline against a horizontal line at each swimlane's
        /// EndY, spanning int.MinValue to int.MaxValue in X. Each hit overwrites the previous one,
        /// so the result comes from the last segment with a hit. Returns null when nothing is
        /// crossed, including for arrows with fewer than two points. The result is typed as
        /// IntersectionT of SwimlaneSplitter whatever T is.
        /// </summary>
        public static IntersectionT<Swimlanes.SwimlaneSplitter> GetLastIntersection(ArrowItem arrow, IEnumerable<Swimlanes.Swimlane> swimlanes)
        {
            PointF lastIntersectionPoint = new PointF();
            PointF intersection = new PointF();
            Swimlanes.Swimlane swimlane = null;

            for (int i = 0; i < arrow.Points.Count - 1; i++)
            {
                // Both points have X = 0, so lanes are ordered only by how far their EndY lies
                // from the first point's Y; among lanes crossed by one segment, the farthest wins.
                foreach (Swimlanes.Swimlane swl in swimlanes.OrderBy(x => Geometry.GetDistance2(new PointF(0, arrow.Points[0].Y), new PointF(0, x.EndY))))
                {
                    var result = Geometry.Intersects(arrow.Points[i], arrow.Points[i + 1], new PointF(int.MinValue, swl.EndY), new PointF(int.MaxValue, swl.EndY), ref intersection);

                    if (result)
                    {
                        lastIntersectionPoint = intersection;
                        swimlane = swl;
                    }
                }
            }

            if (swimlane == null)
                return null;

            return new IntersectionT<Swimlanes.SwimlaneSplitter> { IntersectedObject = swimlane.Splitter, IntersectionPoint = lastIntersectionPoint };
        }

    }
}
