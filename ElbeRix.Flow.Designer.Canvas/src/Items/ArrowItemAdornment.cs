/*
 * Places a decoration on one segment of an arrow and draws it, either on screen with GDI+ or into
 * a PDF with PdfSharp. Both render methods pick the same segment and the same point on it. By
 * default that is the first segment, or the last one for NearTarget on an arrow with joints. The
 * point sits a fixed distance from that segment's start or end, or at its midpoint when the
 * segment is short. On screen an outline path or an image is drawn at that point; in the PDF a
 * short crossbar is drawn there instead.
 */
using System;
using System.Drawing;
using PdfSharp.Drawing;
using System.Drawing.Drawing2D;


namespace ElbeRix.Flow.Designer.Canvas.Items
{
    public class ArrowItemAdornment
    {
        /// <summary>
        /// Offset along the segment, in canvas units, forward from the segment's start for NearSink
        /// or back from its end for NearTarget.
        /// </summary>
        public const float Distance = 30.0f;
        public enum AdornmentLocation { NearSink, NearTarget, EntireArrow };
        public enum AdornmentRenderOrder { UnderLine, AboveLine };
        public ArrowItemAdornment(AdornmentLocation location)
        {
            this.Location = location;
        }

        public AdornmentLocation Location { get; set; }
        public bool RotateWithLine { get; set; }
        public bool FillOutline { get; set; }
        public bool Highlight { get; set; }
        public AdornmentRenderOrder RenderOrder = AdornmentRenderOrder.UnderLine;
        public Image Image { get; set; }
        public GraphicsPath Outline = null;
        public virtual void Render(ArrowItem arrow, Graphics g, CanvasItem.RenderState state)
        {
            // i picks the segment whose angle and length are used, and end picks the point
            // measured from. Both stay 0 unless the adornment sits near the target of an arrow
            // with joints, where both move to Points.Count - 2, the start of the final point pair.
            int i = 0, end = 0;
            if (arrow.HasJoints && Location == AdornmentLocation.NearTarget)
            {
                i = arrow.Points.Count - 2;
                end = arrow.Points.Count - 2;
            }

            float placementDistance;
            float segmentAngle = arrow.GetSegmentAngle(i);
            var segmentLength = arrow.GetSegmentLength(i);

            switch(this.Location)
            {
                case AdornmentLocation.NearSink:
                    placementDistance = Distance;
                    break;
                case AdornmentLocation.NearTarget:
                    placementDistance = segmentLength - Distance;
                    break;
                // Locations other than NearSink and NearTarget, EntireArrow included, end here
                // with an exception.
                default:
                    throw new ArgumentException($"Unknown adornment location: {Enum.GetName(typeof(AdornmentLocation), this.Location)}");
            }

            // if the arrow is small, put adornment in the middle.
            if (segmentLength / 2f < Distance)
                placementDistance = segmentLength / 2f;

            // Example: a NearTarget segment 100 long puts the point 70 from its start; a segment
            // 40 long is under twice Distance, so the point lands at 20, its middle.
            PointF loc = Geometry.CreateRelativePoint(arrow.Points[end], placementDistance, segmentAngle);
            PointF origin = loc;

            if (this.Outline != null)
            {
                // translate IN the rotation if we're rotating, otherwise the translation is
                // messed up.
                using (var m = new Matrix())
                {
                    // Works on a clone so the stored Outline keeps its untransformed coordinates
                    // and serves again on the next render.
                    var path = Outline.Clone() as GraphicsPath;
                    if (path == null) { return; }

                    if (this.RotateWithLine)
                    {
                        m.RotateAt(Geometry.ConvertRadiansToDegrees(segmentAngle), origin);
                    }

                    // Translate is prepended to the rotation, so points are first moved by loc and
                    // then turned about loc: the outline's (0,0) lands on the placement point and
                    // the shape turns with the segment around it.
                    m.Translate(loc.X, loc.Y);
                    path.Transform(m);

                    // Fill and stroke both take the arrow's pen color for the current state, so
                    // the adornment follows the same state coloring as the line.
                    if (this.FillOutline)
                    {
                        using (SolidBrush b = new SolidBrush(arrow.GetPenColor(state)))
                        {
                            g.FillPath(b, path);
                        }
                    }
                    else
                    {
                        using (Pen p = new Pen(arrow.GetPenColor(state), arrow.PenWidth))
                        {
                            g.DrawPath(p, path);
                        }
                    }

                    path.Dispose();
                }
            }
            else if (this.Image != null)
            {
                // Centers the image on the placement point; a 16-pixel-wide image shifts left by
                // 8.
                loc.X -= (float)Math.Round(this.Image.Width / 2.0);
                loc.Y -= (float)Math.Round(this.Image.Height / 2.0);
                g.DrawImage(this.Image, loc);
            }
        }

        public void RenderAsPdf(ArrowItem connector, XGraphics g, bool printFriendly)
        {
            int i = 0, end = 0;
            if (connector.HasJoints && Location == AdornmentLocation.NearTarget)
            {
                i = connector.Points.Count - 2;
                end = connector.Points.Count - 2;
            }
            float placementDistance;
            float segmentAngle = connector.GetSegmentAngle(i);
            float segmentLength = connector.GetSegmentLength(i);

            switch (this.Location)
            {
                case AdornmentLocation.NearSink:
                    placementDistance = Distance;
                    break;
                case AdornmentLocation.NearTarget:
                    placementDistance = segmentLength - Distance;
                    break;
                default:
                    throw new ArgumentException($"Unknown adornment location: {Enum.GetName(typeof(AdornmentLocation), this.Location)}");
            }

            // if the arrow is small, put adornment in the middle.
            if (segmentLength / 2f < Distance)
                placementDistance = segmentLength / 2f;

            PointF loc = Geometry.CreateRelativePoint(connector.Points[end], placementDistance, segmentAngle);
            // loc2 and loc3 lie 7 units either side of loc at right angles to the segment, giving
            // a 14-unit crossbar across the line in place of the on-screen outline or image.
            PointF loc2 = Geometry.CreateRelativePoint(loc, (float)7.0f, (float)(segmentAngle + Math.PI / 2));
            PointF loc3 = Geometry.CreateRelativePoint(loc, (float)7.0f, (float)(segmentAngle - Math.PI / 2));
            // Print-friendly output is black; otherwise the color is the arrow's Default-state pen
            // color, converted for PdfSharp, and the width matches the arrow's pen.
            g.DrawLine(new XPen((printFriendly ? Color.Black : connector.GetPenColor(CanvasItem.RenderState.Default)).ToXColor(), connector.PenWidth), loc2, loc3);
        }
    }
}
