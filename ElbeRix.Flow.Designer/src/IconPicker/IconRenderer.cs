using ElbeRix.Framework.Svg.Extensions;

namespace ElbeRix.Flow.Designer.IconPicker
{
    /// <summary>
    /// Renders SVG document bytes as square bitmaps.
    /// </summary>
    public class IconRenderer : IIconRenderer<byte[]>
    {
        public ImageProvider GetImageProvider(byte[] data)
            => new ImageProvider(size => data.SvgBytesAsBitmap(size));
    }
}
