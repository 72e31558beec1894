/*
 * Context-menu entry that opens the link generator for a single event or workflow server object,
 * with both flags passed as false. It is disabled when the object sits in a locked package.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Aga.Controls.Tree;
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;
using ElbeRix.Flow.Designer.Model.Nodes;
using ElbeRix.Flow.Designer.Presenter.Interfaces;

namespace ElbeRix.Flow.Designer.ViewModels;

public class WebLinkMenuItem : StripMenuItemBase, IToolStripMenuItem
{
    private readonly List<Node> _nodes;
    private readonly ServerObjectTreeNode _serverObjectTreeNode;
    private readonly bool _isParentPackageLocked;

    public WebLinkMenuItem(IServerContentView serverContentView, ServerObjectTreeNode node, List<Node> nodes, bool isParentPackageLocked) : base(serverContentView, node)
    {
        _serverObjectTreeNode = node;
        _nodes = nodes;
        _isParentPackageLocked = isParentPackageLocked;
    }

    public string Name => "Generate Web Link...";

    public string Text => "Generate Web Link...";

    /// <summary>
    /// The null test matters because the factory passes the selected node cast to
    /// ServerObjectTreeNode, which is null for any other node type or no selection. The count test
    /// runs first.
    /// </summary>
    public bool Enabled => _nodes.Count == 1 && _serverObjectTreeNode != null && !_isParentPackageLocked &&
                           (_serverObjectTreeNode.Type == ServerObjectType.Event || _serverObjectTreeNode.Type == ServerObjectType.Workflow);

    public override Task DelegatedAction() => _serverContentView.ShowLinkGenerator(_serverObjectTreeNode, false, false);
}
