/*
 * Sub-entry that is always enabled and asks the view, through NewFolderOnClick, to create a folder
 * under the clicked node.
 */
using System.Threading.Tasks;
using Aga.Controls.Tree;
using ElbeRix.Flow.Designer.Model.Nodes;
using ElbeRix.Flow.Designer.Presenter.Interfaces;

namespace ElbeRix.Flow.Designer.ViewModels
{
    public class NewFolderItem : StripMenuItemBase, IToolStripMenuItem
    {
        public NewFolderItem(IServerContentView serverContentView, IdentifiableTreeNode node)
            : base(serverContentView, node)
        {
        }

        #region IToolStripMenuItem Members

        public string Name
        {
            get { return "Folder"; }
        }

        public string Text
        {
            get { return "Folder"; }
        }

        public bool Enabled
        {
            // Always true, so any restriction has to come from the code that decides whether this
            // entry is added at all.
            get { return true; }
        }

        public override Task DelegatedAction()
        {
            return _serverContentView.NewFolderOnClick(_node);
        }

        #endregion //IToolStripMenuItem Members
    }
}
