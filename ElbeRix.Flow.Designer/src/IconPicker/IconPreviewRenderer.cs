/*
 * Composes an icon choice into one square bitmap from three renderers, which supply for each icon
 * name a backdrop, a full-size icon and a small overlay image. Each intermediate image is disposed
 * right after it is drawn, while the returned bitmap belongs to the caller.
 */
using System.Drawing;
using System.Drawing.Imaging;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Designer.IconPicker
{
    /// <summary>
    /// Draws an icon choice string ("background-foreground", see IconChoice) as one image: the
    /// background icon's backdrop (tinted with the colour when one is given), the background icon
    /// over it, and the foreground's small icon over the lower right quarter.
    /// </summary>
    public class IconPreviewRenderer
    {
        private readonly IIconRenderer<IconCodeName> _normal;
        private readonly IIconRenderer<IconCodeName> _background;
        private readonly IIconRenderer<IconCodeName> _small;

        public IconPreviewRenderer(IIconRenderer<IconCodeName> normal, IIconRenderer<IconCodeName> background, IIconRenderer<IconCodeName> small)
        {
            _normal = normal;
            _background = background;
            _small = small;
        }

        public Image Render(string iconChoice, int size) => Render(iconChoice, Actually.No<Color>(), size);

        public Image Render(string iconChoice, IMaybe<Color> backgroundColor, int size)
        {
            var choice = IconChoice.FromString(iconChoice);
            // A new Bitmap starts fully transparent, so areas without a symbol stay see-through. A
            // size of zero or less makes this constructor throw.
            var bitmap = new Bitmap(size, size);
            using (var graphics = Graphics.FromImage(bitmap))
            {
                if (choice.Background.TryGetValue(out var background))
                {
                    using (var backdrop = _background.GetImageProvider(background).Get(size))
                    {
                        if (backgroundColor.TryGetValue(out var color))
                            DrawTinted(graphics, backdrop, color, new Rectangle(0, 0, size, size));
                        else
                            graphics.DrawImage(backdrop, 0, 0, size, size);
                    }
                    using (var icon = _normal.GetImageProvider(background).Get(size))
                        graphics.DrawImage(icon, 0, 0, size, size);
                }
                if (choice.Foreground.TryGetValue(out var foreground))
                {
                    // Example: a size of 48 draws a 24-pixel overlay at (24, 24). A size of 1
                    // gives half = 0 and skips the overlay, so no zero-sized image is requested.
                    var half = size / 2;
                    if (half > 0)
                        using (var small = _small.GetImageProvider(foreground).Get(half))
                            graphics.DrawImage(small, size - half, size - half, half, half);
                }
            }
            return bitmap;
        }

        /// <summary>
        /// Draws the image in one colour, keeping its transparency.
        /// </summary>
        private static void DrawTinted(Graphics graphics, Image image, Color color, Rectangle bounds)
        {
            // The matrix zeroes the source colour channels, adds the target colour as a constant,
            // and scales alpha by the colour's alpha. Example: a pixel with alpha 200 drawn with
            // opaque red becomes (255, 0, 0, 200); with a colour alpha of 128, its alpha becomes
            // about 100.
            var matrix = new ColorMatrix(new[]
            {
                new float[] { 0, 0, 0, 0, 0 },
                new float[] { 0, 0, 0, 0, 0 },
                new float[] { 0, 0, 0, 0, 0 },
                new float[] { 0, 0, 0, color.A / 255f, 0 },
                new float[] { color.R / 255f, color.G / 255f, color.B / 255f, 0, 1 }
            });
            using (var attributes = new ImageAttributes())
            {
                attributes.SetColorMatrix(matrix);
                // This DrawImage overload applies the ImageAttributes and stretches the whole
                // source image onto the bounds.
                graphics.DrawImage(image, bounds, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, attributes);
            }
        }
    }
}
