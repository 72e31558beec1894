/*
 * Takes its identifier from the menu category, but its caption from the separate name argument.
 */
using ElbeRix.Flow.Communication.DC.MenuConfiguration;

namespace ElbeRix.Flow.Designer.Model.Nodes
{
    public class MenuCategoryNode : IdentifiableTreeNode
    {
        public MenuCategoryNode(SharedFlowMenuCategory category, string name) : base(category.Identifier, name)
        {

        }
    }
}
