// Stand-in for Aga.Controls.Tree.TreeModelEventArgs (Aga.Controls is not served for net48).
namespace Aga.Controls.Tree
{
    /// <summary>
    /// Names the children of the parent path that changed, by object and, where known, by index.
    /// </summary>
    public class TreeModelEventArgs : TreePathEventArgs
    {
        public TreeModelEventArgs(TreePath parent, object[] children)
            : this(parent, null, children)
        {
        }

        public TreeModelEventArgs(TreePath parent, int[] indices, object[] children)
            : base(parent)
        {
            this.Children = children ?? new object[0];
            this.Indices = indices;
        }

        public object[] Children { get; }

        public int[] Indices { get; }
    }
}
