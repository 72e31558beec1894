// Stand-in for Aga.Controls.Tree.TreePath (Aga.Controls is not served for net48).
using System.Collections.Generic;
using System.Linq;

namespace Aga.Controls.Tree
{
    /// <summary>
    /// The model objects from the top level down to one node; an empty path stands for the root.
    /// </summary>
    public class TreePath
    {
        public static readonly TreePath Empty = new TreePath();

        private readonly object[] path;

        public TreePath()
        {
            this.path = new object[0];
        }

        public TreePath(object node)
        {
            this.path = new[] { node };
        }

        public TreePath(object[] path)
        {
            this.path = path ?? new object[0];
        }

        public TreePath(TreePath parent, object node)
        {
            this.path = parent.path.Concat(new[] { node }).ToArray();
        }

        public object[] FullPath => this.path;

        public object FirstNode => this.path.Length > 0 ? this.path[0] : null;

        public object LastNode => this.path.Length > 0 ? this.path[this.path.Length - 1] : null;

        public bool IsEmpty()
        {
            return this.path.Length == 0;
        }
    }
}
