/*
 * Parent entry, labelled "New...", that carries a list of sub-entries instead of an action of its
 * own. It is disabled when the parent package is locked.
 */
using System.Collections.Generic;
using ElbeRix.Flow.Designer.Model.Nodes;
using ElbeRix.Flow.Designer.Presenter.Interfaces;

namespace ElbeRix.Flow.Designer.ViewModels
{
    public class NewItemMenu : StripMenuItemBase, IToolStripMenuItem
    {
        private readonly bool _isParentPackageLocked;

        public NewItemMenu(IServerContentView serverContentView, IdentifiableTreeNode node, List<IToolStripMenuItem> subItems, bool isParentPackageLocked)
            : base(serverContentView, node)
        {
            // The sub-entry list goes into the inherited _subItems field as a reference; no copy
            // is made here.
            _subItems = subItems;
            _isParentPackageLocked = isParentPackageLocked;
        }

        #region IToolStripMenuItem Members

        public string Name
        {
            get { return "New"; }
        }

        public string Text
        {
            get { return "New..."; }
        }

        public bool Enabled
        {
            get { return !_isParentPackageLocked; }
        }

        /// <summary>
        /// Both flags report false, and this class defines neither an Action nor a DelegatedAction
        /// of its own.
        /// </summary>
        public override bool HasAction
        {
            get { return false; }
        }

        public override bool HasDelegatedAction
        {
            get { return false; }
        }

        #endregion //IToolStripMenuItem Members
    }
}
