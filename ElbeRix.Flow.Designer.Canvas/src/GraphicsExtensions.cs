/*
 * Extension methods on Graphics and GraphicsPath for the canvas. They cover round and half-round
 * rectangle fills and outlines built as temporary paths, and rectangle overloads taking
 * PointF/SizeF or RectangleF. They also draw images at native size whatever the current transform,
 * find where two paths cross, and build an outline by widening a path. The drawing methods keep
 * their GraphicsPath inside a using block, while GetPathIntersections and CreateOutline return new
 * objects. GetPathIntersections reduces both paths to straight segments and tests each pair with
 * Geometry.Intersects.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using ElbeRix.Flow.Designer.Util;

namespace ElbeRix.Flow.Designer.Canvas {
  public static class GraphicsExtensions {
    #region Round rectangles

    /// <summary>draws round rectangle</summary>
    public static void DrawRoundRectangle(this Graphics g, Pen p, float x, float y, float width, float height, float radius) {
      using (GraphicsPath gp = new GraphicsPath()) {
        gp.AddRoundRectangle(x, y, width, height, radius);
        g.DrawPath(p, gp);
      }
    }
    /// <summary>makes filled round rectangle</summary>
    public static void FillRoundRectangle(this Graphics g, Brush b, Pen p, RectangleF rect, float radius) {
      using (GraphicsPath gp = new GraphicsPath()) {
        gp.AddRoundRectangle(rect, radius);
        g.FillPath(b, gp);
        g.DrawPath(p, gp);
      }
    }
    /// <summary>makes filled round rectangle without outline</summary>
    public static void FillRoundRectangle(this Graphics g, Brush b, RectangleF rect, float radius) {
      using (GraphicsPath gp = new GraphicsPath()) {
        gp.AddRoundRectangle(rect, radius);
        g.FillPath(b, gp);
      }
    }

    /// <summary>makes filled round rectangle without outline</summary>
    public static void FillRoundRectangle(this Graphics g, Brush b, float x, float y, float width, float height, float radius) {
      using (GraphicsPath gp = new GraphicsPath()) {
        gp.AddRoundRectangle(x, y, width, height, radius);
        g.FillPath(b, gp);
      }
    }

    /// <summary>makes filled round rectangle</summary>
    public static void FillRoundRectangle(this Graphics g, Brush b, Pen p, float x, float y, float width, float height, float radius) {
      using (GraphicsPath gp = new GraphicsPath()) {
        gp.AddRoundRectangle(x, y, width, height, radius);
        g.FillPath(b, gp);
        g.DrawPath(p, gp);
      }
    }
    #endregion

    #region Rectangle

    /// <summary>draws rectangle</summary>
    public static void DrawRectangle(this Graphics g, Pen pen, PointF location, SizeF size) {
      g.DrawRectangle(pen, location.X, location.Y, size.Width, size.Height);
    }

    /// <summary>draws rectangle</summary>
    public static void DrawRectangle(this Graphics g, Pen pen, RectangleF rect) {
      g.DrawRectangle(pen, rect.X, rect.Y, rect.Width, rect.Height);
    }
    #endregion

    #region Image

    /// <summary>
    /// Same as the overload below, with no ImageAttributes.
    /// </summary>
    public static void DrawImageNoScaleTransform(this Graphics g, Image image, float x, float y) {
      DrawImageNoScaleTransform(g, image, x, y, null);
    }

    /// <summary>
    /// Draws an image without scale transformation, preserving it's size, even if the G has a scale transformation
    /// </summary>
    public static void DrawImageNoScaleTransform(this Graphics g, Image image, float x, float y, ImageAttributes attrs) {

      //Make sure image isn't null....
      if (image == null) {
        throw new ArgumentNullException("Y U NO GIVE ME IMAGE????!!1");
      }

      //Stash away the original transform
      Matrix origTransform = g.Transform;
      // Only the location goes through the current transform. (x,y) is first truncated to whole
      // numbers and then mapped to device coordinates, so (10.7, 5) under a 2x scale becomes (10,
      // 5) and then (20, 10). Graphics.Transform returns a copy, so origTransform keeps the old
      // matrix while the identity is set.
      Point[] points = new[] { new Point((int)x, (int)y) };
      origTransform.TransformPoints(points);
      // With the identity transform, the destination rectangle equals the image's pixel size, so
      // the image is drawn 1:1 at any zoom.
      g.Transform = new Matrix();
      g.DrawImage(image, new Rectangle(points[0], new Size(image.Size.Width, image.Size.Height)),
        0, 0, image.Size.Width, image.Size.Height, GraphicsUnit.Pixel, attrs);
      // Puts the caller's transform back so later drawing on g uses it again.
      g.Transform = origTransform;
    }

    /// <summary>
    /// Draws an image without scale transformation, preserving it's size, even if the G has a scale transformation
    /// </summary>
    public static void DrawImageNoScaleTransformF(this Graphics g, Image image, float x, float y) {

      //Stash away the original transform
      Matrix origTransform = g.Transform;
      // Same steps as DrawImageNoScaleTransform, but it keeps fractional coordinates and draws
      // without ImageAttributes.
      PointF[] points = new[] { new PointF(x, y) };
      origTransform.TransformPoints(points);
      g.Transform = new Matrix();
      RectangleF destRect = new RectangleF(points[0], new SizeF(image.Size.Width, image.Size.Height));
      RectangleF srcRect = new RectangleF(0, 0, image.Width, image.Height);
      g.DrawImage(image, destRect, srcRect, GraphicsUnit.Pixel);
      g.Transform = origTransform;
    }

    /// <summary>
    /// Get all points where the two path intersect
    /// </summary>
    public static List<PointF> GetPathIntersections(this Graphics g, GraphicsPath path1, GraphicsPath path2) {
      // Collects every point where a straight segment of path1 crosses one of path2, testing every
      // segment pair, including the closing segments of closed figures. The work grows with the
      // product of the two segment counts, plus a linear Contains check for each hit.
      List<PointF> intersections = new List<PointF>();

      GraphicsPathIterator i1;
      // Works on clones so that Flatten does not alter the caller's paths. After flattening, a
      // fresh iterator is made over the flattened points.
      GraphicsPath p1 = (GraphicsPath)path1.Clone();
      {
        // flatten the curves (bezier curves, in particular)
        i1 = new GraphicsPathIterator(p1);
        if (i1.HasCurve()) {
          p1.Flatten();
          i1 = new GraphicsPathIterator(p1);
        }
      }

      GraphicsPathIterator i2;
      GraphicsPath p2 = (GraphicsPath)path2.Clone();
      {
        // flatten the curves (bezier curves, in particular)
        i2 = new GraphicsPathIterator(p2);
        if (i2.HasCurve()) {
          p2.Flatten();
          i2 = new GraphicsPathIterator(p2);
        }
      }
      using (GraphicsPath p3 = new GraphicsPath()) {
        bool isClosed;
        // Each figure of p1 is copied into p3 in turn, and j walks its segments from point j to
        // point j+1.
        for (int i = 0; i < i1.SubpathCount; i++) {
          i1.NextSubpath(p3, out isClosed);

          for (int j = 0; j < p3.PointCount - 1; j++) {
            // The iterator keeps its position, so it is rewound before p2's figures are walked
            // again for the next segment of p1.
            i2.Rewind();

            for (int k = 0; k < i2.SubpathCount; k++) {
              using (GraphicsPath p4 = new GraphicsPath()) {
                bool isClosed2;
                i2.NextSubpath(p4, out isClosed2);
                for (int l = 0; l < p4.PointCount - 1; l++) {
                  PointF intersection = new PointF();
                  if (Geometry.Intersects(p3.PathPoints[j], p3.PathPoints[j + 1], p4.PathPoints[l], p4.PathPoints[l + 1], ref intersection)) {
                    // Duplicates are dropped by exact PointF equality, so a crossing found twice
                    // at a shared vertex is stored once, while points that differ by rounding stay
                    // separate.
                    if (!intersections.Contains(intersection)) {
                      intersections.Add(intersection);
                    }
                  }
                }
                // A closed figure of p2 also has the segment from its last point back to its
                // first.
                if (isClosed2) {
                  PointF intersection = new PointF();
                  if (Geometry.Intersects(p3.PathPoints[j], p3.PathPoints[j + 1], p4.PathPoints[p4.PointCount - 1], p4.PathPoints[0], ref intersection)) {
                    if (!intersections.Contains(intersection)) {
                      intersections.Add(intersection);
                    }
                  }
                }
              }
            }
          }

          // For a closed figure of p1, its closing segment from the last point to the first is
          // tested against every segment of p2 in the same way.
          if (isClosed) {
            i2.Rewind();
            for (int k = 0; k < i2.SubpathCount; k++) {
              using (GraphicsPath p4 = new GraphicsPath()) {
                bool isClosed2;
                i2.NextSubpath(p4, out isClosed2);
                for (int l = 0; l < p4.PointCount - 1; l++) {
                  PointF intersection = new PointF();
                  if (Geometry.Intersects(p3.PathPoints[p3.PointCount - 1], p3.PathPoints[0], p4.PathPoints[l], p4.PathPoints[l + 1], ref intersection)) {
                    if (!intersections.Contains(intersection)) {
                      intersections.Add(intersection);
                    }
                  }
                }

                if (isClosed2) {
                  PointF intersection = new PointF();
                  if (Geometry.Intersects(p3.PathPoints[p3.PointCount - 1], p3.PathPoints[0], p4.PathPoints[p4.PointCount - 1], p4.PathPoints[0], ref intersection)) {
                    if (!intersections.Contains(intersection)) {
                      intersections.Add(intersection);
                    }
                  }
                }
              }
            }
          }
        }
      }

      // The iterators and the cloned paths they read are only disposed here.
      i2.Dispose();
      i1.Dispose();
      p2.Dispose();
      p1.Dispose();

      return intersections;
    }

    /// <summary>
    /// Builds a closed outline around gp by widening a clone with a pen of width offset, so the
    /// outline lies about offset/2 from the original line; offset 10 gives a band 5 units to either
    /// side. The round end caps round off the ends of open paths. The caller owns the returned path
    /// and must dispose it.
    /// </summary>
    public static GraphicsPath CreateOutline(this GraphicsPath gp, float offset) {
      using (GraphicsPath localgp = (GraphicsPath)gp.Clone()) {
        GraphicsPath outline;
        using (Pen pen = new Pen(Color.Black, offset) { EndCap = LineCap.Round }) {
          localgp.Widen(pen);
        }
        outline = new GraphicsPath();
        outline.StartFigure();
        // Copies the widened points as straight lines and stops at the first point whose type is 0
        // (a figure start), so only the first figure of the widened path is kept. The final point
        // pair is never added, and CloseFigure joins the last copied point back to the first.
        for (int i = 0; i < localgp.PointCount - 2; i++) {
          if (localgp.PathTypes[i + 1] == 0) {
            break;
          }
          outline.AddLine(localgp.PathPoints[i], localgp.PathPoints[i + 1]);
        }
        outline.CloseFigure();
        return outline;
      }
    }

    /// <summary>
    /// Fills a rectangle with square left corners and right corners rounded by radius. The path
    /// runs along the top edge, through a top-right arc from 270°, down the right edge, through a
    /// bottom-right arc from 0°, then along the bottom and left edges. Within a figure, GDI+ joins
    /// the end of each added segment to the start of the next, which keeps the path continuous.
    /// </summary>
    public static void FillRightRoundRectangle(this Graphics g, Brush brush, RectangleF rect, float radius) {
      float x = rect.X, y = rect.Y, width = rect.Width, height = rect.Height;
      using (GraphicsPath gp = new GraphicsPath()) {
        gp.AddLine(x, y, x + width - radius, y);
        gp.AddArc(x + width - radius * 2, y, radius * 2, radius * 2, 270, 90);
        gp.AddLine(x + width, y + radius, x + width, y + height - radius * 2);
        gp.AddArc(x + width - radius * 2, y + height - radius * 2, radius * 2, radius * 2, 0, 90);
        gp.AddLine(x + width - radius * 2, y + height, x, y + height);
        gp.AddLine(x, y + height, x, y);
        gp.CloseFigure();
        g.FillPath(brush, gp);
      }
    }

    /// <summary>
    /// Mirror of FillRightRoundRectangle: the right corners are square and the left ones rounded,
    /// with 90° arcs starting at 90° (bottom-left) and 180° (top-left).
    /// </summary>
    public static void FillLeftRoundRectangle(this Graphics g, Brush brush, RectangleF rect, float radius) {
      float x = rect.X, y = rect.Y, width = rect.Width, height = rect.Height;
      using (GraphicsPath gp = new GraphicsPath()) {
        gp.AddLine(x + radius, y, x + width, y);
        gp.AddLine(x + width, y, x + width, y + height);
        gp.AddLine(x + width, y + height, x + radius, y + height);
        gp.AddArc(x, y + height - radius * 2, radius * 2, radius * 2, 90, 90);
        gp.AddLine(x, y + height - radius * 2, x, y + radius);
        gp.AddArc(x, y, radius * 2, radius * 2, 180, 90);
        gp.CloseFigure();
        g.FillPath(brush, gp);
      }
    }

    #endregion

  }
}
