/*
 * Draws an SVG document onto a PdfSharp XGraphics by fitting it into a rectangle and walking its
 * visual elements recursively. Each element's path is converted to an XGraphicsPath and filled and
 * stroked with the SVG's own brushes. The code also tiles an image across an area. Only the first
 * DrawSvg overload does the work; the rest convert their arguments, defaulting options to None
 * where they are omitted.
 */
using PdfSharp.Drawing;
using System;
using System.Drawing;
using System.Linq;
using Svg;
using Svg.Transforms;

namespace ElbeRix.Flow.Designer.Canvas.Extensions
{

    public static class XGraphicsExtensions
    {
        /// <summary>
        /// Wireframe draws every fill and stroke as a black outline instead of with the SVG's
        /// paint.
        /// </summary>
        [Flags]
        public enum SvgOptions
        {
            None = 0,
            Wireframe = 1,
        }

        public static void DrawSvg(this XGraphics g, SvgDocument svg, RectangleF rect, SvgOptions options)
        {
            var renderer = SvgRenderer.FromNull();

            Action<SvgVisualElement> drawVis = null;
            // Declared before it is assigned so the lambda can call itself for child elements.
            drawVis = (vis) =>
            {
                // Each element's transforms are scoped by Save/Restore so they apply to its
                // children but never leak to siblings.
                g.Save();
                foreach (var transform in vis.Transforms ?? new SvgTransformCollection())
                {
                    g.MultiplyTransform(transform.Matrix);
                }
                // Elements with an empty path draw nothing themselves but still recurse into their
                // children.
                if (vis.Path(renderer).PointCount > 0)
                {
                    var path = GdiConvert.ToXGraphicsPath(vis.Path(renderer).PathPoints.ToArray(), vis.Path(renderer).PathTypes, vis.Path(renderer).FillMode);

                    var fill = vis.Fill?.GetBrush(vis, renderer, vis.FillOpacity, false);
                    if (fill != null)
                    {
                        // In wireframe mode a filled shape is outlined with the shared black pen
                        // instead of being filled.
                        if (options.HasFlag(SvgOptions.Wireframe))
                        {
                            g.DrawPath(System.Drawing.Pens.Black, path);
                        }
                        else
                        {
                            g.DrawPath(fill, path);
                        }
                    }

                    var stroke = vis.Stroke?.GetBrush(vis, renderer, vis.StrokeOpacity, true);
                    if (stroke != null)
                    {
                        // The pen made from the stroke brush is disposed after drawing; Pens.Black
                        // is a shared instance and is not disposed.
                        using (var pen = new System.Drawing.Pen(stroke))
                        {
                            g.DrawPath(options.HasFlag(SvgOptions.Wireframe) ? System.Drawing.Pens.Black : pen, path);
                        }
                    }
                }
                foreach (var child in vis.Children.OfType<SvgVisualElement>())
                {
                    drawVis(child);
                }
                g.Restore();
            };

            // Using the smaller ratio keeps the aspect ratio. For example, a 100x50 rect and a
            // 200x200 SVG give ratios 0.5 and 0.25, so ratio 0.25 draws the SVG at 50x50.
            var ratioX = rect.Width / svg.Width;
            var ratioY = rect.Height / svg.Height;
            var ratio = Math.Min(ratioX, ratioY);

            g.Save();

            foreach (var transform in svg.Transforms ?? new SvgTransformCollection())
            {
                g.MultiplyTransform(transform.Matrix);
            }
            // Centers the scaled drawing and offsets it by the scaled Bounds origin. In that
            // example x = rect.X + 25 and y = rect.Y when Bounds starts at 0,0.
            g.TranslateTransform(rect.X + (rect.Width - svg.Width * ratio) / 2 + -svg.Bounds.X * ratio,
                                 rect.Y + (rect.Height - svg.Height * ratio) / 2 + -svg.Bounds.Y * ratio);
            g.ScaleTransform(ratio, ratio);
            // The clip is set after scaling, so it is given in SVG coordinates and hides anything
            // outside the document bounds.
            g.IntersectClip(svg.Bounds);
            foreach (var vis in svg.Children.OfType<SvgVisualElement>())
            {
                drawVis(vis);
            }

            g.Restore();
        }

        public static void DrawSvg(this XGraphics g, SvgDocument svg, RectangleF rect)
        {
            DrawSvg(g, svg, rect, SvgOptions.None);
        }

        public static void DrawSvg(this XGraphics g, SvgDocument svg, Rectangle rect, SvgOptions options)
        {
            DrawSvg(g, svg, (RectangleF)rect, options);
        }

        public static void DrawSvg(this XGraphics g, SvgDocument svg, int x, int y, int w, int h, SvgOptions options)
        {
            DrawSvg(g, svg, new Rectangle(x, y, w, h), options);
        }

        public static void DrawSvg(this XGraphics g, SvgDocument svg, float x, float y, float w, float h, SvgOptions options)
        {
            DrawSvg(g, svg, new RectangleF(x, y, w, h), options);
        }

        public static void DrawSvg(this XGraphics g, SvgDocument svg, Rectangle rect)
        {
            DrawSvg(g, svg, (RectangleF)rect);
        }

        public static void DrawSvg(this XGraphics g, SvgDocument svg, int x, int y, int w, int h)
        {
            DrawSvg(g, svg, new Rectangle(x, y, w, h), SvgOptions.None);
        }

        public static void DrawSvg(this XGraphics g, SvgDocument svg, float x, float y, float w, float h)
        {
            DrawSvg(g, svg, new RectangleF(x, y, w, h));
        }

        public static void DrawTileImage(this XGraphics g, RectangleF rect, System.Drawing.Image tile, double tileWidth, double tileHeight)
        {
            // Column and row counts round up, so the last tile may overrun rect; for example,
            // width 250 with tileWidth 100 draws 3 columns reaching 300. tileWidth and tileHeight
            // only set the step, because DrawImage gets no size.
            var excessX = Math.Ceiling(rect.Width / tileWidth);
            var excessY = Math.Ceiling(rect.Height / tileHeight);

            double ox = 0, oy = 0;
            for(int ix = 0; ix < excessX; ix++)
            {
                for (int iy = 0; iy < excessY; iy++)
                {
                    g.DrawImage(tile, rect.Location.X + ox, rect.Location.Y + oy);
                    oy += tileHeight;
                }
                oy = 0;
                ox += tileWidth;
            }
        }
    }

}
