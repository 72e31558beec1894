using Aga.Controls.Tree;
using Aga.Controls.Tree.NodeControls;
using ElbeRix.Flow.Designer.Model.Nodes;
using ElbeRix.Flow.Designer.Properties;
using System.Drawing;

namespace ElbeRix.Flow.Designer.ServerContent
{
	/// <summary>
	/// Schedule icon for server nodes
	/// </summary>
	public class ScheduledIconControl : NodeStateIcon
	{
		/// <summary>
		/// A single static resource image is shared by all instances and rows.
		/// </summary>
		private static readonly Image scheduleIcon = Resources.schedule_clock;

		/// <summary>
		/// Get node icon. Method name is wrong, used as a setup for NodeStateIcon
		/// </summary>
		/// <param name="node">Current node</param>
		/// <returns></returns>
		protected override Image GetIcon(TreeNodeAdv node)
		{
			// Only scheduled server objects show the clock. Other nodes return null and show no
			// icon.
			if (node.Tag is ServerObjectTreeNode treeNode && treeNode.Scheduled)
			{
				return scheduleIcon;
			}
			return null;
		}
	}
}
