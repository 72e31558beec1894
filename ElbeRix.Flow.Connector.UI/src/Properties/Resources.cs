using System.Drawing;

namespace ElbeRix.Flow.Connector.UI.Properties
{
    /// <summary>
    /// The images of the database editor's buttons. The image files are not part of the sources,
    /// so each is a blank 16x16 placeholder.
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap wand => Blank();
        internal static Bitmap br_prev => Blank();
        internal static Bitmap br_next => Blank();
        internal static Bitmap delete => Blank();

        private static Bitmap Blank() => new Bitmap(16, 16);
    }
}
