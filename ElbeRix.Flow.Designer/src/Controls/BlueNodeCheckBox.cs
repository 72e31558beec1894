/*
 * Draws tree check boxes by hand instead of using the base look. Checked is a filled square with a
 * white tick. Unchecked is a white square with a black border. Indeterminate is a colored frame
 * with a short horizontal bar. Any node whose box cannot be edited is then dimmed.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Aga.Controls.Tree;
using Aga.Controls.Tree.NodeControls;

namespace ElbeRix.Flow.Designer.Controls;

internal class BlueNodeCheckBox : NodeCheckBox
{
	public override void Draw(TreeNodeAdv node, DrawContext context)
	{
		Rectangle bounds = GetBounds(node, context);
		CheckState checkState = GetCheckState(node);
		// num is a tenth of the box width and sets the spacing of the tick and bar; a 16-pixel box
		// gives num 1, and anything under 10 pixels gives 0, so the strokes shrink to points.
		int num = bounds.Width / 10;
		switch (checkState)
		{
		case CheckState.Checked:
		{
			using (SolidBrush brush = new SolidBrush(Color.FromArgb(0, 170, 229)))
			{
				context.Graphics.FillRectangle(brush, bounds);
			}
			bounds.Inflate(-2, -2);
			// Anti-aliasing is on only for the tick, and the old mode is put back, so the shared
			// Graphics is left as it was found.
			SmoothingMode smoothingMode = context.Graphics.SmoothingMode;
			context.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
			context.Graphics.DrawLine(Pens.White, bounds.X, bounds.Y + num * 5, bounds.X + num * 4, bounds.Y + num * 8);
			context.Graphics.DrawLine(Pens.White, bounds.X + num * 4, bounds.Y + num * 8, bounds.X + num * 8, bounds.Y + num);
			context.Graphics.SmoothingMode = smoothingMode;
			break;
		}
		case CheckState.Unchecked:
			context.Graphics.FillRectangle(Brushes.Black, bounds);
			bounds.Inflate(-2, -2);
			context.Graphics.FillRectangle(Brushes.White, bounds);
			break;
		case CheckState.Indeterminate:
		{
			using (SolidBrush brush2 = new SolidBrush(Color.FromArgb(0, 170, 229)))
			{
				context.Graphics.FillRectangle(brush2, bounds);
			}
			bounds.Inflate(-2, -2);
			context.Graphics.FillRectangle(Brushes.White, bounds);
			using Pen pen = new Pen(Color.FromArgb(0, 170, 229));
			context.Graphics.DrawLine(pen, bounds.X + num, bounds.Y + num * 4, bounds.X + num * 7, bounds.Y + num * 4);
			break;
		}
		default:
			throw new ArgumentException("Unknown check state", "state");
		}
		if (!IsEditEnabled(node))
		{
			// The overlay covers the full bounds, which are fetched again because the local
			// rectangle was shrunk.
			context.Graphics.FillRectangle(new SolidBrush(Color.FromArgb(50, 0, 0, 0)), GetBounds(node, context));
		}
	}
}
