/*
 * A menu entry inside a server folder, always shown as a leaf.
 */
using System;

namespace ElbeRix.Flow.Designer.Model.Nodes
{
    public class ServerMenuTreeNode : FolderContentTreeNode
    {
        public ServerMenuTreeNode(Guid folderIdentifier, Guid identifier, string name) : base(folderIdentifier, identifier, name)
        {
        }

        public override bool IsLeaf => true;
    }
}
