/*
 * Context-menu entry that is always enabled and calls RefreshMenuItemOnClick on the view. The
 * clicked node goes to the base class, but the refresh call does not use it.
 */
using System.Threading.Tasks;
using Aga.Controls.Tree;
using ElbeRix.Flow.Designer.Model.Nodes;
using ElbeRix.Flow.Designer.Presenter.Interfaces;

namespace ElbeRix.Flow.Designer.ViewModels
{
    public class RefreshItem : StripMenuItemBase, IToolStripMenuItem
    {
        public RefreshItem(IServerContentView serverContentView, IdentifiableTreeNode node)
            : base(serverContentView, node)
        {
        }

        #region IToolStripMenuItem Members

        public string Name
        {
            get { return "Refresh"; }
        }

        public string Text
        {
            get { return "Refresh"; }
        }

        public bool Enabled
        {
            // No state is checked, so refresh stays available even when AllowDragAndDrop is false
            // or the package is locked.
            get { return true; }
        }

        public override Task DelegatedAction()
        {
            return _serverContentView.RefreshMenuItemOnClick();
        }

        #endregion //IToolStripMenuItem Members
    }
}
