using Aga.Controls.Tree;
using Aga.Controls.Tree.NodeControls;
using ElbeRix.Flow.Designer.Model;
using ElbeRix.Flow.Designer.Model.Nodes;
using ElbeRix.Flow.Designer.Properties;
using System;
using System.Drawing;

namespace ElbeRix.Flow.Designer.ServerContent
{
	/// <summary>
	/// Icon for showing warnings
	/// </summary>
	public class MenuWarningIconControl : NodeStateIcon
	{
		private Image warningIcon;
		private Image infoIcon;

		/// <summary>
		/// Occurs when a node is about to be edited
		/// </summary>
		public event EventHandler<IdentifiableTreeNode> EditNode;

		/// <summary>
		/// Constructor
		/// </summary>
		public MenuWarningIconControl() : base()
		{
			// The resources are scaled to 16x16 copies. These copies are owned and disposed by
			// this control.
			this.warningIcon = new Bitmap(Resources.warning, new Size(16, 16));
			this.infoIcon = new Bitmap(Resources.soft_warning, new Size(16, 16));
			base.ToolTipProvider = new DefaultToolTipProvider();
		}

		/// <summary>
		/// Get node icon. Method name is wrong, used as a setup for NodeStateIcon
		/// </summary>
		/// <param name="node">Current node</param>
		/// <returns></returns>
		protected override Image GetIcon(TreeNodeAdv node)
		{
			// Only workflow items with a tooltip show an icon. The tooltip text is what the icon
			// explains.
			if (node.Tag is MenuWorkflowItemNode menu && !string.IsNullOrEmpty(menu.ToolTip))
			{
				// A SoftWarning of false gives the warning icon. Any other value gives the softer
				// info icon.
				if (menu.SoftWarning == false)
                {
					return this.warningIcon;
				}
				return this.infoIcon;
			}

			return null;
		}

		public override void MouseUp(TreeNodeAdvMouseEventArgs args)
		{			
			// A click on a category or inbox config row raises EditNode, whatever column was hit.
			if (args.Node?.Tag is MenuCategoryNode menuNode)
			{
				this.EditNode?.Invoke(this, menuNode);
			}

			if(args.Node?.Tag is MenuInboxConfigItemNode inboxConfigNode)
            {
                this.EditNode?.Invoke(this, inboxConfigNode);
			}

			base.MouseUp(args);
		}	

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);

			// The owned bitmaps are released and nulled only on explicit dispose, so repeated
			// disposal is harmless.
			if (disposing && this.warningIcon != null)
			{
				this.warningIcon.Dispose();
				this.warningIcon = null;
			}
			if (disposing && this.infoIcon != null)
			{
				this.infoIcon.Dispose();
				this.infoIcon = null;
			}
		}
	}
}
