using Aga.Controls.Tree;
using Aga.Controls.Tree.NodeControls;

namespace ElbeRix.Flow.Designer.Model
{
  /// <summary>
  /// Supports tool tips on nodes
  /// </summary>
  public class DefaultToolTipProvider : IToolTipProvider
  {
    #region [ IToolTipProvider Members ]

    /// <summary>
    /// Gets the tool tip.
    /// </summary>
    /// <param name="node">The node.</param>
    /// <param name="nodeControl">The node control.</param>

	public string GetToolTip(TreeNodeAdv node, NodeControl nodeControl)
	{

	   // Nodes whose Tag does not implement IToolTipNode get an empty tool tip, not null, so every
	   // node can be asked safely.
	   var n = node.Tag as IToolTipNode;
	   return n == null ? string.Empty : n.ToolTip;
	}

    #endregion
  }
}
