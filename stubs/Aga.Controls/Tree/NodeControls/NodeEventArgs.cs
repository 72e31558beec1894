// Stand-in for Aga.Controls.Tree.NodeControls.NodeEventArgs (Aga.Controls is not served for net48).
using System;

namespace Aga.Controls.Tree.NodeControls
{
    public class NodeEventArgs : EventArgs
    {
        public NodeEventArgs(TreeNodeAdv node)
        {
            this.Node = node;
        }

        public TreeNodeAdv Node { get; }
    }
}
