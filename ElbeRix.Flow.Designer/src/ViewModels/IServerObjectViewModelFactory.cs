using System.Collections.Generic;
using Aga.Controls.Tree;
using ElbeRix.Coding.FeatureFlags;
using ElbeRix.Flow.Designer.Presenter.Interfaces;

namespace ElbeRix.Flow.Designer.ViewModels
{
    /// <summary>
    /// Builds the sections of the server content context menu for the selected nodes.
    /// </summary>
    public interface IServerObjectViewModelFactory
    {
        List<List<IToolStripMenuItem>> GetToolStripMenuSectionsForNode(List<Node> nodes, TreeNodeAdv selectedNode, IServerContentView serverContentView, HashSet<FlowFeature> features);
    }
}
