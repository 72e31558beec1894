/*
 * Presents the versions of one flow server object as a flat, single-level tree for a tree view.
 * The root's children are the stored version nodes plus a trailing "load more" node when the admin
 * session's server object has more versions than it has loaded. ReloadVersions swaps in a new
 * list, and ClearNodes empties it and resets the tracked identifier and flag; both raise
 * StructureChanged so the view asks for the root's children again. SetNodeAsShared only changes
 * flags on existing nodes and raises no event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Aga.Controls.Tree;
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;
using ElbeRix.Flow.Designer.Model.Nodes;
using ElbeRix.Flow.Client.Admin;

namespace ElbeRix.Flow.Designer.Model
{
    public class FlowObjectVersionModel : ITreeModel
    {
        private IList<Node> versionNodes;
        private Guid objectIdentifier;
        private bool loadedAllVersions;
        private readonly IAdminSession adminSession;

        public FlowObjectVersionModel(IList<Node> versionNodes, IAdminSession adminSession)
        {
            this.versionNodes = versionNodes;
            this.adminSession = adminSession;
        }

        #region ITreeModel Members

        /// <summary>
        /// Only the empty path (the root) has children, so every deeper path gets an empty list.
        /// The result is a new list built under the lock, so the caller can enumerate it while the
        /// stored list changes.
        /// </summary>
        public IEnumerable GetChildren(TreePath treePath)
        {
            lock (versionNodes)
            {
                if (!treePath.IsEmpty())
                {
                    return new List<Node>();
                }

                if (!loadedAllVersions && this.HasMoreVersions())
                {
                    // Union places the new LoadMoreNode after the version nodes, so it shows as
                    // the last row.
                    return versionNodes.Union(new[] { new LoadMoreNode() }).ToList();
                }
                else
                {
                    return versionNodes.ToList();
                }
            }
        }

        public bool IsLeaf(TreePath treePath)
        {
            // Every node reports itself as expandable; non-root paths still yield no children from
            // GetChildren.
            return false;
        }
        public event EventHandler<TreeModelEventArgs> NodesChanged;

        public event EventHandler<TreeModelEventArgs> NodesInserted;

        public event EventHandler<TreeModelEventArgs> NodesRemoved;

        public event EventHandler<TreePathEventArgs> StructureChanged;
        #endregion

        /// <summary>
        /// Replaces the list reference rather than copying into it, then signals a full refresh
        /// from the root.
        /// </summary>
        public void ReloadVersions(IList<Node> versionNodes)
        {
            this.versionNodes = versionNodes;
            if (StructureChanged != null)
                StructureChanged(this, new TreePathEventArgs());
        }

        /// <summary>
        /// Finds the server object whose Identifier equals objectIdentifier; if none exists, there
        /// is nothing more to offer. A count mismatch, for example 12 total against 5 loaded, means
        /// more versions exist.
        /// </summary>
        private bool HasMoreVersions()
        {
            SharedFlowServerObject obj = this.adminSession.WorkflowAdminSession.ServerObjects.FirstOrDefault(
                x => x.Identifier == this.objectIdentifier);

            if (obj == null)
            {
                return false;
            }

            if (obj.TotalVersionCount != obj.Versions.Count)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        
        /// <summary>
        /// Empties the stored list in place, so any other holder of that same list reference sees
        /// it emptied too.
        /// </summary>
        public void ClearNodes()
        {
            versionNodes.Clear();
            objectIdentifier = Guid.Empty;
            loadedAllVersions = false;
            if (StructureChanged != null)
                StructureChanged(this, new TreePathEventArgs());
        }

        #region set shared version
        /// <summary>
        /// Set the versionIdentifier shared and mark it as the latest shared version
        /// </summary>
        /// <param name="versionIdentifier">The version to display as shared</param>
        public void SetNodeAsShared(Guid versionIdentifier)
        {
            // IsLatestShared is cleared on every version node so at most the matched one keeps it;
            // IsShared on the others stays unchanged. Non-version nodes such as LoadMoreNode are
            // skipped.
            foreach (var node in this.versionNodes)
            {
                FlowVersionNode version = node as FlowVersionNode;

                if (version != null)
                {
                    version.IsLatestShared = false;
                }

                if ((version != null) &&
                    (version.VersionIdentifier == versionIdentifier))
                {
                    version.IsShared = true;
                    version.IsLatestShared = true;
                }
            }
        }
        #endregion
    }
}
