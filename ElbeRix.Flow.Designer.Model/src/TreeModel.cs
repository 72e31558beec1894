/*
 * Supplies nodes to a tree view through ITreeModel: an empty path yields the roots, and any other
 * path yields the children of its last node.
 */
using Aga.Controls.Tree;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ElbeRix.Flow.Designer.Model
{
    public class TreeModel : ITreeModel
    {
        protected List<TreeNode> roots;

        public event EventHandler<TreeModelEventArgs> NodesChanged;
        public event EventHandler<TreeModelEventArgs> NodesInserted;
        public event EventHandler<TreeModelEventArgs> NodesRemoved;
        public event EventHandler<TreePathEventArgs> StructureChanged;

       /// <summary>
        /// Initializes a new instance of the <see cref="TreeModel"/> class.
        /// </summary>
        /// <param name="roots">A collection of root <see cref="TreeNode"/>s.</param>
        public TreeModel(IEnumerable<TreeNode> roots)
        {
            this.roots = roots.ToList();
        }

        public IEnumerable GetChildren(TreePath treePath)
        {
            // The last node must be a TreeNode; any other node gives null here, and the call
            // throws.
            return !treePath.IsEmpty() ? (treePath.LastNode as TreeNode).GetChildren() : (IEnumerable)this.roots;
        }

        public bool IsLeaf(TreePath treePath)
        {
            // Always false, so the view treats every node as one that can have children.
            return false;
        }
        public void OnStructureChanged()
        {
            // Raises StructureChanged with an empty TreePathEventArgs when a handler is attached.
            if (StructureChanged != null)
                StructureChanged(this, new TreePathEventArgs());
        }
    }
}
