using Aga.Controls.Tree;
using Aga.Controls.Tree.NodeControls;
using ElbeRix.Flow.Designer.Model.Nodes;
using ElbeRix.Flow.Designer.Properties;
using System.Drawing;

namespace ElbeRix.Flow.Designer.ServerContent
{
	/// <summary>
	/// Publish state icon for version nodes
	/// </summary>
	public class PublishStateIcon : NodeStateIcon
	{
		private readonly Image shipIcon;
		private readonly Image oldShipIcon;
		private readonly Image empty;

		public PublishStateIcon():base()
        {
			this.shipIcon = MakeTransparent(Properties.Resources.icon_published_workflow);
			this.oldShipIcon = MakeTransparent(Properties.Resources.ship_small_dimmed);
			// This is a 10x18 transparent placeholder. It keeps the column width constant for rows
			// without a ship icon.
			this.empty = MakeTransparent(new Bitmap(10, 18));
		}

		/// <summary>
		/// Get node icon. Method name is wrong, used as a setup for NodeStateIcon
		/// </summary>
		/// <param name="node">Current node</param>
		/// <returns></returns>
		protected override Image GetIcon(TreeNodeAdv node)
		{
			// Hide for all group headers
			if(node.Tag is TimeLineGroupHeader || node.Tag is TimeLineBreakRow)
			{
				return this.empty;
			}

			if(!(node.Tag is FlowVersionNode verNode))
			{
				return this.empty;
			}

			// Active workflow
			if(verNode.IsActive)
			{
				return this.shipIcon;
			}
			// Older published workflow
			if (verNode.HasBeenPublished)
			{
				return this.oldShipIcon;
			}
			// Unpublished workflow
			return this.empty;
		}
	}
}
