using Aga.Controls.Tree;
using Aga.Controls.Tree.NodeControls;
using ElbeRix.Flow.Designer.Model.Nodes;
using ElbeRix.Flow.Designer.Properties;
using System.Drawing;

namespace ElbeRix.Flow.Designer.ServerContent
{
	/// <summary>
	/// Lock icon for server nodes
	/// </summary>
	public class PackageLockControl : NodeStateIcon
	{
		/// <summary>
		/// A single static resource image is shared by all instances and is never disposed here.
		/// </summary>
		static readonly Image lockIcon = Resources.locked_package;

		/// <summary>
		/// Get node icon. Method name is wrong, used as a setup for NodeStateIcon
		/// </summary>
		/// <param name="node">Current node</param>
		/// <returns></returns>
		protected override Image GetIcon(TreeNodeAdv node)
		{
			// Only locked package folders show the lock. Other nodes return null and show no icon.
			if (node.Tag is ServerApplicationPackageFolderTreeNode treeNode && treeNode.Locked)
			{
				return lockIcon;
			}

			return null;
		}
	}
}
