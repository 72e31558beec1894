/*
 * Context-menu entry that opens the schedule configuration for a single event or workflow server
 * object. It is disabled when the object sits in a locked package.
 */
using Aga.Controls.Tree;
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;
using ElbeRix.Flow.Designer.Model.Nodes;
using ElbeRix.Flow.Designer.Presenter.Interfaces;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ElbeRix.Flow.Designer.ViewModels;

public class ScheduleItem : StripMenuItemBase, IToolStripMenuItem
{
    private readonly List<Node> _nodes;
    private readonly ServerObjectTreeNode _serverObjectTreeNode;
    private readonly bool _isParentPackageLocked;

    public ScheduleItem(IServerContentView serverContentView, ServerObjectTreeNode node, List<Node> nodes, bool isParentPackageLocked) : base(serverContentView, node)
    {
        _serverObjectTreeNode = node;
        _nodes = nodes;
        _isParentPackageLocked = isParentPackageLocked;
    }

    public string Name => "Schedule";

    public string Text => "Schedule...";

    /// <summary>
    /// _node and _serverObjectTreeNode are the same constructor argument, so the null test on _node
    /// guards the Type reads. With several nodes selected, the count test fails first and the rest
    /// is skipped.
    /// </summary>
    public bool Enabled => _nodes.Count == 1 && _node != null && !_isParentPackageLocked &&
        (_serverObjectTreeNode.Type == ServerObjectType.Event || _serverObjectTreeNode.Type == ServerObjectType.Workflow);

    public override Task DelegatedAction() => _serverContentView.ShowScheduleConfiguration(_serverObjectTreeNode);
}
