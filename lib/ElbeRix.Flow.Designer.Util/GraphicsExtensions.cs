using System.Drawing;

namespace ElbeRix.Flow.Designer.Util
{
    public static partial class GraphicsExtensions
    {
        /// <summary>
        /// Draws the image at its own size, centred in the rectangle.
        /// </summary>
        public static void DrawImageCentered(this Graphics g, Image image, Rectangle rectangle)
        {
            g.DrawImage(image,
                rectangle.X + (rectangle.Width - image.Width) / 2,
                rectangle.Y + (rectangle.Height - image.Height) / 2,
                image.Width, image.Height);
        }
    }
}
