/*
 * Adds the containing folder's identifier to an identifiable node; the server folder, object, menu
 * and package nodes derive from it.
 */
using System;

namespace ElbeRix.Flow.Designer.Model.Nodes
{
    public class FolderContentTreeNode : IdentifiableTreeNode
    {
        public FolderContentTreeNode(Guid folderIdentifier, Guid identifier, string name)
            : base(identifier, name)
        {
            this.FolderIdentifier = folderIdentifier;
        }

        public Guid FolderIdentifier { get; }
    }
}
