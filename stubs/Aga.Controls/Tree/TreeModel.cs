// Stand-in for Aga.Controls.Tree.TreeModel (Aga.Controls is not served for net48).
using System;
using System.Collections;

namespace Aga.Controls.Tree
{
    /// <summary>
    /// A tree model over <see cref="Node"/> objects under an invisible root. Any change to the
    /// children of a node under the root tells the view that the structure changed.
    /// </summary>
    public class TreeModel : ITreeModel
    {
        public TreeModel()
        {
            Root = new Node { Model = this };
        }

        public Node Root { get; }

        public IEnumerable GetChildren(TreePath treePath)
        {
            var node = treePath == null || treePath.IsEmpty() ? Root : treePath.LastNode as Node;
            return node?.Nodes ?? (IEnumerable)new Node[0];
        }

        public bool IsLeaf(TreePath treePath)
        {
            return (treePath?.LastNode as Node)?.IsLeaf ?? false;
        }

        public event EventHandler<TreeModelEventArgs> NodesChanged;

        public event EventHandler<TreeModelEventArgs> NodesInserted;

        public event EventHandler<TreeModelEventArgs> NodesRemoved;

        public event EventHandler<TreePathEventArgs> StructureChanged;

        public void OnStructureChanged()
        {
            StructureChanged?.Invoke(this, new TreePathEventArgs(TreePath.Empty));
        }
    }
}
