/*
 * An application package entry inside a folder, always shown as a leaf.
 */
using System;

namespace ElbeRix.Flow.Designer.Model.Nodes
{
    public class ServerApplicationPackageTreeNode : FolderContentTreeNode
    {
        public ServerApplicationPackageTreeNode(Guid folderIdentifier, Guid identifier, string name) : base(folderIdentifier, identifier, name)
        {
        }

        public override bool IsLeaf => true;
    }
}
