/*
 * Image that can be requested at several scales, in one of two modes. Built from a name, it asks
 * ImageManager for a bitmap at each requested width, optionally through an SVG transform and its
 * key. Built from a list of bitmaps, it serves exact-width matches and otherwise scales the widest
 * bitmap, adding each result to the list. _images stays null in name mode, which is how GetImage
 * chooses between the modes. Size, Width and Height always describe the base-size image.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using Svg;

namespace ElbeRix.Flow.Designer
{
    public class MultiScaleImage
    {
        private readonly List<Image> _images;
        private readonly int _baseImageSize;
        private readonly Func<SvgDocument, SvgDocument> _transform;
        private readonly string _transformKey;
        private readonly Image _largestImage;

        public MultiScaleImage(string imageName, int baseImageSize)
        {
            Name = imageName;
            _baseImageSize = baseImageSize;
            BaseSizeImage = GetImageWithSpecifiedSize(baseImageSize);
        }

        public MultiScaleImage(string imageName, int baseImageSize,
            Func<SvgDocument, SvgDocument> transform, string transformKey)
        {
            Name = imageName;
            _baseImageSize = baseImageSize;
            _transform = transform;
            _transformKey = transformKey;
            BaseSizeImage = GetImageWithSpecifiedSize(baseImageSize);
        }

        public MultiScaleImage(IEnumerable<Image> images, int baseImageSize)
        {
            _images = new List<Image>(images);
            _baseImageSize = baseImageSize;

            var baseImageExists = _images.FirstOrDefault(i => i.Size.Width == _baseImageSize) != null;
            // The list must be non-empty and hold exactly one widest image; otherwise Max or
            // Single throws.
            _largestImage = _images.Single(img => img.Width == _images.Max(i => i.Width));

            // A missing base width is produced from the widest image and kept, so the lookup for
            // BaseSizeImage below always finds a match.
            if (!baseImageExists)
            {
                var scaledImage = Scale(_largestImage, baseImageSize);
                _images.Add(scaledImage);
            }

            BaseSizeImage = _images.First(i => i.Size.Width == _baseImageSize);
        }

        public Size Size => BaseSizeImage.Size;

        public int Width => Size.Width;

        public int Height => Size.Height;

        public Image BaseSizeImage { get; }

        public string Name { get; }

        private static Image Scale(Image source, int width)
        {
            // Keeps the aspect ratio: a 64x32 source scaled to width 16 gets height 32 / (64 / 16)
            // = 8.
            return Scale(source, width, (int)(source.Height / ((float)source.Width / width)));
        }

        private static Image Scale(Image source, int width, int height)
        {
            var dest = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(dest))
            {
                g.SmoothingMode = SmoothingMode.AntiAlias;
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.DrawImage(source, 0, 0, dest.Width, dest.Height);
            }

            return dest;
        }

        public Image GetImageWithSpecifiedSize(int width)
        {
            if (_transform == null)
                return ImageManager.GetImageBySize(Name, width);
            return ImageManager.GetImageBySize(Name, width, _transform, _transformKey);
        }

        public Image GetImage(float scaleFactor)
        {
            if (_images == null)
                return GetImageWithSpecifiedSize((int)(_baseImageSize * scaleFactor));

            // The width is truncated: base 16 at scale 1.5 asks for width 24, and at scale 1.3 for
            // width 20.
            int wantedSize = (int)(scaleFactor * _baseImageSize);
            var res = _images.FirstOrDefault(i => i.Size.Width == wantedSize);
            if (res == null)
            {
                // Each new width is added to the list, so later calls with the same scale reuse
                // it.
                res = Scale(_largestImage, (int)(_baseImageSize * scaleFactor));
                _images.Add(res);
            }

            return res;
        }

        public Image GetImage()
        {
            return GetImage(1);
        }
    }
}
