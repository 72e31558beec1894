/*
 * Measures tooltip content and paints it at a given position.
 */
using System.Drawing;

namespace ElbeRix.Flow.Designer.Canvas
{

    public interface ICanvasTooltipRenderer
    {
        Size ContentSize { get; }
        void DrawContent(Graphics g, int x, int y);
    }

}
