using System;
using System.Drawing;

namespace ElbeRix.Flow.Designer.IconPicker
{
    /// <summary>
    /// Renders an icon on demand at the pixel size asked for.
    /// </summary>
    public class ImageProvider
    {
        private readonly Func<int, Image> _render;

        public ImageProvider(Func<int, Image> render)
        {
            _render = render ?? throw new ArgumentNullException(nameof(render));
        }

        public Image Get(int size) => _render(size);
    }
}
