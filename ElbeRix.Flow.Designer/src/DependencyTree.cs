/*
 * A node in a tree of workflow dependencies that holds its identifier, server object type, name,
 * child nodes and a link to its parent, with a check that walks up the parent chain.
 */
using System;
using System.Collections.Generic;
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;

namespace ElbeRix.Flow.Designer
{
    public class DependencyTree
    {
        public ServerObjectType? Type { get; set; }
        public string WorkFlowName { get; set; }
        public List<DependencyTree> Children { get; set; }
        public Guid Identifier { get; internal set; }
        public DependencyTree? ParentOrNull { get; internal set; }

        public DependencyTree(Guid Identifier, ServerObjectType? Type, string WorkFlowName, List<DependencyTree> Children, DependencyTree? ParentOrNull)
        {
            this.Identifier = Identifier;
            this.Type = Type;
            this.WorkFlowName = WorkFlowName;
            this.Children = Children;
            this.ParentOrNull = ParentOrNull;
        }

        /// <summary>
        /// Only ancestors are tested, starting from the parent, so the node's own Identifier does
        /// not count. For a chain A above B above C, C.ContainsParent(A's identifier) is true,
        /// while C.ContainsParent(C's identifier) is false unless an ancestor shares it.
        /// </summary>
        internal bool ContainsParent(Guid dependency)
        {
            return CheckIfMeOrParentIsIdentifier(dependency, ParentOrNull);
        }

        private static bool CheckIfMeOrParentIsIdentifier(Guid identifier, DependencyTree? tree)
        {
            if (tree == null)
            {
                return false;
            } 
            if (tree.Identifier == identifier)
            {
                return true;
            }
            return CheckIfMeOrParentIsIdentifier(identifier, tree.ParentOrNull);
        }
    }
}
