// Stand-in for Aga.Controls.Tree.NodeControls.InteractiveControl (Aga.Controls is not served for net48).
using System;

namespace Aga.Controls.Tree.NodeControls
{
    public abstract class InteractiveControl : BindableControl
    {
        public bool EditEnabled { get; set; } = true;

        /// <summary>
        /// Asked per node whether it may be edited; the handler sets Value to a bool. Without a
        /// handler EditEnabled decides.
        /// </summary>
        public event EventHandler<NodeControlValueEventArgs> IsEditEnabledValueNeeded;

        protected bool IsEditEnabled(TreeNodeAdv node)
        {
            if (!this.EditEnabled)
            {
                return false;
            }

            var handler = this.IsEditEnabledValueNeeded;
            if (handler == null || node == null)
            {
                return true;
            }

            var args = new NodeControlValueEventArgs(node) { Value = true };
            handler(this, args);
            return args.Value is bool enabled && enabled;
        }
    }
}
