/*
 * Context-menu entry that hands the target node to the view's subscribe handling. It is disabled
 * for application package folders and anything inside a package.
 */
using Aga.Controls.Tree;
using ElbeRix.Flow.Designer.Model.Nodes;
using ElbeRix.Flow.Designer.Presenter.Interfaces;
using System.Threading.Tasks;

namespace ElbeRix.Flow.Designer.ViewModels;

public class SubscribeItem : StripMenuItemBase, IToolStripMenuItem
{
    private readonly bool isChildOfPackage;

    public SubscribeItem(IServerContentView serverContentView, IdentifiableTreeNode node, bool isChildOfPackage): base(serverContentView, node)
    {
        this.isChildOfPackage = isChildOfPackage;
    }

    public string Name => "Subscribe";

    public string Text => "Subscribe...";

    public bool Enabled => 
        !(_node is ServerApplicationPackageFolderTreeNode) &&
        !isChildOfPackage;

    /// <summary>
    /// The reference cast passes null through unchanged when there is no target node.
    /// </summary>
    public override Task DelegatedAction() => _serverContentView.SubscribeMenuItemOnClick((Node)_node);

}
