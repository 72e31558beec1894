/*
 * Adds to an identifiable node a read-only identifier of its category, fixed at construction; both
 * menu item nodes derive from it.
 */
using System;

namespace ElbeRix.Flow.Designer.Model.Nodes
{
    public class CategorizedIdentifiableTreeNode : IdentifiableTreeNode
    {
        public CategorizedIdentifiableTreeNode(Guid categoryIdentifier, Guid identifier, string name)
            : base(identifier, name)
        {
            this.CategoryIdentifier = categoryIdentifier;
        }

        public Guid CategoryIdentifier { get; }
    }
}
