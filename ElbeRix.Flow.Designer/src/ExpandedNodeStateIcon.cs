/*
 * Draws a tree node's expand/collapse marker as a filled triangle in a 20-pixel area, grey
 * normally and blue while the cursor is over the node's bounds, and toggles expansion on a single
 * mouse press.
 */
namespace ElbeRix.Flow.Designer
{
	using System.Drawing;
	using System.Windows.Forms;
	using Aga.Controls.Tree;
	using Aga.Controls.Tree.NodeControls;

	internal class ExpandedNodeStateIcon : NodeStateIcon
	{
		private static readonly Brush ExpanderBrush = new SolidBrush(Color.FromArgb(0, 170, 229));

	    protected virtual int EXPANDER_AREA_WIDTH
	    {
	        get { return 20; }
	    }

		/// <summary>
		/// A 1x1 placeholder, so MeasureSize yields 21 by 1: the icon width plus the expander area.
		/// </summary>
		protected override Image GetIcon(TreeNodeAdv node)
		{
			return new Bitmap(1, 1);
		}

	    public override Size MeasureSize(TreeNodeAdv node, DrawContext context)
	    {
	        Image icon = this.GetIcon(node);
	        if (icon == null)
	        {
	            return Size.Empty;
	        }

	        return new Size(icon.Size.Width + EXPANDER_AREA_WIDTH, icon.Size.Height);
	    }

	    public override void MouseDown(TreeNodeAdvMouseEventArgs args)
		{
			// Double clicks are ignored; a node that cannot expand is always set collapsed.
			if (args.Clicks < 2) {
				args.Node.IsExpanded = (args.Node.CanExpand && !args.Node.IsExpanded);
			}
		}

		public override void Draw(TreeNodeAdv node, DrawContext context)
		{
			if (node.CanExpand)
			{
				// Bounds are converted to screen coordinates because Cursor.Position is in screen
				// coordinates.
				var isMouseOverExpander = this.Parent.RectangleToScreen(context.Bounds).Contains(Cursor.Position);
				DrawExpander(new Rectangle(context.Bounds.X, context.Bounds.Y, EXPANDER_AREA_WIDTH, context.Bounds.Height), node.IsExpanded, isMouseOverExpander, context);
			}
		}

		private static void DrawExpander(Rectangle rect, bool isExpanded, bool isMouseOverExpander, DrawContext context)
		{
			if (isExpanded) {
				// For a 20x20 area at (0,0): expanded gives (6,6,7,7), filled as the triangle
				// (13,6),(13,13),(6,13); collapsed gives (8,5,5,10), a right-pointing triangle
				// (8,5),(13,10),(8,15).
				rect = new Rectangle(rect.Left + rect.Width / 2 - 4, rect.Top + rect.Height / 2 - 4, 7, 7);
			} else {
				rect = new Rectangle(rect.Left + rect.Width / 2 - 2, rect.Top + rect.Height / 2 - 5, 5, 10);
			}
			
			Brush brush = isMouseOverExpander ? ExpanderBrush : Brushes.Gray;
			if (isExpanded)
			{
				Point[] points = {
					new Point(rect.Right, rect.Top),
					new Point(rect.Right, rect.Bottom),
					new Point(rect.Left, rect.Bottom),
					new Point(rect.Right, rect.Top)
				};
				context.Graphics.FillPolygon(brush, points);
			}
			else
			{
				Point[] points = {
					rect.Location,
					new Point(rect.Right, rect.Top + rect.Height / 2),
					new Point(rect.Left, rect.Bottom),
					rect.Location
				};
				context.Graphics.FillPolygon(brush, points);
			}
		}
	}
}
