/*
 * Bitmap helpers for resizing, colour-keyed transparency, solid filling and alpha scaling with
 * GDI+. Resize and SetOpacity return new bitmaps that the caller owns and leave the source
 * untouched. MakeTransparent and FillWithColor change the image they are given and return that
 * same instance.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace ElbeRix.Flow.Designer.Extensions
{
    public static class ImageExtensions
    {
        /// <summary>
        /// Stretches the image to exactly width by height without keeping the aspect ratio; the
        /// source resolution is copied so the new bitmap reports the same DPI.
        /// </summary>
        public static Bitmap Resize(this Image image, int width, int height)
        {
            var destRect = new Rectangle(0, 0, width, height);
            var destImage = new Bitmap(width, height);
            destImage.SetResolution(image.HorizontalResolution, image.VerticalResolution);

            using (var graphics = Graphics.FromImage(destImage))
            using (var wrapMode = new ImageAttributes())
            {
                // SourceCopy writes source pixels, alpha included, instead of blending them over
                // the blank destination.
                graphics.CompositingMode = CompositingMode.SourceCopy;
                graphics.CompositingQuality = CompositingQuality.HighQuality;
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.SmoothingMode = SmoothingMode.HighQuality;
                graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
                // Mirrored tiling gives the bicubic filter real edge pixels to sample, which
                // avoids a faint border around the resized image.
                wrapMode.SetWrapMode(WrapMode.TileFlipXY);
                graphics.DrawImage(
                    image,
                    destRect,
                    0,
                    0,
                    image.Width,
                    image.Height,
                    GraphicsUnit.Pixel,
                    wrapMode
                );
            }

            return destImage;
        }

        public static Image MakeTransparent(Bitmap bitmap)
        {
            // The top-left pixel's colour becomes transparent everywhere in the bitmap.
            bitmap.MakeTransparent(bitmap.GetPixel(0, 0));
            return bitmap;
        }

        public static Image FillWithColor(this Image image, Color color)
        {
            using (var graphics = Graphics.FromImage(image))
            using (Brush brush = new SolidBrush(color))
            {
                graphics.FillRectangle(brush, graphics.VisibleClipBounds);
            }

            return image;
        }

        public static Image SetOpacity(this Image image, float opacity)
        {
            var colorMatrix = new ColorMatrix();
            // Matrix33 scales the alpha channel, so an opacity of 0.5 halves each pixel's alpha
            // and 1 leaves it unchanged.
            colorMatrix.Matrix33 = opacity;
            var imageAttributes = new ImageAttributes();
            imageAttributes.SetColorMatrix(
                colorMatrix,
                ColorMatrixFlag.Default,
                ColorAdjustType.Bitmap
            );
            var output = new Bitmap(image.Width, image.Height);

            using (var gfx = Graphics.FromImage(output))
            {
                gfx.SmoothingMode = SmoothingMode.AntiAlias;
                gfx.DrawImage(
                    image,
                    new Rectangle(0, 0, image.Width, image.Height),
                    0,
                    0,
                    image.Width,
                    image.Height,
                    GraphicsUnit.Pixel,
                    imageAttributes
                );
            }

            return output;
        }
    }
}
