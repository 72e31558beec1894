/*
 * A tree model node that carries an arbitrary Tag and raises TextChanged after each write through
 * its own Text property. It also turns mouse-up and add-variable requests into events for
 * subscribers. The delegate given at construction decides which node controls are shown for this
 * node.
 */
using System;
using Aga.Controls.Tree;
using Aga.Controls.Tree.NodeControls;
using ElbeRix.Flow.Engine.Model.Variables;

namespace ElbeRix.Flow.Designer.Controls.VariableTreeEditor
{
    internal class TagNode : Node
    {
        public event EventHandler TextChanged;
        public event EventHandler MouseUp;
        public event EventHandler<WorkflowVariable> AddVariableEvent;

        protected Func<NodeControl, bool> ShouldShowControlFunc;

        public object Tag { get; set; }

        /// <summary>
        /// Declared with new, so the event fires only when Text is set through a TagNode reference.
        /// A write through a Node reference skips it.
        /// </summary>
        public new string Text
        {
            get { return base.Text; }
            set
            {
                base.Text = value;
                // Raised after the base text is stored, so handlers see the new value. A handler
                // may set Text again, which raises the event once more.
                this.TextChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public TagNode(string name, Func<NodeControl, bool> shouldShowControl)
            : base(name)
        {
            this.ShouldShowControlFunc = shouldShowControl;
        }

        public void OnMouseUp()
        {
            this.MouseUp?.Invoke(this, EventArgs.Empty);
        }

        public void OnAddVariable(WorkflowVariable variable)
        {
            this.AddVariableEvent?.Invoke(this, variable);
        }

        public bool ShouldShowControl(NodeControl control)
        {
            return this.ShouldShowControlFunc(control);
        }
    }
}
