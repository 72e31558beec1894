// Stand-in for Aga.Controls.Tree.TreeViewAdvEventArgs (Aga.Controls is not served for net48).
using System;

namespace Aga.Controls.Tree
{
    public class TreeViewAdvEventArgs : EventArgs
    {
        public TreeViewAdvEventArgs(TreeNodeAdv node)
        {
            this.Node = node;
        }

        public TreeNodeAdv Node { get; }
    }
}
