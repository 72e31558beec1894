/*
 * Draws a sequence arrow as a quadratic Bézier curve once it has three control points, and
 * otherwise falls back to the base arrow's straight rendering. Each PathChanged event samples the
 * curve into a cached point array. RenderLine returns that array, and HitTest walks the same array
 * to find the pointer. Changed trims extra points so the curve keeps only its start, one control
 * point and its end, and CanAddPoint stops new points once three exist.
 */
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.Util;
using System;
using System.Drawing;
using System.Linq;

namespace ElbeRix.Flow.Designer.CanvasItems
{
    public class BezierSequenceArrow : SequenceArrow
    {
        /// <summary>
        /// Minimal 2D vector, used only for the angle test in HitTest.
        /// </summary>
        private class Vector
        {
            public float X { get; private set; }
            public float Y { get; private set; }
            public Vector(float x, float y)
            {
                X = x;
                Y = y;
            }
            public Vector(PointF a, PointF b) : this(b.X - a.X, b.Y - a.Y) { }
            public float Length() => (float)Math.Sqrt(X * X + Y * Y);
            /// <summary>
            /// A zero-length vector gives NaN components here, since both coordinates are divided
            /// by a zero length.
            /// </summary>
            public Vector Normalize() => new Vector(X / Length(), Y / Length());
            public float Dot(Vector otherVector) => X * otherVector.X + Y * otherVector.Y;
        }

        /// <summary>
        /// Cached sampled curve holding the start point, n interior samples and the end point; it
        /// is only assigned once three or more points exist.
        /// </summary>
        private PointF[] segments;

        public BezierSequenceArrow()
        {
            // Resamples on every path change, so the cache matches Points before the next
            // RenderLine call.
            PathChanged += (s, e) => Recalculate();
        }

        public void Recalculate()
        {
            if (Points.Count() > 2)
            {
                PointF p0 = Points[0];
                PointF p1 = Points[1];
                PointF p2 = Points[2];

                Vector p01 = new Vector(p0, p1);
                Vector p12 = new Vector(p1, p2);
                // One sample per 45 units of control-polygon length, capped at 60. For example,
                // legs of 300 and 150 give 450 / 45 = 10 samples, so the array holds 12 points. A
                // polygon shorter than 45 gives n = 0, leaving just the two end points.
                int n = Math.Min((int)((p01.Length() + p12.Length()) / 45), 60);
                segments = new PointF[2 + n];
                segments[0] = p0;
                for (int i = 0; i < n; i++)
                {
                    // t runs from 0 up to (n-1)/n and never reaches 1, so the end point is written
                    // separately below. The sample at i = 0 equals p0, so segments[1] repeats
                    // segments[0].
                    float t = (float)i / n;
                    // Quadratic Bézier formula: (1-t)² p0 + 2(1-t)t p1 + t² p2, applied to each
                    // coordinate.
                    float x = (1 - t) * (1 - t) * p0.X + 2 * (1 - t) * t * p1.X + t * t * p2.X;
                    float y = (1 - t) * (1 - t) * p0.Y + 2 * (1 - t) * t * p1.Y + t * t * p2.Y;
                    segments[i + 1] = new PointF(x, y);
                }
                // The last slot is pinned to p2, so the curve ends exactly on the end point.
                segments[segments.Count() - 1] = p2;
            }
        }

        /// <summary>
        /// A point may be added only while two or fewer exist, so editing never gives the curve
        /// more than three points.
        /// </summary>
        public override bool CanAddPoint => Points.Count() <= 2 && base.CanAddPoint;

        public override PointF[] RenderLine()
        {
            // With three or more points, the cached curve replaces the base polyline.
            if (Points.Count() > 2)
                return segments;
            return base.RenderLine();
        }

        public override ArrowItem Copy() => Copy(false);

        public override ArrowItem Copy(bool config)
        {
            // Caption text and swimlane switch settings carry over only when config is true, while
            // Tag is deep-cloned in both cases.
            var c = new BezierSequenceArrow();
            foreach (var point in Points)
                c.Points.Add(point);
  
            if(config)
            {
                c.SwimlaneSwitchConfigOrNull = SwimlaneSwitchConfigOrNull;
                c.Text = Text;
            }
  
            c.Tag = DeepClone.Clone<object>(Tag);
            return c;
        }

        public override bool HitTest(PointF point)
        {
            // The curve test runs only when the base test misses and the pointer lies inside the
            // bounding box of the control points.
            bool hitTest = base.HitTest(point);
            int segmentHit = -1;
            if (!hitTest && point.X >= Points.MinX && point.X <= Points.MaxX && point.Y >= Points.MinY && point.Y <= Points.MaxY)
            {
                var segments = RenderLine();
                // Starts at 1, which skips the pair segments[0]–segments[1]; those two points
                // coincide when n > 0.
                for (int i = 1; i < segments.Count() - 1; i++)
                {
                    PointF a = segments[i];
                    PointF b = segments[i + 1];
                    // Measures the angle between the segment direction and the direction from the
                    // segment start to the pointer. The pointer counts as lying along the segment
                    // only within 0.1 radians.
                    float angleA = (float)Math.Acos(new Vector(a, b).Normalize().Dot(new Vector(a, point).Normalize()));
                    if (!(Math.Abs(angleA) <= 0.1f))
                        continue;

                    bool isXInverted = a.X > b.X;
                    float minX = isXInverted ? b.X : a.X;
                    float maxX = isXInverted ? a.X : b.X;
                    bool isYInverted = a.Y > b.Y;
                    float minY = isYInverted ? b.Y : a.Y;
                    float maxY = isYInverted ? a.Y : b.Y;
                    // The pointer must also fall inside the segment's bounding box grown by 12
                    // units on each side.
                    if (point.X >= minX - 12 && point.X <= maxX + 12 && point.Y >= minY - 12 && point.Y <= maxY + 12)
                    {
                        hitTest = true;
                        // Maps the sample index to a third of the array. With 12 points, i = 5
                        // gives floor(5 / 4) = 1. ActiveSegment becomes 0 for the first third and
                        // 1 otherwise.
                        segmentHit = (int)Math.Floor(i / (segments.Count() / 3.0));
                        break;
                    }                    
                }
                if (hitTest)
                {
                    ActivePoint = segmentHit;
                    ActiveSegment = segmentHit != 0 ? 1 : 0;
                }
            }
            return hitTest;
        }

        /// <summary>
        /// Keeps the first, second and last points and drops the rest, so five points A..E become
        /// A, B, E.
        /// </summary>
        public void CapPoints()
        {
            if (Points.Count() > 2)
            {
                PointF p0 = Points[0];
                PointF p1 = Points[1];
                PointF p2 = Points[Points.Count() - 1];
                Points.Clear();
                Points.Add(p0);
                Points.Add(p1);
                Points.Add(p2);
            }
        }
        /// <summary>
        /// Every change trims the point list back to three.
        /// </summary>
        public override void Changed()
        {
            CapPoints();
        }
    }
}
