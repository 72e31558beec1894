// Stand-in for Aga.Controls.Tree.ITreeModel (Aga.Controls is not served for net48).
using System;
using System.Collections;

namespace Aga.Controls.Tree
{
    /// <summary>
    /// The data behind a tree view: children and leaf state by path, and change notifications.
    /// </summary>
    public interface ITreeModel
    {
        IEnumerable GetChildren(TreePath treePath);

        bool IsLeaf(TreePath treePath);

        event EventHandler<TreeModelEventArgs> NodesChanged;

        event EventHandler<TreeModelEventArgs> NodesInserted;

        event EventHandler<TreeModelEventArgs> NodesRemoved;

        event EventHandler<TreePathEventArgs> StructureChanged;
    }
}
