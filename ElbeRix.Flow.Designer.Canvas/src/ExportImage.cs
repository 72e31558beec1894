/*
 * Read-only pairing of an image with the name it is exported under, set once by the constructor.
 */
using System.Drawing;

namespace ElbeRix.Flow.Designer.Canvas
{
    public class ExportImage
    {
        public Image Image { get; }

        public string ImageName { get; }

        public ExportImage(Image image, string imageName)
        {
            Image = image;
            ImageName = imageName;
        }
    }
}
