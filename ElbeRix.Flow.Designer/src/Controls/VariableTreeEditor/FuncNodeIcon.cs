/*
 * Node icon whose image comes from a supplied function given the node's tag as T, or null when the
 * tag is not a T; mouse releases are forwarded to the tree's first AddVariableNodeControl, opening
 * its menu too.
 */
using Aga.Controls.Tree;
using Aga.Controls.Tree.NodeControls;
using System;
using System.Drawing;
using System.Linq;

namespace ElbeRix.Flow.Designer.Controls.VariableTreeEditor
{
	internal class FuncNodeIcon<T> : NodeIcon
		where T : Node
	{
		private readonly Func<T, Image> _iconFunc;

		public FuncNodeIcon(Func<T, Image> getIcon)
		{
			_iconFunc = getIcon;
		}

		public override void MouseUp(TreeNodeAdvMouseEventArgs args)
		{
			base.MouseUp(args);
			Parent.NodeControls.FirstOrDefault(control => control is AddVariableNodeControl)?.MouseUp(args);
		}

		protected override Image GetIcon(TreeNodeAdv node)
		{
			return _iconFunc(node.Tag as T);
		}
	}
}
