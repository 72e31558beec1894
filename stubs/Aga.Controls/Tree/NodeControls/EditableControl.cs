// Stand-in for Aga.Controls.Tree.NodeControls.EditableControl (Aga.Controls is not served for net48).
using System.Drawing;
using System.Windows.Forms;

namespace Aga.Controls.Tree.NodeControls
{
    /// <summary>
    /// A control that can be edited in place: a double click on the cell shows the editor over
    /// it; Enter or leaving the editor applies the change, Escape drops it.
    /// </summary>
    public abstract class EditableControl : InteractiveControl
    {
        private Control editor;
        private TreeNodeAdv editNode;

        /// <summary>
        /// Raised when the editor is about to be shown.
        /// </summary>
        public event System.ComponentModel.CancelEventHandler EditorShowing;

        /// <summary>
        /// Raised after the editor was closed, whether or not the change was applied.
        /// </summary>
        public event System.EventHandler EditorHided;

        protected abstract Control CreateEditor(TreeNodeAdv node);

        protected abstract void DoApplyChanges(TreeNodeAdv node, Control editor);

        protected virtual void DisposeEditor(Control editor)
        {
            editor.Dispose();
        }

        protected virtual Size CalculateEditorSize(EditorContext context)
        {
            return context.Bounds.Size;
        }

        public override void MouseDoubleClick(TreeNodeAdvMouseEventArgs args)
        {
            if (args.Node != null && this.IsEditEnabled(args.Node))
            {
                this.BeginEdit(args.Node, args.ControlBounds);
                args.Handled = true;
            }
        }

        /// <summary>
        /// Edits the tree's selected node in this control's cell.
        /// </summary>
        public void BeginEdit()
        {
            var node = this.Parent?.SelectedNode;
            if (node != null && this.IsEditEnabled(node))
            {
                this.Parent.EnsureVisible(node);
                var bounds = this.Parent.GetNodeControlBounds(node, this);
                if (!bounds.IsEmpty)
                {
                    this.BeginEdit(node, bounds);
                }
            }
        }

        public void BeginEdit(TreeNodeAdv node, Rectangle bounds)
        {
            if (this.Parent == null)
            {
                return;
            }

            var showing = new System.ComponentModel.CancelEventArgs();
            this.EditorShowing?.Invoke(this, showing);
            if (showing.Cancel)
            {
                return;
            }

            this.EndEdit(false);
            this.editNode = node;
            this.editor = this.CreateEditor(node);
            var size = this.CalculateEditorSize(new EditorContext { CurrentNode = node, Owner = this, Bounds = bounds, Editor = this.editor });
            this.editor.Bounds = new Rectangle(bounds.Location, size);
            this.editor.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Enter)
                {
                    this.EndEdit(true);
                }
                else if (e.KeyCode == Keys.Escape)
                {
                    this.EndEdit(false);
                }
            };
            this.editor.LostFocus += (s, e) => this.EndEdit(true);
            this.Parent.Controls.Add(this.editor);
            this.editor.Focus();
        }

        public void EndEdit(bool applyChanges)
        {
            var current = this.editor;
            if (current == null)
            {
                return;
            }

            this.editor = null;
            if (applyChanges)
            {
                this.DoApplyChanges(this.editNode, current);
            }

            this.Parent?.Controls.Remove(current);
            this.DisposeEditor(current);
            this.Parent?.Invalidate();
            this.EditorHided?.Invoke(this, System.EventArgs.Empty);
        }
    }
}
