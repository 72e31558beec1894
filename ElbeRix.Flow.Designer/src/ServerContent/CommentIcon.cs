/*
 * Shows a small pen icon, with a default tooltip provider, on version nodes that carry a non-empty
 * comment, and nothing on any other node.
 */
using Aga.Controls.Tree;
using Aga.Controls.Tree.NodeControls;
using ElbeRix.Flow.Designer.Model;
using ElbeRix.Flow.Designer.Model.Nodes;
using ElbeRix.Flow.Designer.Properties;
using Image = System.Drawing.Image;

namespace ElbeRix.Flow.Designer.ServerContent
{	
	/// <summary>
	/// Icon showing a comment for version nodes
	/// </summary>
	public class CommentIcon : NodeIcon
	{
		private readonly Image commentIcon;

		/// <summary>
		/// Constructor
		/// </summary>
		public CommentIcon() : base()
		{
			// The pen resource is rescaled once to 10 by 10 pixels, and that one bitmap is
			// returned for every commented node.
			this.commentIcon = new System.Drawing.Bitmap(Resources.pen, new System.Drawing.Size(10, 10));
			this.ToolTipProvider = new DefaultToolTipProvider();
		}

		protected override Image GetIcon(TreeNodeAdv node)
		{			
			// A tag that is not a FlowVersionNode turns into null here, so it counts as having no
			// comment.
			if (!string.IsNullOrEmpty((node.Tag as FlowVersionNode)?.Comment))
			{
				return commentIcon;
			}
			return null;
		}
	}
}
