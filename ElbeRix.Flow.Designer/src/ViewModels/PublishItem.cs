/*
 * Context-menu entry that publishes the selected nodes. The constructor records once whether the
 * clicked node is a package settings node, and the whole selection goes to PublishMenuItemOnClick.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Aga.Controls.Tree;
using ElbeRix.Flow.Designer.Model.Nodes;
using ElbeRix.Flow.Designer.Presenter.Interfaces;

namespace ElbeRix.Flow.Designer.ViewModels
{
    public class PublishItem : StripMenuItemBase, IToolStripMenuItem
    {
        private readonly List<Node> _nodes;
        private readonly bool IsPackageSettings;

        public PublishItem(IServerContentView serverContentView, IdentifiableTreeNode node, List<Node> nodes)
            : base(serverContentView, node)
        {
            _nodes = nodes;

            // Tested once, on the constructor argument directly; later changes to the node cannot
            // alter it.
            IsPackageSettings = node is ServerApplicationPackageTreeNode;
        }

        #region IToolStripMenuItem Members

        public string Name
        {
            get { return "Publish"; }
        }

        public string Text
        {
            get { return "Publish"; }
        }

        public bool Enabled
        {
            // Disabled for menu nodes and package settings nodes, or when the view disallows drag
            // and drop. Unlike Delete, an empty selection does not disable it.
            get { return !(_node is ServerMenuTreeNode) && _serverContentView.AllowDragAndDrop && !IsPackageSettings; }
        }

        public override Task DelegatedAction()
        {
            return _serverContentView.PublishMenuItemOnClick(_nodes);
        }

        #endregion //IToolStripMenuItem Members
    }
}
