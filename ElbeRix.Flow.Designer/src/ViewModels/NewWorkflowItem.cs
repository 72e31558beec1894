/*
 * Sub-entry that starts a new workflow under the clicked node. Unlike the other entries, it runs
 * synchronously through Action: HasAction is true, HasDelegatedAction is false, and there is no
 * Task-returning override.
 */
using Aga.Controls.Tree;
using ElbeRix.Flow.Designer.Model.Nodes;
using ElbeRix.Flow.Designer.Presenter.Interfaces;

namespace ElbeRix.Flow.Designer.ViewModels
{
    public class NewWorkflowItem : StripMenuItemBase, IToolStripMenuItem
    {
        public NewWorkflowItem(IServerContentView serverContentView, IdentifiableTreeNode node)
            : base(serverContentView, node)
        {
        }

        #region IToolStripMenuItem Members

        public string Name
        {
            get { return "Workflow"; }
        }

        public string Text
        {
            get { return "Workflow"; }
        }

        public bool Enabled
        {
            // Always enabled; it consults no selection, lock or drag-and-drop state.
            get { return true; }
        }

        public override bool HasAction
        {
            get { return true; }
        }

        public override bool HasDelegatedAction
        {
            get { return false; }
        }

        public override void Action()
        {
            _serverContentView.NewWorkflowOnClick(_node);
        }

        #endregion //IToolStripMenuItem Members
    }
}
