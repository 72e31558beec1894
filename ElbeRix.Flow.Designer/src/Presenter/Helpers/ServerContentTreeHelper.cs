/*
 * Tells whether a tree node lies within a subscription in the server content tree.
 */
namespace ElbeRix.Flow.Designer.Presenter.Helpers
{
    using Aga.Controls.Tree;
    using ElbeRix.Flow.Designer.Model.Nodes;

    public static class ServerContentTreeHelper
    {
        /// <summary>
        /// Checks the node's own Tag, then recurses through its parents to the root, so any
        /// subscription ancestor makes the result true.
        /// </summary>
        public static bool IsSubscribedOrChildOfSubscribed(this TreeNodeAdv node)
        {
            if (node.Tag is SubscriptionTreeNode)
            {
                return true;
            }

            if (node.Parent != null)
            {
                return node.Parent.IsSubscribedOrChildOfSubscribed();
            }

            return false;
        }
    }
}
