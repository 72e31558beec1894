/*
 * Loads images embedded in the assembly and makes resized copies of them. Raster images are read
 * from manifest resources by folder and file name. Vector images come from Resources.Auto as SVG
 * and are rendered as squares at a requested pixel width. The rendered squares are cached by name,
 * width and suffix. Further helpers build fixed sets of square sizes from an Image or an Icon.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System;
using ElbeRix.Flow.Designer.Forms;
using Svg;
using Svg.Transforms;

namespace ElbeRix.Flow.Designer
{
    public static class ImageManager
    {
        private const string RESOURCE_FOLDER = "Resources.Auto";

        /// <summary>
        /// Stretches the whole image into a bitmap of exactly width by height, so the aspect ratio
        /// is not kept. The source resolution is copied onto the new bitmap.
        /// </summary>
        public static Bitmap ResizeImage(Image image, int width, int height)
        {
            Bitmap bitmap = new Bitmap(width, height);
            bitmap.SetResolution(image.HorizontalResolution, image.VerticalResolution);
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.CompositingQuality = CompositingQuality.HighQuality;
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.SmoothingMode = SmoothingMode.HighQuality;
                graphics.DrawImage(image, 0, 0, bitmap.Width, bitmap.Height);
            }

            return bitmap;
        }

        /// <summary>
        /// The resource name is built as "ElbeRix.Flow.Designer.&lt;folder&gt;.&lt;fileName&gt;". A
        /// missing resource throws instead of returning null.
        /// </summary>
        public static Image GetImage(string folder, string fileName)
        {
            var fullResoureceName = "ElbeRix.Flow.Designer." + folder + "." + fileName;
            var resourceStream =
                typeof(ImageManager).Assembly.GetManifestResourceStream(fullResoureceName);
            if (resourceStream == null)
            {
                throw new Exception(string.Format("Unable to load embedded resource '{0}'. The resource is missing.",
                    fullResoureceName));
            }

            return new Bitmap(resourceStream);
        }

        public static SvgDocument GetVectorImage(string imageName)
        {
            var fullResoureceName = "ElbeRix.Flow.Designer.Resources.Auto." + imageName + ".svg";
            var resourceStream =
                typeof(ImageManager).Assembly.GetManifestResourceStream(fullResoureceName);
            return SvgDocument.Open<SvgDocument>(resourceStream);
        }

        public static IEnumerable<Image> GenerateAllSizes(Image image)
        {
            // Six square sizes are produced lazily. Each enumeration creates new bitmaps rather
            // than reusing earlier ones.
            var sizes = new[] {16, 32, 40, 48, 64, 80};
            foreach (var size in sizes)
            {
                yield return new Bitmap(image, new Size(size, size));
            }
        }

        /// <summary>
        /// Yields five images in the order 16, 32, 48, 64, 80. The first three are taken from the
        /// icon at those sizes. The last two are scaled down from the 256 version, which is
        /// disposed once enumeration finishes or the enumerator is disposed.
        /// </summary>
        public static IEnumerable<Image> GetAllImages(Icon icon)
        {
            var sizes = new[] {16, 32, 48};
            foreach (var size in sizes)
            {
                yield return new Icon(icon, new Size(size, size)).ToBitmap();
            }

            using (var hugeImage = new Icon(icon, new Size(256, 256)).ToBitmap())
            {
                yield return new Bitmap(hugeImage, new Size(64, 64));
                yield return new Bitmap(hugeImage, new Size(80, 80));
            }
        }

        /// <summary>
        /// Entries are never removed. The transformation delegate is not part of the key, so
        /// callers must use cachePostfix to tell different transformations apart.
        /// </summary>
        static Dictionary<string, Image> _imageCache = new Dictionary<string, Image>();
        public static Image GetImageBySize(string imageName, int width)
        {
            // Uses the identity transformation and an empty suffix.
            return GetImageBySize(imageName, width, x => x, "");
        }
        
        public static Image GetImageBySize(string imageName, int width, 
            Func<SvgDocument, SvgDocument> transformation,
            string cachePostfix)
        {
            // Example: imageName "save", width 24 and an empty suffix give the key "save_24_".
            var key = string.Format("{0}_{1}_{2}", imageName, width, cachePostfix);
            if (_imageCache.ContainsKey(key))
            {
                return _imageCache[key];
            }

            var fullResoureceName = "ElbeRix.Flow.Designer.Resources.Auto." + imageName + ".svg";
            var resourceStream =
                typeof(ImageManager).Assembly.GetManifestResourceStream(fullResoureceName);
            var doc = SvgDocument.Open<SvgDocument>(resourceStream);
            doc = transformation.Invoke(doc);
            // The SVG is fitted into a square view box whose side is the larger of its width and
            // height. Children are shifted by half the difference to center the content. Example:
            // a document 20 wide and 30 tall gets a 30 by 30 box, heightDiff is 10, and the
            // content shifts right by 5. At 30 wide and 20 tall, heightDiff is -10 and the content
            // shifts down by 5.
            var max = Math.Max((float)doc.Width, (float)doc.Height);
            var heightDiff = (float)doc.Height - (float)doc.Width;
            doc.ViewBox = new SvgViewBox(0, 0, max, max);
            doc.Height = new SvgUnit(SvgUnitType.Pixel, width);
            doc.Width = new SvgUnit(SvgUnitType.Pixel, width);
            foreach (var child in doc.Children)
            {
                if (child.Transforms == null)
                    child.Transforms = new SvgTransformCollection();
                child.Transforms.Add(heightDiff > 0
                    ? new SvgTranslate(heightDiff / 2, 0)
                    : new SvgTranslate(0, -heightDiff / 2));
            }

            var bitmap = doc.Draw();
            lock (_imageCache)
            {
                _imageCache[key] = bitmap;
            }

            return bitmap;
        }
    }
}
