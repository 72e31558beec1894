/*
 * Context-menu entry that clears an application package folder's lock by calling
 * SetPackageLockStatus with false. The factory creates it only for folders already locked, so
 * Enabled is then true.
 */
using System.Threading.Tasks;
using ElbeRix.Flow.Designer.Model.Nodes;
using ElbeRix.Flow.Designer.Presenter.Interfaces;

namespace ElbeRix.Flow.Designer.ViewModels;

public class UnLockItem : StripMenuItemBase, IToolStripMenuItem
{
    private readonly ServerApplicationPackageFolderTreeNode _serverFolderTreeNode;
    public UnLockItem(IServerContentView serverContentView, ServerApplicationPackageFolderTreeNode node): base(serverContentView, node)
    {
        _serverFolderTreeNode = node;
    }

    public string Name => "Unlock";

    public string Text => "Unlock";

    public bool Enabled => _serverFolderTreeNode.Locked;

    public override Task DelegatedAction() => _serverContentView.SetPackageLockStatus(_serverFolderTreeNode, false);

}
