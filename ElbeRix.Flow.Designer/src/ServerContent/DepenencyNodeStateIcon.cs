/*
 * Chooses a 24-pixel icon for rows of the dependency tree according to the server object type of
 * the row's model. The three images are loaded once in the constructor and reused for every row.
 * Rows that are not dependency-tree rows fall back to the base state-icon behaviour.
 */
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;
using System.Drawing;
using ElbeRix.Flow.Designer.Model;
using Aga.Controls.Tree.NodeControls;
using Aga.Controls.Tree;

namespace ElbeRix.Flow.Designer.ServerContent
{
	/// <summary>
	/// Icon for dependency tree nodes
	/// </summary>
	public class DepenencyNodeStateIcon : NodeStateIcon
	{
		private Image workflowFragment;
		private Image workflowMachine;
		private Image workflowUser;

		/// <summary>
		/// Constructor
		/// </summary>
		public DepenencyNodeStateIcon():base()
		{
			workflowFragment = ImageManager.GetImageBySize("workflow-fragment", 24);
			workflowMachine = ImageManager.GetImageBySize("workflow-machine", 24);
			workflowUser = ImageManager.GetImageBySize("workflow-user", 24);
		}

		/// <summary>
		/// Gets icon
		/// </summary>
		/// <param name="node">Current node</param>
		/// <returns></returns>
		protected override Image GetIcon(TreeNodeAdv node)
		{
			// This branch needs both a TreeNode tag and a DependencyTree model. A row that passes
			// the check but has a type other than the three listed gets null and shows no icon,
			// not the base icon.
			if(node.Tag is TreeNode treeNode && treeNode.Model is DependencyTree treeModel)
			{
				switch (treeModel.Type)
				{
					case ServerObjectType.User:
						return workflowUser;
					case ServerObjectType.Fragment:
						return workflowFragment;
					case ServerObjectType.Machine:
						return workflowMachine;
				}

				return null;
			}
			// Any other kind of row is drawn by the inherited NodeStateIcon logic.
			return base.GetIcon(node);			
		}
	}
}
