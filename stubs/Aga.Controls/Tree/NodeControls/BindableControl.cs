// Stand-in for Aga.Controls.Tree.NodeControls.BindableControl (Aga.Controls is not served for net48).
using System;
using System.Reflection;

namespace Aga.Controls.Tree.NodeControls
{
    /// <summary>
    /// A node control whose value is the property named DataPropertyName on the node's Tag.
    /// </summary>
    public abstract class BindableControl : NodeControl
    {
        public string DataPropertyName { get; set; }

        public event EventHandler<NodeControlValueEventArgs> ValueNeeded;

        public event EventHandler<NodeControlValueEventArgs> ValuePushed;

        public virtual object GetValue(TreeNodeAdv node)
        {
            // In this stub the event is used whenever a handler is attached, whereas Aga.Controls
            // raises it only when VirtualMode is set, a property this stub lacks.
            if (this.ValueNeeded != null)
            {
                var args = new NodeControlValueEventArgs(node);
                this.ValueNeeded(this, args);
                return args.Value;
            }

            var property = this.GetProperty(node);
            return property?.GetValue(node.Tag, null);
        }

        public virtual void SetValue(TreeNodeAdv node, object value)
        {
            if (this.ValuePushed != null)
            {
                this.ValuePushed(this, new NodeControlValueEventArgs(node) { Value = value });
                return;
            }

            var property = this.GetProperty(node);
            if (property != null && property.CanWrite)
            {
                property.SetValue(node.Tag, value, null);
            }
        }

        private PropertyInfo GetProperty(TreeNodeAdv node)
        {
            if (node?.Tag == null || string.IsNullOrEmpty(this.DataPropertyName))
            {
                return null;
            }

            return node.Tag.GetType().GetProperty(this.DataPropertyName);
        }
    }
}
