/*
 * Renders menu text rows. A category row is given a fixed 170-pixel label area, with its name
 * centred and thin light-gray lines drawn on both sides. Every other row is measured and drawn by
 * the base text control unchanged. Editing is stubbed out: no editor is created, its size is
 * empty, and applying or disposing one does nothing.
 */
using Aga.Controls.Tree;
using Aga.Controls.Tree.NodeControls;
using ElbeRix.Flow.Designer.Model.Nodes;
using System.Drawing;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.ServerContent
{
	/// <summary>
	/// Node control for drawing the line to the left of the category name
	/// </summary>
	class MenuTextNodeControl : BaseTextControl
	{
		private const int WIDTH = 170;
		/// <summary>
		/// The brush is static, so every instance of this control shares one.
		/// </summary>
		private static readonly Brush LineBrush = new SolidBrush(Color.FromArgb(222, 222, 222));

		public override Size MeasureSize(TreeNodeAdv node, DrawContext context)
		{
			if (node.Tag is MenuCategoryNode)
			{
				var size = base.GetLabelSize(node, context);
				// Only the width is fixed here, at 170 plus the left margin on both sides. The
				// height still follows the measured label.
				return new Size(WIDTH + LeftMargin * 2, size.Height);
			}

			return base.MeasureSize(node, context);
		}

		public override void Draw(TreeNodeAdv node, DrawContext context)
		{
			if (node.Tag is MenuCategoryNode)
			{
				var size = base.GetLabelSize(node, context);

				// Example: a 70-pixel label gives padding (170 - 70) / 2 = 50. With bounds.X at 0,
				// the left line covers 0 to 50, and the right line starts at 70 + 50 + 2 ×
				// LeftMargin.
				var padding = (WIDTH - size.Width) / 2;

				// Draw left line
				Rectangle bounds = context.Bounds;
				// Each line is 1 pixel high, placed one pixel above the vertical middle of the
				// row.
				Rectangle lineBounds = new Rectangle(bounds.X, bounds.Y + bounds.Height / 2 - 1, padding, 1);

				context.Graphics.FillRectangle(LineBrush, lineBounds);

				// Draw right line
				lineBounds = new Rectangle(bounds.X + size.Width + padding + LeftMargin * 2, bounds.Y + bounds.Height / 2 - 1, padding, 1);
				context.Graphics.FillRectangle(LineBrush, lineBounds);

				// Move out text node bounds
				context.Bounds = new Rectangle(context.Bounds.X + padding, context.Bounds.Y, context.Bounds.Width - padding * 2, context.Bounds.Height);
			}

			// For categories, the narrowed bounds set just above make the base draw the name
			// between the two lines. Other rows pass through untouched.
			base.Draw(node, context);
		}

		protected override Size CalculateEditorSize(EditorContext context)
		{
			return Size.Empty;
		}

		protected override void DoApplyChanges(TreeNodeAdv node, Control editor)
		{
		}

		protected override Control CreateEditor(TreeNodeAdv node)
		{
			return null;
		}

		protected override void DisposeEditor(Control editor)
		{
		}
	}
}
