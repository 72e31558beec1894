/*
 * Sub-entry labelled "Menu" that is always enabled and asks the view, through NewMenuOnClick, to
 * create a menu under the clicked node.
 */
using System.Threading.Tasks;
using Aga.Controls.Tree;
using ElbeRix.Flow.Designer.Model.Nodes;
using ElbeRix.Flow.Designer.Presenter.Interfaces;

namespace ElbeRix.Flow.Designer.ViewModels
{
    public class NewMenuItem : StripMenuItemBase, IToolStripMenuItem
    {
        public NewMenuItem(IServerContentView serverContentView, IdentifiableTreeNode node)
            : base(serverContentView, node)
        {
        }

        #region IToolStripMenuItem Members

        public string Name
        {
            get { return "Menu"; }
        }

        public string Text
        {
            get { return "Menu"; }
        }

        public bool Enabled
        {
            get { return true; }
        }

        public override Task DelegatedAction()
        {
            // The returned task comes straight from the view, so any failure in NewMenuOnClick
            // surfaces through it.
            return _serverContentView.NewMenuOnClick(_node);
        }

        #endregion //IToolStripMenuItem Members
    }
}
