/*
 * Context-menu entry, labelled with an ellipsis, that exports the selected nodes. Whether it is
 * enabled comes from the IsExportEnabled extension on the tree-control node, given the selection
 * and the view's drag-and-drop setting; the action passes the whole selection to the view.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Aga.Controls.Tree;
using ElbeRix.Flow.Designer.Model.Nodes;
using ElbeRix.Flow.Designer.Presenter.Extensions;
using ElbeRix.Flow.Designer.Presenter.Interfaces;

namespace ElbeRix.Flow.Designer.ViewModels
{
    public class ExportItem : StripMenuItemBase, IToolStripMenuItem
    {
        private readonly List<Node> _nodes;
        private readonly TreeNodeAdv _advNode;

        public ExportItem(IServerContentView serverContentView, IdentifiableTreeNode node, List<Node> nodes, TreeNodeAdv advNode)
            : base(serverContentView, node)
        {
            _nodes = nodes;
            _advNode = advNode;
        }

        #region IToolStripMenuItem Members

        public string Name
        {
            get { return "Export"; }
        }

        public string Text
        {
            get { return "Export..."; }
        }

        public bool Enabled
        {
            get { return IsEnable(); }
        }

        public override Task DelegatedAction()
        {
            return _serverContentView.ExportMenuItemOnClick(_nodes);
        }

        /// <summary>
        /// Runs on every Enabled query, so the result follows the current AllowDragAndDrop value
        /// rather than the value at construction.
        /// </summary>
        private bool IsEnable()
        {
            return _advNode.IsExportEnabled(_nodes, _serverContentView.AllowDragAndDrop);
        }

        #endregion //IToolStripMenuItem Members
    }
}
