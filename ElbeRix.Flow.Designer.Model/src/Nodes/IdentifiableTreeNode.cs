/*
 * A tree node carrying a read-only Guid set at construction; the name is passed to Node as its
 * text.
 */
using Aga.Controls.Tree;
using System;

namespace ElbeRix.Flow.Designer.Model.Nodes
{
    public class IdentifiableTreeNode : Node
    {
        public IdentifiableTreeNode(Guid identifier, string name) : base(name)
        {
            this.Identifier = identifier;
        }

        public Guid Identifier { get; }
    }
}
