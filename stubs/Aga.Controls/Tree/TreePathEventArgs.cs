// Stand-in for Aga.Controls.Tree.TreePathEventArgs (Aga.Controls is not served for net48).
using System;

namespace Aga.Controls.Tree
{
    public class TreePathEventArgs : EventArgs
    {
        public TreePathEventArgs()
        {
            this.Path = new TreePath();
        }

        public TreePathEventArgs(TreePath path)
        {
            this.Path = path ?? new TreePath();
        }

        public TreePath Path { get; }
    }
}
