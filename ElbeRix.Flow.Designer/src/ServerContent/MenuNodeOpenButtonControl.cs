/*
 * Draws a hover-only OPEN label in the rightmost 40 pixels of a workflow item row, and raises
 * NodeClick for mouse-ups in that strip. The owner sets HoverNode. Only the row equal to it is
 * drawn, in white when selected and gray otherwise. Non-workflow rows get an empty label, so
 * nothing shows. Unlike the edit button, this control keeps the default fill-width setting and
 * draws its text flush with the left edge of its 40-pixel area.
 */
using Aga.Controls.Tree;
using Aga.Controls.Tree.NodeControls;
using ElbeRix.Flow.Designer.Model.Nodes;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.ServerContent
{
	public class MenuNodeOpenButtonControl : NodeControl
	{
		private const int WIDTH = 40;
		private IContainer components;

		public event EventHandler<IdentifiableTreeNode> NodeClick;

		public TreeNodeAdv HoverNode { get; set; }

		public override Size MeasureSize(TreeNodeAdv node, DrawContext context)
		{
			return new Size(WIDTH, node.Tree.RowHeight);
		}

		public override void Draw(TreeNodeAdv node, DrawContext context)
		{
			// Rows other than the hovered one draw nothing, so the button is visible only under
			// the pointer.
			if (node.Equals(this.HoverNode))
			{
				using (Font font = new Font("Segoe UI", 6.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0))))
				{
					var text = GetButtonText(node.Tag as Node).ToUpper();
					SizeF size = context.Graphics.MeasureString(text, font);

					using (Brush brush = new SolidBrush(node.IsSelected ? Color.White : Color.Gray))
					{
						context.Graphics.DrawString(text, font, brush, new RectangleF(context.Bounds.Right - WIDTH, context.Bounds.Y + (context.Bounds.Height - size.Height) / 2, size.Width, size.Height));
					}
				}
			}
		}

		private static string GetButtonText(Node node)
		{
			if (node is MenuWorkflowItemNode)
			{
				return "Open";
			}

			return string.Empty;
		}

		public override void MouseUp(TreeNodeAdvMouseEventArgs args)
		{
			// A click left of Right minus 40 returns before both the event and the base handling.
			// With Right at 300, X 259 is ignored.
			if (args.X < args.ControlBounds.Right - WIDTH)
			{
				return;
			}

			if (args.Node?.Tag is IdentifiableTreeNode menuNode)
			{
				// Any IdentifiableTreeNode tag raises the event, even one whose label is empty.
				this.NodeClick?.Invoke(this, menuNode);
			}
			base.MouseUp(args);
		}

		protected override void Dispose(bool disposing)
		{
			// The container is disposed only if one was created. Otherwise only the base cleanup
			// runs.
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new Container();
		}
	}
}
