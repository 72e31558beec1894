/*
 * Shows an italic "New..." entry in a tree row; releasing the mouse on it opens a drop-down of the
 * supplied name/value pairs, and choosing one passes that value to the node's TagNode through
 * OnAddVariable. MeasureSize gives the control zero size when the tag says it should be hidden.
 */
using Aga.Controls.Tree;
using Aga.Controls.Tree.NodeControls;
using ElbeRix.Flow.Designer.CodeEditor;
using ElbeRix.Flow.Icons;
using ElbeRix.Flow.Engine.Model.Variables;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Controls.VariableTreeEditor
{
	internal class AddVariableNodeControl : NodeControl
	{
		private readonly KeyValuePair<string, object>[] _items;

		public AddVariableNodeControl(KeyValuePair<string, object>[] items)
		{
			_items = items;
		}

		public override void MouseUp(TreeNodeAdvMouseEventArgs args)
		{
			base.MouseUp(args);
			ToolStripDropDown dropDown = new ToolStripDropDown();
			// Select is lazy, so the menu items are built only when the foreach below enumerates
			// them; each lambda captures args, so a click targets the node that was released on.
			IEnumerable<ToolStripMenuItem> menuItems = _items.Select(kv =>
			{
				ToolStripMenuItem menuItem = new ToolStripMenuItem(kv.Key);
				// These are separate ifs, not else-ifs: a value of none of these types gets no
				// image, and if one matched several checks the last would win.
				if (kv.Value is RecordVariable)
				{
					menuItem.Image = ScriptEditorIcons.RecordIcon;
				}
				if (kv.Value is TableVariable)
				{
					menuItem.Image = ScriptEditorIcons.TableIcon;
				}
				if (kv.Value is SimpleVariable)
				{
					menuItem.Image = ScriptEditorIcons.VariableIcon;
				}
				// A value that is not a WorkflowVariable is passed as null; the call is skipped
				// only when the tag is not a TagNode.
				menuItem.Click += (sender, e) =>
				{
					(args.Node.Tag as TagNode)?.OnAddVariable(kv.Value as WorkflowVariable);
				};
				// AutoSize must be off for the fixed width to take effect.
				menuItem.AutoSize = false;
				menuItem.Width = 80;
				return menuItem;
			});
			foreach (ToolStripMenuItem menuItem in menuItems)
			{
				dropDown.Items.Add(menuItem);
			}
			// Cursor.Position is in screen coordinates, so the menu opens at the pointer.
			dropDown.Show(Cursor.Position, ToolStripDropDownDirection.BelowRight);
		}

		public override void Draw(TreeNodeAdv node, DrawContext context)
		{
			using (Font font = new Font(context.Font, FontStyle.Italic))
			{
				context.Graphics.DrawString("New...", font, Brushes.Black, context.Bounds.Location);
			}
		}

		public override Size MeasureSize(TreeNodeAdv node, DrawContext context)
		{
			// A null or non-TagNode tag makes the ?? fall back to true, so the control stays
			// visible.
			if (!((node.Tag as TagNode)?.ShouldShowControl(this) ?? true))
			{
				return Size.Empty;
			}
			return TextRenderer.MeasureText("New...", Parent.Font);
		}
	}
}
