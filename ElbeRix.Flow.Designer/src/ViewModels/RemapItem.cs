/*
 * Context-menu entry that starts a remap of one server object through the view's
 * RemapMenuItemOnClick, passing the server object rather than the tree node.
 */
using System.Threading.Tasks;
using Aga.Controls.Tree;
using ElbeRix.Flow.Designer.Model.Nodes;
using ElbeRix.Flow.Designer.Presenter.Helpers;
using ElbeRix.Flow.Designer.Presenter.Interfaces;

namespace ElbeRix.Flow.Designer.ViewModels;

public class RemapItem : StripMenuItemBase, IToolStripMenuItem
{
    private readonly ServerObjectTreeNode _serverObjectTreeNode;
    private readonly TreeNodeAdv _advNode;
    public RemapItem(IServerContentView serverContentView, ServerObjectTreeNode node, TreeNodeAdv treeNodeAdv) : base(serverContentView, node)
    {
        _serverObjectTreeNode = node;
        _advNode = treeNodeAdv;
    }

    public string Name => "Remap";

    public string Text => "Remap";

    /// <summary>
    /// Needs both the object's lock by the current user and a tree position outside any
    /// subscription; the factory only builds this item when the lock half already holds.
    /// </summary>
    public bool Enabled => _serverObjectTreeNode.LockedByCurrentUser &&
                           !ServerContentTreeHelper.IsSubscribedOrChildOfSubscribed(_advNode);

    public override Task DelegatedAction() => _serverContentView.RemapMenuItemOnClick(_serverObjectTreeNode);
}
