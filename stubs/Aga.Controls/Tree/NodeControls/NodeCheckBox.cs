// Stand-in for Aga.Controls.Tree.NodeControls.NodeCheckBox (Aga.Controls is not served for net48).
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Aga.Controls.Tree.NodeControls
{
    /// <summary>
    /// A check box bound to a bool or CheckState value; a click toggles it.
    /// </summary>
    public class NodeCheckBox : InteractiveControl
    {
        private const int BoxSize = 13;

        public bool ThreeState { get; set; }

        public event EventHandler<TreePathEventArgs> CheckStateChanged;

        protected virtual CheckState GetCheckState(TreeNodeAdv node)
        {
            var value = this.GetValue(node);
            if (value is CheckState state)
            {
                return state;
            }

            return value is bool isChecked && isChecked ? CheckState.Checked : CheckState.Unchecked;
        }

        protected virtual void SetCheckState(TreeNodeAdv node, CheckState value)
        {
            var current = this.GetValue(node);
            this.SetValue(node, current is bool ? (object)(value == CheckState.Checked) : value);
            this.CheckStateChanged?.Invoke(this, new TreePathEventArgs(new TreePath(node.Tag)));
        }

        public override Size MeasureSize(TreeNodeAdv node, DrawContext context)
        {
            return new Size(BoxSize + this.LeftMargin, BoxSize);
        }

        public override void Draw(TreeNodeAdv node, DrawContext context)
        {
            var bounds = context.Bounds;
            var location = new Point(bounds.X + this.LeftMargin, bounds.Y + (bounds.Height - BoxSize) / 2);
            var state = this.GetCheckState(node);
            var buttonState = state == CheckState.Checked ? ButtonState.Checked : ButtonState.Normal;
            ControlPaint.DrawCheckBox(context.Graphics, new Rectangle(location, new Size(BoxSize, BoxSize)), buttonState | ButtonState.Flat);
        }

        public override void MouseDown(TreeNodeAdvMouseEventArgs args)
        {
            if (args.Button != MouseButtons.Left || !this.IsEditEnabled(args.Node))
            {
                return;
            }

            var state = this.GetCheckState(args.Node);
            // ThreeState is never read here: a click only flips Checked and Unchecked, and
            // Indeterminate is drawn as unchecked. Aga.Controls cycles through and draws the
            // indeterminate state when ThreeState is set.
            this.SetCheckState(args.Node, state == CheckState.Checked ? CheckState.Unchecked : CheckState.Checked);
            args.Handled = true;
            this.Parent?.Invalidate();
        }
    }
}
