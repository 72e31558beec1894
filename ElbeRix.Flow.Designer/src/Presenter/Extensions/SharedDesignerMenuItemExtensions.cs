/*
 * Decides whether a menu item starts a given workflow, either directly as a workflow item or
 * through an inbox that filters on that workflow.
 */
namespace ElbeRix.Flow.Designer.Presenter.Extensions
{
    #region Using Directives

    using System;
    using System.Linq;
    using ElbeRix.Flow.Communication.DC;
    using ElbeRix.Flow.Communication.DC.MenuConfiguration;

    #endregion

    public static class SharedDesignerMenuItemExtensions
    {
        #region Public Methods and Operators

        public static bool CanStartWorkflow(this SharedDesignerMenuItem item, Guid serverObjectIdentifier)
        {
            // A workflow item matches only by its ServerObjectIdentifier. An inbox matches when
            // any sieve is a MasterWorkflow sieve for that workflow. An item that is neither
            // returns false.
            return item.WorkflowItemOrNull != null
                    ? item.WorkflowItemOrNull.ServerObjectIdentifier == serverObjectIdentifier
                    : item.InboxConfigurationOrNull != null
                          && item.InboxConfigurationOrNull.Sieves.Any(
                              s => s.Type == SieveType.MasterWorkflow && s.WorkflowIdentity == serverObjectIdentifier);
        }

        #endregion
    }
}
