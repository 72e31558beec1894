// Stand-in for the System.Drawing (GDI+) overloads of XTextFormatter in PDFsharp's GDI build
// (PDFsharp-gdi), which no registry serves; the served PDFsharp 6.2.4 is the Core build.
using System.Drawing;

namespace PdfSharp.Drawing.Layout
{
    public static class XTextFormatterGdiExtensions
    {
        public static void DrawString(this XTextFormatter formatter, string text, XFont font, Brush brush, RectangleF layoutRectangle, XStringFormat format)
            => formatter.DrawString(text, font, brush.ToXBrush(), layoutRectangle.ToXRect(), format);

        public static void DrawString(this XTextFormatter formatter, string text, XFont font, XBrush brush, RectangleF layoutRectangle, XStringFormat format)
            => formatter.DrawString(text, font, brush, layoutRectangle.ToXRect(), format);

        public static void DrawString(this XTextFormatter formatter, string text, Font font, Brush brush, RectangleF layoutRectangle)
            => formatter.DrawString(text, font.ToXFont(), brush.ToXBrush(), layoutRectangle.ToXRect());
    }
}
