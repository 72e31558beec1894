using System.Drawing;

namespace ElbeRix.Resource.Properties
{
    /// <summary>
    /// Shared images of the product. The artwork is not shipped: each is a blank 16-pixel placeholder.
    /// </summary>
    public static class NcResources
    {
        private static Bitmap Blank() => new Bitmap(16, 16);

        public static Bitmap literalvalue { get; } = Blank();

        public static Bitmap number { get; } = Blank();
    }
}
