using System.Collections.Generic;
using System.Drawing;

namespace ElbeRix.Flow.Icons
{
    /// <summary>
    /// Builds the square icon of a workflow item from its icon string. The icon artwork is not
    /// shipped, so every icon is a blank placeholder of the asked size; a base image given with no
    /// icon string is scaled into it instead.
    /// </summary>
    public static class IconBuilderFactory
    {
        private static readonly Dictionary<(string, int), Image> cache = new Dictionary<(string, int), Image>();

        public static Image GetWorkflowItemIcon(string iconString, Image baseImage, int size)
        {
            size = size <= 0 ? 1 : size;
            if (string.IsNullOrEmpty(iconString))
            {
                var scaled = new Bitmap(size, size);
                if (baseImage != null)
                    using (var g = Graphics.FromImage(scaled))
                        g.DrawImage(baseImage, 0, 0, size, size);
                return scaled;
            }
            lock (cache)
            {
                if (!cache.TryGetValue((iconString, size), out var icon))
                {
                    icon = new Bitmap(size, size);
                    cache.Add((iconString, size), icon);
                }
                return (Image)icon.Clone();
            }
        }
    }
}
