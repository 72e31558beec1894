/*
 * Context-menu entry that opens the link generator for a single workflow object and is blocked
 * inside a locked package. It differs from MobileLinkMenuItem only in the lock check, the label
 * and the third argument passed to ShowLinkGenerator.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Aga.Controls.Tree;
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;
using ElbeRix.Flow.Designer.Model.Nodes;
using ElbeRix.Flow.Designer.Presenter.Interfaces;

namespace ElbeRix.Flow.Designer.ViewModels
{
    public class MobileDeepLinkMenuItem : StripMenuItemBase, IToolStripMenuItem
    {
        private readonly List<Node> _nodes;
        private readonly ServerObjectTreeNode _serverObjectTreeNode;
        private readonly bool _isParentPackageLocked;

        public MobileDeepLinkMenuItem(IServerContentView serverContentView, ServerObjectTreeNode node, List<Node> nodes, bool isParentPackageLocked)
            : base(serverContentView, node)
        {
            _serverObjectTreeNode = node;
            _nodes = nodes;
            _isParentPackageLocked = isParentPackageLocked;
        }

        #region IToolStripMenuItem Members

        public string Name
        {
            get { return "Generate App URL..."; }
        }

        public string Text
        {
            get { return "Generate App URL..."; }
        }

        public bool Enabled
        {
            get
            {
                // Needs exactly one selected node, a non-null base node, an object of type
                // Workflow and an unlocked parent package. The null test comes before the Type
                // read, so && stops evaluating before Type is touched.
                return _nodes.Count == 1 && _node != null && _serverObjectTreeNode.Type == ServerObjectType.Workflow && !_isParentPackageLocked;
            }
        }

        public override Task DelegatedAction()
        {
            // The final true is the only argument that differs from the call in
            // MobileLinkMenuItem.
            return _serverContentView.ShowLinkGenerator(_serverObjectTreeNode, true, true);
        }

        #endregion //IToolStripMenuItem Members
    }
}
