/*
 * A leaf row holding only text, for breaks in a timeline.
 */
using Aga.Controls.Tree;

namespace ElbeRix.Flow.Designer.Model.Nodes
{
    public class TimeLineBreakRow : Node
    {
        public TimeLineBreakRow(string text) : base(text)
        {
        }
        public override bool IsLeaf => true;
    }
}
