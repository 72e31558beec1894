/*
 * Context-menu entry that locks an application package folder. It keeps the typed folder node so
 * it can read the node's Locked flag and pass the node to SetPackageLockStatus with true.
 */
using System.Threading.Tasks;
using ElbeRix.Flow.Designer.Model.Nodes;
using ElbeRix.Flow.Designer.Presenter.Interfaces;

namespace ElbeRix.Flow.Designer.ViewModels
{
    public class LockItem : StripMenuItemBase, IToolStripMenuItem
    {
        private readonly ServerApplicationPackageFolderTreeNode _serverFolderTreeNode;

        public LockItem(IServerContentView serverContentView, ServerApplicationPackageFolderTreeNode node)
            : base(serverContentView, node)
        {
            _serverFolderTreeNode = node;
        }

        #region IToolStripMenuItem Members

        public string Name
        {
            get { return "Lock"; }
        }

        public string Text
        {
            get { return "Lock"; }
        }

        public bool Enabled
        {
            // Disabled once the folder is already locked. The flag is read on each query, so the
            // entry follows later changes to Locked.
            get { return !_serverFolderTreeNode.Locked; }
        }

        public override Task DelegatedAction()
        {
            return _serverContentView.SetPackageLockStatus(_serverFolderTreeNode, true);
        }

        #endregion //IToolStripMenuItem Members
    }
}
