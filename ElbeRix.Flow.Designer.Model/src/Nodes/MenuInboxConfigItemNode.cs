/*
 * Menu node for an inbox configuration, identified by the inbox item's identifier and placed under
 * the given category.
 */
using ElbeRix.Flow.Communication.DC;
using System;

namespace ElbeRix.Flow.Designer.Model.Nodes
{
    public class MenuInboxConfigItemNode : CategorizedIdentifiableTreeNode, IImageStringNode
    {
        public MenuInboxConfigItemNode(SharedInboxConfiguration inboxItem, Guid categoryIdentifier, string name) : base(categoryIdentifier, inboxItem.Identifier, name)
        {
            // A null icon becomes an empty string, so ImageString never starts out null.
            ImageString = inboxItem.IconString ?? string.Empty;
        }

        public string ImageString { get; set; }
    }
}
