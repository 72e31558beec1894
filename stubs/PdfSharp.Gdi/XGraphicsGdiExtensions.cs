// Stand-in for the System.Drawing (GDI+) members of XGraphics in PDFsharp's GDI build (PDFsharp-gdi),
// which no registry serves; the served PDFsharp 6.2.4 is the Core build.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.CompilerServices;
using PdfSharp.Fonts;

namespace PdfSharp.Drawing
{
    public static class XGraphicsGdiExtensions
    {
        private sealed class Mirror
        {
            public Bitmap Bitmap;
            public Graphics Graphics;
        }

        private static readonly ConditionalWeakTable<XGraphics, Mirror> Mirrors = new ConditionalWeakTable<XGraphics, Mirror>();

        static XGraphicsGdiExtensions()
        {
            EnsureFontResolver();
        }

        /// <summary>
        /// The Core build finds no fonts off Windows; the fonts shipped with PDFsharp stand in for
        /// every family there.
        /// </summary>
        public static void EnsureFontResolver()
        {
            if (GlobalFontSettings.FontResolver != null || Environment.OSVersion.Platform == PlatformID.Win32NT)
                return;
            try
            {
                GlobalFontSettings.FontResolver = new PdfSharp.Snippets.Font.FailsafeFontResolver();
            }
            catch (InvalidOperationException)
            {
                // Fonts were already in use: the resolver can no longer change.
            }
        }

        extension(XGraphics g)
        {
            /// <summary>
            /// A GDI+ graphics the size of the page that follows the world transform of the
            /// XGraphics, so clip bounds read from it are in the same units as the drawing.
            /// </summary>
            public Graphics Graphics => MirrorOf(g);
        }

        private static Graphics MirrorOf(XGraphics g)
        {
            var mirror = Mirrors.GetValue(g, x =>
            {
                // Large pages get a coarser bitmap that still covers the whole page through the
                // page scale, so the memory stays small.
                var width = Math.Max(1.0, x.PageSize.Width);
                var height = Math.Max(1.0, x.PageSize.Height);
                var scale = Math.Max(1.0, Math.Ceiling(Math.Max(width, height) / 2048));
                var bitmap = new Bitmap((int)Math.Ceiling(width / scale), (int)Math.Ceiling(height / scale), PixelFormat.Format32bppArgb);
                var graphics = System.Drawing.Graphics.FromImage(bitmap);
                graphics.PageUnit = GraphicsUnit.Pixel;
                graphics.PageScale = (float)(1 / scale);
                return new Mirror { Bitmap = bitmap, Graphics = graphics };
            });
            var m = g.Transform;
            mirror.Graphics.Transform = new Matrix((float)m.M11, (float)m.M12, (float)m.M21, (float)m.M22, (float)m.OffsetX, (float)m.OffsetY);
            return mirror.Graphics;
        }

        public static void DrawLine(this XGraphics g, Pen pen, PointF pt1, PointF pt2) => g.DrawLine(pen.ToXPen(), pt1.X, pt1.Y, pt2.X, pt2.Y);

        public static void DrawLine(this XGraphics g, Pen pen, double x1, double y1, double x2, double y2) => g.DrawLine(pen.ToXPen(), x1, y1, x2, y2);

        public static void DrawLine(this XGraphics g, XPen pen, PointF pt1, PointF pt2) => g.DrawLine(pen, pt1.X, pt1.Y, pt2.X, pt2.Y);

        public static void DrawRectangle(this XGraphics g, Brush brush, RectangleF rect) => g.DrawRectangle(brush.ToXBrush(), rect.ToXRect());

        public static void DrawRectangle(this XGraphics g, Brush brush, double x, double y, double width, double height) => g.DrawRectangle(brush.ToXBrush(), x, y, width, height);

        public static void DrawRectangle(this XGraphics g, Pen pen, RectangleF rect) => g.DrawRectangle(pen.ToXPen(), rect.ToXRect());

        public static void DrawRoundedRectangle(this XGraphics g, Brush brush, RectangleF rect, SizeF ellipseSize) => g.DrawRoundedRectangle(brush.ToXBrush(), rect.ToXRect(), ellipseSize.ToXSize());

        public static void DrawRoundedRectangle(this XGraphics g, Pen pen, RectangleF rect, SizeF ellipseSize) => g.DrawRoundedRectangle(pen.ToXPen(), rect.ToXRect(), ellipseSize.ToXSize());

        public static void DrawEllipse(this XGraphics g, Brush brush, RectangleF rect) => g.DrawEllipse(brush.ToXBrush(), rect.ToXRect());

        public static void DrawString(this XGraphics g, string s, Font font, Brush brush, RectangleF layoutRectangle, XStringFormat format) => g.DrawString(s, font.ToXFont(), brush.ToXBrush(), layoutRectangle.ToXRect(), format);

        public static void DrawPath(this XGraphics g, Pen pen, XGraphicsPath path) => g.DrawPath(pen.ToXPen(), path);

        public static void DrawPath(this XGraphics g, Brush brush, XGraphicsPath path) => g.DrawPath(brush.ToXBrush(), path);

        public static void DrawPolygon(this XGraphics g, XBrush brush, PointF[] points, XFillMode fillmode) => g.DrawPolygon(brush, points.ToXPoints(), fillmode);

        public static void MultiplyTransform(this XGraphics g, Matrix matrix) => g.MultiplyTransform(matrix.ToXMatrix());

        public static void IntersectClip(this XGraphics g, RectangleF rect) => g.IntersectClip(rect.ToXRect());

        /// <summary>
        /// The image goes into the PDF as PNG.
        /// </summary>
        public static void DrawImage(this XGraphics g, Image image, double x, double y)
        {
            var stream = new MemoryStream();
            image.Save(stream, ImageFormat.Png);
            stream.Position = 0;
            g.DrawImage(XImage.FromStream(stream), x, y);
        }

        public static void AddLine(this XGraphicsPath path, PointF pt1, PointF pt2) => path.AddLine(pt1.ToXPoint(), pt2.ToXPoint());
    }
}
