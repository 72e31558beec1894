/*
 * Looks up, edits and removes entries in a flow menu configuration, whose items live either in
 * RootItems or in the Items of its Categories. Every search checks the root items first and then
 * the categories in order, returning the first match. A root item therefore wins over a category
 * item with the same identifier. UpdateInbox builds on FindMenuItemOrNull through the private
 * inbox lookup.
 */
namespace ElbeRix.Flow.Designer.Presenter.Extensions
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ElbeRix.Flow.Communication.DC;
    using ElbeRix.Flow.Communication.DC.MenuConfiguration;

    #endregion

    public static class SharedFlowMenuConfigurationExtensions
    {
        #region Public Methods and Operators

        public static void UpdateInbox(
            this SharedFlowMenuConfiguration menuConfig,
            Guid inboxIdentifier,
            List<SharedInboxWorkflowSieve> items,
            SharedMultilanguageString title,
            SharedMultilanguageString description,
            string iconStringName,
            int backgroundColorIndex)
        {
            // This fails both when no item has this identifier and when the item found is not an
            // inbox, since the lookup returns null in either case.
            SharedInboxConfiguration sharedInboxConfiguration = FindInboxConfigurationOrNull(menuConfig, inboxIdentifier);

            if (sharedInboxConfiguration == null)
            {
                throw new InvalidOperationException($"No inbox with id {inboxIdentifier}");
            }

            sharedInboxConfiguration.Title = title;
            sharedInboxConfiguration.Description = description;
            sharedInboxConfiguration.ColorIndex = backgroundColorIndex;
            sharedInboxConfiguration.IconString = iconStringName;
            // The given sieve list replaces the inbox's previous filters entirely rather than
            // being merged with them.
            sharedInboxConfiguration.Sieves = items;
        }

        public static SharedFlowMenuWorkflowItem FindItemForWorkflowOrNull(
            this SharedFlowMenuConfiguration menuConfig, Guid serverObjectIdentifier)
        {
            // Matches on the workflow's ServerObjectIdentifier, unlike FindMenuItemOrNull, which
            // matches the menu item's own ItemIdentifier.
            SharedDesignerMenuItem itemOrNull = menuConfig.RootItems.FirstOrDefault(
                i => i.WorkflowItemOrNull != null
                     && i.WorkflowItemOrNull.ServerObjectIdentifier == serverObjectIdentifier);

            if (itemOrNull != null)
            {
                return itemOrNull.WorkflowItemOrNull;
            }

            itemOrNull = menuConfig.Categories.SelectMany(c => c.Items).FirstOrDefault(
                i => i.WorkflowItemOrNull != null
                     && i.WorkflowItemOrNull.ServerObjectIdentifier == serverObjectIdentifier);

            return itemOrNull?.WorkflowItemOrNull;
        }


        public static SharedFlowMenuWorkflowItem FindWorkflowItemOrNull(
            this SharedFlowMenuConfiguration menuConfig,
            Guid workflowItemIdentifier)
        {
            SharedDesignerMenuItem sharedDesignerMenuItem = menuConfig.FindMenuItemOrNull(workflowItemIdentifier);

            // The result is null both when nothing matches and when the matching item is not a
            // workflow item.
            return sharedDesignerMenuItem?.WorkflowItemOrNull;
        }

        private static SharedInboxConfiguration FindInboxConfigurationOrNull(
            SharedFlowMenuConfiguration menuConfig,
            Guid inboxIdentifier)
        {
            SharedDesignerMenuItem sharedDesignerMenuItem = menuConfig.FindMenuItemOrNull(inboxIdentifier);

            return sharedDesignerMenuItem?.InboxConfigurationOrNull;
        }

        public static SharedDesignerMenuItem FindMenuItemOrNull(
            this SharedFlowMenuConfiguration menuConfig,
            Guid itemIdentifier)
        {
            SharedDesignerMenuItem itemOrNull =
                menuConfig.RootItems.FirstOrDefault(i => i.ItemIdentifier == itemIdentifier);

            if (itemOrNull != null)
            {
                return itemOrNull;
            }

            itemOrNull = menuConfig.Categories.SelectMany(c => c.Items).FirstOrDefault(i => i.ItemIdentifier == itemIdentifier);

            return itemOrNull;
        }

        public static SharedFlowMenuCategory FindCategory(
            this SharedFlowMenuConfiguration menuConfig,
            Guid categoryIdentifier)
        {
            return menuConfig.Categories.FirstOrDefault(c => c.Identifier == categoryIdentifier);
        }

        public static SharedFlowMenuCategory FindCategory(
            this SharedFlowMenuConfiguration menuConfig,
            SharedDesignerMenuItem item)
        {
            // Finds the category holding this item with Contains, so equality follows the item
            // type's Equals.
            return menuConfig.Categories.FirstOrDefault(c => c.Items.Contains(item));
        }

        public static void RemoveMenuItemOrNull(
            this SharedFlowMenuConfiguration menuConfig, SharedDesignerMenuItem item)
        {
            // A true result means the item was a root item, so the categories are not searched.
            if (menuConfig.RootItems.Remove(item))
            {
                return;
            }

            // Removes the item from the first category that contains it; an item found nowhere
            // leaves the configuration unchanged.
            menuConfig.Categories.FirstOrDefault(c => c.Items.Contains(item))?.Items.Remove(item);
        }

        #endregion
    }
}
