/*
 * Exposes tooltip text for a tree node; FlowVersionNode and MenuWorkflowItemNode implement it.
 */
namespace ElbeRix.Flow.Designer.Model
{
    public interface IToolTipNode
    {
        string ToolTip { get; }
    }
}
