/*
 * Node text box that collapses to zero size when its TagNode says so, and accepts edited text only
 * if it is empty or a valid variable name that is not a reserved keyword; rejected text is drawn
 * red.
 */
using Aga.Controls.Tree;
using Aga.Controls.Tree.NodeControls;
using ElbeRix.Flow.Engine.Model;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Engine.Scripting;
using System.Collections.Generic;
using System.Drawing;

namespace ElbeRix.Flow.Designer.Controls.VariableTreeEditor
{
	internal class HideableNodeTextBox : NodeTextBox
	{
		public override Size MeasureSize(TreeNodeAdv node, DrawContext context)
		{
			TagNode tag = (TagNode)(node.Tag as TagNode);
			bool? num = tag?.ShouldShowControl(this);
			// A missing tag leaves num without a value, which counts as shown.
			if (!num.HasValue || num.GetValueOrDefault())
			{
				return base.MeasureSize(node, context);
			}
			return Size.Empty;
		}

		protected override bool ValidateNode(TreeNodeAdv node)
		{
			// Requires the tag to be a TagNode; any other type throws on the cast.
			TagNode tag = (TagNode)(node.Tag);
			return string.IsNullOrEmpty(tag.Text) || (WorkflowVariable.IsValidName(tag.Text) && !FlowScriptExpression.IsReservedKeyword(tag.Text));
		}

		protected override Color GetInvalidNodeTextColor()
		{
			return Color.Red;
		}
	}
}
