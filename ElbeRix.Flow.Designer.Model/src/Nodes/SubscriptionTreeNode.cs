/*
 * A folder-style node with a flag telling whether it is the latest version; it starts with an
 * empty ChildNodes list and is a leaf while that list stays empty.
 */
using Aga.Controls.Tree;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElbeRix.Flow.Designer.Model.Nodes
{
    public class SubscriptionTreeNode : ServerFolderTreeNode
    {
        public SubscriptionTreeNode(Guid folderIdentifier, Guid identifier, string name, bool isLatestVersion) : base(folderIdentifier, identifier, name)
        {
            this.ChildNodes = new List<Node>();
            this.IsLatestVersion = isLatestVersion;
        }

        public override bool IsLeaf => !this.ChildNodes.Any();

        public bool IsLatestVersion { get; private set; }
    }
}
