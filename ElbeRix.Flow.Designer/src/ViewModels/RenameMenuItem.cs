/*
 * Context-menu entry for renaming the selected node. Unlike the other entries it runs
 * synchronously through Action, and the view call gets no node, so the view decides which node is
 * renamed.
 */
using System.Collections.Generic;
using Aga.Controls.Tree;
using ElbeRix.Flow.Designer.Model.Nodes;
using ElbeRix.Flow.Designer.Presenter.Helpers;
using ElbeRix.Flow.Designer.Presenter.Interfaces;

namespace ElbeRix.Flow.Designer.ViewModels;

public class RenameMenuItem : StripMenuItemBase, IToolStripMenuItem
{
    private readonly List<Node> _nodes;
    private readonly TreeNodeAdv _advNode;
    private readonly Node _renameNode;
    private readonly bool _isThisLockedOrParentLocked;

    public RenameMenuItem(IServerContentView serverContentView, IdentifiableTreeNode node, List<Node> nodes, TreeNodeAdv advNode, bool isThisLockedOrParentLocked) : base(serverContentView, node)
    {
        _nodes = nodes;
        _advNode = advNode;
        // Null when there is no tree node or its Tag is not a Node; the package check in Enabled
        // then passes.
        _renameNode = _advNode?.Tag as Node;
        _isThisLockedOrParentLocked = isThisLockedOrParentLocked;
    }

    public override bool HasAction => true;

    public override bool HasDelegatedAction => false;

    public string Name => "Rename";

    public string Text => "Rename";

    /// <summary>
    /// Allowed only for exactly one selected node, when the view permits renaming, the node is
    /// outside any subscription, neither it nor its enclosing package is locked, and it is not an
    /// application package node.
    /// </summary>
    public bool Enabled => _nodes.Count == 1 && _serverContentView.AllowRename &&
                           !ServerContentTreeHelper.IsSubscribedOrChildOfSubscribed(_advNode) && !_isThisLockedOrParentLocked &&
                            (_renameNode as ServerApplicationPackageTreeNode) == null;

    public override void Action() => _serverContentView.RenameNodeMenuItemOnClick();
}
