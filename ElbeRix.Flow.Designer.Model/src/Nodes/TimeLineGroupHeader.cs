/*
 * A leaf header row for a timeline group, with a fixed flag for drawing a vertical line.
 */
using Aga.Controls.Tree;

namespace ElbeRix.Flow.Designer.Model.Nodes
{
    public class TimeLineGroupHeader : Node
    {
        public TimeLineGroupHeader(string text, bool showVerticalLine) : base(text)
        {
            this.ShowVerticalLine = showVerticalLine;
        }

        public bool ShowVerticalLine { get; }
        public override bool IsLeaf => true;
    }
}
