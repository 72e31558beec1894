/*
 * Stacks several tooltip renderers vertically. The combined size takes the widest content and the
 * sum of the heights, and drawing moves down by each renderer's height in turn.
 */
using System.Drawing;
using System.Linq;

namespace ElbeRix.Flow.Designer.Canvas
{
    internal class CompositeRenderer : ICanvasTooltipRenderer
    {
        private readonly ICanvasTooltipRenderer[] _renderers;

        public CompositeRenderer(params ICanvasTooltipRenderer[] renderers)
        {
            _renderers = renderers;
        }

        public Size ContentSize
        {
            get
            {
                var sizes = _renderers.Select(r => r.ContentSize).ToList();
                // For example, sizes 100x20 and 80x30 combine to 100x50. Max throws when no
                // renderers were given.
                return new Size(sizes.Max(s => s.Width), sizes.Sum(s => s.Height));
            }
        }

        public void DrawContent(Graphics g, int x, int y)
        {
            foreach (var renderer in _renderers)
            {
                renderer.DrawContent(g, x, y);
                // Re-reads ContentSize after drawing, so each part starts directly below the
                // previous one.
                y += renderer.ContentSize.Height;
            }
        }
    }
}
