using System.Drawing;
using System.Reflection;

namespace ElbeRix.Flow.Designer.DebugClient
{
    /// <summary>
    /// Images of the debug client, read from the assembly's embedded Resources folder.
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap plus => Load("plus.png");

        internal static Bitmap minus => Load("minus.png");

        private static Bitmap Load(string name)
        {
            var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("ElbeRix.Flow.Designer.DebugClient.Resources." + name);
            return stream == null ? null : new Bitmap(stream);
        }
    }
}
