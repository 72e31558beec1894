/*
 * Draws a hover-only text button 40 pixels wide at the right end of a menu tree row, and raises
 * NodeClick when a mouse-up lands in that area. The owner sets HoverNode. Only the row equal to it
 * gets the label, drawn white when the row is selected and gray otherwise. Categories and inbox
 * config items read EDIT, workflow items read INFO, and other nodes get an empty label. Clicks
 * left of the button area return early, without the event or the base handling.
 */
using Aga.Controls.Tree;
using Aga.Controls.Tree.NodeControls;
using ElbeRix.Flow.Designer.Model.Nodes;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.ServerContent
{
	/// <summary>
	/// Edit button shown to the right of menu config nodes
	/// </summary>
	public class MenuNodeButtonControl : NodeControl
	{
		private const int WIDTH = 40;

		public event EventHandler<IdentifiableTreeNode> NodeClick;		

		public TreeNodeAdv HoverNode { get; set; }

		/// <summary>
		/// Filling the width lets this control take the rest of the row, so the button sits at the
		/// row's right edge.
		/// </summary>
		public override bool FillWidth => true;
		public override Size MeasureSize(TreeNodeAdv node, DrawContext context)
		{
			return new Size(WIDTH, node.Tree.RowHeight);
		}

		public override void Draw(TreeNodeAdv node, DrawContext context)
		{			
			if (node.Equals(this.HoverNode))
			{
				using (Font font = new Font("Segoe UI", 6.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0))))
				{
					var text = GetButtonText(node.Tag as Node).ToUpper();
					SizeF size = context.Graphics.MeasureString(text, font);

					using (Brush brush = new SolidBrush(node.IsSelected ? Color.White : Color.Gray))
					{
						// The label starts 15 pixels inside the 40-pixel area and is centred
						// vertically using the measured text height.
						context.Graphics.DrawString(text, font, brush, new RectangleF(context.Bounds.Right - WIDTH + 15, context.Bounds.Y + (context.Bounds.Height - size.Height) / 2, size.Width, size.Height));
					}
				}
			}
		}

		private static string GetButtonText(Node node)
		{			
			if (node is MenuCategoryNode || node is MenuInboxConfigItemNode)
			{
				return "Edit";
			}
			else if (node is MenuWorkflowItemNode)
			{
				return "Info";
			}

			return string.Empty;
		}

		public override void MouseUp(TreeNodeAdvMouseEventArgs args)
		{
			// Example: ControlBounds.Right is 300, so the threshold is 260. A click at X 259 is
			// ignored and a click at X 260 goes on.
			if (args.X < args.ControlBounds.Right - WIDTH)
			{
				return;
			}

			if (args.Node?.Tag is IdentifiableTreeNode menuNode)
			{
				// The event fires for any IdentifiableTreeNode tag, including nodes whose button
				// label is empty.
				this.NodeClick?.Invoke(this, menuNode);
			}
			base.MouseUp(args);
		}
	}
}
