// Stand-in for Aga.Controls.Tree.NodeControls.NodeControlValueEventArgs (Aga.Controls is not served for net48).
namespace Aga.Controls.Tree.NodeControls
{
    public class NodeControlValueEventArgs : NodeEventArgs
    {
        public NodeControlValueEventArgs(TreeNodeAdv node) : base(node)
        {
        }

        public object Value { get; set; }
    }
}
