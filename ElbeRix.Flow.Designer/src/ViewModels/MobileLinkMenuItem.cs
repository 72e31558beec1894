/*
 * Context-menu entry that opens the link generator for a single workflow object, passing false as
 * the last argument to ShowLinkGenerator. Unlike the deep-link entry, it has no package lock
 * check.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Aga.Controls.Tree;
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;
using ElbeRix.Flow.Designer.Model.Nodes;
using ElbeRix.Flow.Designer.Presenter.Interfaces;

namespace ElbeRix.Flow.Designer.ViewModels
{
    public class MobileLinkMenuItem : StripMenuItemBase, IToolStripMenuItem
    {
        private readonly List<Node> _nodes;
        private readonly ServerObjectTreeNode _serverObjectTreeNode;

        public MobileLinkMenuItem(IServerContentView serverContentView, ServerObjectTreeNode node, List<Node> nodes)
            : base(serverContentView, node)
        {
            _serverObjectTreeNode = node;
            _nodes = nodes;
        }

        #region IToolStripMenuItem Members

        public string Name
        {
            get { return "Generate Mobile Link (iOS, UWP)..."; }
        }

        public string Text
        {
            get { return "Generate Mobile Link (iOS, UWP)..."; }
        }

        public bool Enabled
        {
            // Enabled only when exactly one node is selected, the base node is not null and the
            // object's Type is Workflow. With several nodes selected it stays disabled, even if
            // the clicked one is a workflow.
            get { return _nodes.Count == 1 && _node != null && _serverObjectTreeNode.Type == ServerObjectType.Workflow; }
        }

        public override Task DelegatedAction()
        {
            return _serverContentView.ShowLinkGenerator(_serverObjectTreeNode, true, false);
        }

        #endregion //IToolStripMenuItem Members
    }
}
