// Stand-in for Aga.Controls.Tree.NodeControls.NodeControl (Aga.Controls is not served for net48).
using System;
using System.ComponentModel;
using System.Drawing;

namespace Aga.Controls.Tree.NodeControls
{
    /// <summary>
    /// One cell kind of a row (text, icon, check box, ...): measures and draws itself for a node
    /// and takes the mouse events that land on it.
    /// </summary>
    public abstract class NodeControl : Component
    {
        public TreeViewAdv Parent { get; internal set; }

        public IToolTipProvider ToolTipProvider { get; set; }

        public object ParentColumn { get; set; }

        public int LeftMargin { get; set; }

        public virtual bool FillWidth => false;

        public event EventHandler<NodeControlValueEventArgs> IsVisibleValueNeeded;

        public abstract Size MeasureSize(TreeNodeAdv node, DrawContext context);

        public abstract void Draw(TreeNodeAdv node, DrawContext context);

        /// <summary>
        /// Where the control draws within its cell: after the left margin, as large as it
        /// measures, within the cell.
        /// </summary>
        protected Rectangle GetBounds(TreeNodeAdv node, DrawContext context)
        {
            var size = this.MeasureSize(node, context);
            var cell = context.Bounds;
            var x = cell.X + this.LeftMargin;
            return new Rectangle(x, cell.Y, Math.Max(0, Math.Min(size.Width, cell.Right - x)), cell.Height);
        }

        public virtual string GetToolTip(TreeNodeAdv node)
        {
            return this.ToolTipProvider?.GetToolTip(node, this) ?? string.Empty;
        }

        public virtual void MouseDown(TreeNodeAdvMouseEventArgs args)
        {
        }

        public virtual void MouseUp(TreeNodeAdvMouseEventArgs args)
        {
        }

        public virtual void MouseDoubleClick(TreeNodeAdvMouseEventArgs args)
        {
        }

        /// <summary>
        /// Shown unless a handler of IsVisibleValueNeeded answers false.
        /// </summary>
        public virtual bool IsVisible(TreeNodeAdv node)
        {
            var args = new NodeControlValueEventArgs(node) { Value = true };
            this.IsVisibleValueNeeded?.Invoke(this, args);
            return args.Value is bool visible ? visible : true;
        }
    }
}
