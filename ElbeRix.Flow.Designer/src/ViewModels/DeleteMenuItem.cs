/*
 * Context-menu entry that deletes the selected tree nodes. It keeps the selection and the parent
 * package's lock flag from construction, uses them to decide whether it is enabled, and passes the
 * whole node list to the server content view when run.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Aga.Controls.Tree;
using ElbeRix.Flow.Designer.Model.Nodes;
using ElbeRix.Flow.Designer.Presenter.Interfaces;

namespace ElbeRix.Flow.Designer.ViewModels
{
    public class DeleteMenuItem : StripMenuItemBase, IToolStripMenuItem
    {
        private readonly List<Node> _nodes;
        private readonly bool _isParentPackageLocked;

        public DeleteMenuItem(IServerContentView serverContentView, IdentifiableTreeNode node, List<Node> nodes, bool isParentPackageLocked)
            : base(serverContentView, node)
        {
            _nodes = nodes;
            _isParentPackageLocked = isParentPackageLocked;
        }

        #region IToolStripMenuItem Members

        public string Name
        {
            get { return "Delete"; }
        }

        public string Text
        {
            get { return "Delete"; }
        }

        public bool Enabled
        {
            // Enabled needs three things: a non-empty selection, drag and drop allowed on the
            // view, and an unlocked parent package. An empty list disables it even when the other
            // two hold.
            get { return _nodes.Any() && _serverContentView.AllowDragAndDrop && !_isParentPackageLocked; }
        }

        public override Task DelegatedAction()
        {
            return _serverContentView.DeleteMenuItemOnClick(_nodes);
        }

        #endregion //IToolStripMenuItem Members
    }
}
