/*
 * Places one instruction inside a visual row at a fixed left offset and width. The constructor
 * asks the factory for a renderer and has that renderer measure the cell's height once, for the
 * given width. Render passes the caller's frame straight to that renderer.
 */
using ElbeRix.Flow.Designer.Layout.Renderers;
using ElbeRix.Flow.Designer.StepConfiguration.User;
using System.Collections.Generic;
using System.Drawing;

namespace ElbeRix.Flow.Designer.Layout
{
    class VisualCell
    {
        readonly IInstructionRenderer _renderer;
        readonly InstructionBase _instruction;
        readonly VisualRow _parent;
        readonly int _left;
        readonly int _width;
        readonly int _height;

        public VisualCell(InstructionBase instruction, InstructionRendererFactory rendererFactory, VisualRow parent, int left, int width)
        {
            _renderer = rendererFactory.CreateRenderer(instruction);
            _instruction = instruction;
            _parent = parent;
            _left = left;
            _width = width;
            // Must run after _width is assigned, and since the height is never recomputed, a
            // different width needs a new cell.
            _height = _renderer.CalculateHeight(_width);
        }

        public IEnumerable<string> RendererWatchProperties => _renderer.WatchProperties;

        public VisualRow Parent => _parent;

        public  int Height => _height;
        public int Left => _left;

        public InstructionBase Instruction => _instruction;

        public void Render(Graphics g, Rectangle frame)
        {
            _renderer.Render(g, frame);
        }
    }
}
