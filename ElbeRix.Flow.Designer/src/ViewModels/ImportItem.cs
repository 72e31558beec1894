/*
 * Context-menu entry that imports into the clicked node. The constructor records once whether that
 * node is a package settings or package folder node. Enabled then runs a short chain of checks,
 * and the view's import handler receives the node.
 */
using System.Threading.Tasks;
using Aga.Controls.Tree;
using ElbeRix.Flow.Designer.Model.Nodes;
using ElbeRix.Flow.Designer.Presenter.Interfaces;

namespace ElbeRix.Flow.Designer.ViewModels
{
    public class ImportItem : StripMenuItemBase, IToolStripMenuItem
    {
        private readonly bool IsPackageSettingOrApplicationFolder;        
        private readonly bool IsChildOfPackage;

        public ImportItem(IServerContentView serverContentView, IdentifiableTreeNode node, bool IsChildOfPackage)
            : base(serverContentView, node)
        {
            IsPackageSettingOrApplicationFolder = _node is ServerApplicationPackageTreeNode || _node is ServerApplicationPackageFolderTreeNode;
            this.IsChildOfPackage = IsChildOfPackage;
        }

        #region IToolStripMenuItem Members

        public string Name
        {
            get { return "Import"; }
        }

        public string Text
        {
            get { return "Import..."; }
        }

        public bool Enabled
        {
            get { return EnableItem(); }
        }

        public override Task DelegatedAction()
        {
            return _serverContentView.ImportMenuItemOnClick(_node);
        }

        private bool EnableItem()
        {
            // A null node enables the entry even when drag and drop is off, because this test
            // comes first.
            if (_node == null)
            {
                return true;
            }

            if (!_serverContentView.AllowDragAndDrop)
            {
                return false;
            }

            // Only object and folder nodes can take an import; any other node type disables the
            // entry here.
            if (!(_node is ServerObjectTreeNode) && !(_node is ServerFolderTreeNode))
            {
                return false;
            }

            // Nodes inside a package, and package settings or package folder nodes themselves,
            // stay excluded even after the earlier checks pass.
            if (IsChildOfPackage || IsPackageSettingOrApplicationFolder)
            {
                return false;
            }

            return true;
        }

        #endregion //IToolStripMenuItem Members
    }
}
