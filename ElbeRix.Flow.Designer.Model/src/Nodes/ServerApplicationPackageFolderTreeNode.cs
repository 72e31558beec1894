/*
 * A server folder node tied to an application package, holding the package identifier and a lock
 * flag. Both stay settable, and the node keeps the folder's child list and leaf rule.
 */
using System;

namespace ElbeRix.Flow.Designer.Model.Nodes
{
    public class ServerApplicationPackageFolderTreeNode : ServerFolderTreeNode
    {
        public ServerApplicationPackageFolderTreeNode(Guid folderIdentifier, Guid identifier, string name, Guid applicationPackageId, bool locked) : base(folderIdentifier, identifier, name)
        {
            this.ApplicationPackageIdentifier = applicationPackageId;
            this.Locked = locked;
        }

        public Guid ApplicationPackageIdentifier { get; set; }

        public bool Locked { get; set; }
    }
}
