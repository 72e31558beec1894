/*
 * Context-menu entry that duplicates one server object. The selection list, the tree-control node
 * and the parent lock flag only decide whether it is enabled; the action itself works on the
 * single base node.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Aga.Controls.Tree;
using ElbeRix.Flow.Designer.Model.Nodes;
using ElbeRix.Flow.Designer.Presenter.Helpers;
using ElbeRix.Flow.Designer.Presenter.Interfaces;

namespace ElbeRix.Flow.Designer.ViewModels
{
    public class DuplicateMenuItem : StripMenuItemBase, IToolStripMenuItem
    {
        private readonly List<Node> _nodes;
        private readonly TreeNodeAdv _advNode;
        private readonly bool _isParentPackageLocked;

        public DuplicateMenuItem(IServerContentView serverContentView, IdentifiableTreeNode node, List<Node> nodes, TreeNodeAdv advNode, bool isParentPackageLocked)
            : base(serverContentView, node)
        {
            _nodes = nodes;
            _advNode = advNode;
            _isParentPackageLocked = isParentPackageLocked;
        }

        #region IToolStripMenuItem Members

        public string Name
        {
            get { return "Duplicate"; }
        }

        public string Text
        {
            get { return "Duplicate"; }
        }

        public bool Enabled
        {
            // Enabled only when exactly one node is selected, that node is a ServerObjectTreeNode,
            // the helper finds the tree-control node neither subscribed nor under a subscribed
            // node, and the package is unlocked. Selecting two nodes disables it.
            get { return _nodes.Count == 1 && _node is ServerObjectTreeNode && !ServerContentTreeHelper.IsSubscribedOrChildOfSubscribed(_advNode) && !_isParentPackageLocked; }
        }

        public override Task DelegatedAction()
        {
            return _serverContentView.DuplicateNodeMenuItemOnClick(_node);
        }

        #endregion //IToolStripMenuItem Members
    }
}
