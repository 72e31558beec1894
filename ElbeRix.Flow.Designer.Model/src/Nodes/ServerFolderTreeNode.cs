/*
 * A folder node whose children live in its own ChildNodes list; it counts as a leaf only while
 * that list is empty.
 */
using Aga.Controls.Tree;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElbeRix.Flow.Designer.Model.Nodes
{
    public class ServerFolderTreeNode : FolderContentTreeNode
    {
        public ServerFolderTreeNode(Guid folderIdentifier, Guid identifier, string name) : base(folderIdentifier, identifier, name)
        {
            this.ChildNodes = new List<Node>();
        }

        public List<Node> ChildNodes { get; set; }

        /// <summary>
        /// Setting ChildNodes to null makes this property throw.
        /// </summary>
        public override bool IsLeaf => !this.ChildNodes.Any();
    }
}
