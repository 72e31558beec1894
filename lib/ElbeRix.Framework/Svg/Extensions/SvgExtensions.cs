using System.Drawing;
using System.IO;
using Svg;

namespace ElbeRix.Framework.Svg.Extensions
{
    public static partial class SvgExtensions
    {
        /// <summary>
        /// Draws the SVG document held in the bytes onto a square bitmap of the given size.
        /// </summary>
        public static Bitmap SvgBytesAsBitmap(this byte[] svgBytes, int size)
        {
            using (var stream = new MemoryStream(svgBytes))
            {
                var document = SvgDocument.Open<SvgDocument>(stream);
                return document.Draw(size, size);
            }
        }
    }
}
