/*
 * Draws an instruction into a frame, reports the height it needs for a given width, and lists the
 * property names to watch.
 */
using System.Collections.Generic;
using System.Drawing;

namespace ElbeRix.Flow.Designer.Layout.Renderers
{
    interface IInstructionRenderer
    {
        void Render(Graphics g, Rectangle frame);

        int CalculateHeight(int width);

        IEnumerable<string> WatchProperties { get; }
    }
}
