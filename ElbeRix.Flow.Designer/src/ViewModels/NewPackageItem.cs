/*
 * Sub-entry that asks the view to create an application package folder under the clicked node.
 */
using System.Threading.Tasks;
using Aga.Controls.Tree;
using ElbeRix.Flow.Designer.Model.Nodes;
using ElbeRix.Flow.Designer.Presenter.Interfaces;

namespace ElbeRix.Flow.Designer.ViewModels
{
    public class NewPackageItem : StripMenuItemBase, IToolStripMenuItem
    {
        public NewPackageItem(IServerContentView serverContentView, IdentifiableTreeNode node)
            : base(serverContentView, node)
        {
        }

        #region IToolStripMenuItem Members

        public string Name
        {
            get { return "Package"; }
        }

        public string Text
        {
            get { return "Package"; }
        }

        public bool Enabled
        {
            // Disabled when the clicked node is already a package folder, so this entry does not
            // create a package inside a package. Any other node type, or a null node, enables it.
            get { return !(_node is ServerApplicationPackageFolderTreeNode); }
        }

        public override Task DelegatedAction()
        {
            return _serverContentView.NewApplicationPackageFolderOnClick(_node);
        }

        #endregion //IToolStripMenuItem Members
    }
}
