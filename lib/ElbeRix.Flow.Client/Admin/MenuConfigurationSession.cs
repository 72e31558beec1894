using System;
using System.Collections.Generic;
using System.Linq;
using ElbeRix.Flow.Communication.DC;
using ElbeRix.Flow.Communication.DC.MenuConfiguration;

namespace ElbeRix.Flow.Client.Admin
{

    /// <summary>
    /// The menus of the repository: loads them, saves them, and moves their entries and categories.
    /// Every move saves the menu.
    /// </summary>
    public class MenuConfigurationSession
    {
        private readonly FlowServerRepository repository;

        public MenuConfigurationSession(FlowServerRepository repository)
        {
            this.repository = repository;
        }

        public List<SharedFlowMenuConfiguration> MenuConfigurations { get; private set; } = new List<SharedFlowMenuConfiguration>();

        public void ReloadMenuConfigurations(bool silentFailure)
        {
            lock (this.repository.MenuConfigurations)
            {
                this.MenuConfigurations = this.repository.MenuConfigurations.ToList();
            }
        }

        public bool SaveConfiguration(SharedFlowMenuConfiguration configuration)
        {
            if (configuration == null)
            {
                return false;
            }

            FlowServerRepository.Upsert(this.repository.MenuConfigurations, configuration, m => m.Identifier);
            FlowServerRepository.Upsert(this.MenuConfigurations, configuration, m => m.Identifier);
            return true;
        }

        public bool RemoveMenuConfiguration(Guid menuIdentifier)
        {
            bool removed;
            lock (this.repository.MenuConfigurations)
            {
                removed = this.repository.MenuConfigurations.RemoveAll(m => m.Identifier == menuIdentifier) > 0;
            }

            this.MenuConfigurations.RemoveAll(m => m.Identifier == menuIdentifier);
            return removed;
        }

        public SharedFlowMenuConfiguration GetMenuConfiguration(Guid menuIdentifier)
        {
            return this.MenuConfigurations.FirstOrDefault(m => m.Identifier == menuIdentifier);
        }

        /// <summary>
        /// The menu's entries: first those at the top, then those of each category in order.
        /// </summary>
        public IEnumerable<SharedDesignerMenuItem> GetAllItems(Guid menuIdentifier)
        {
            var menu = this.GetMenuConfiguration(menuIdentifier);
            if (menu == null)
            {
                return Enumerable.Empty<SharedDesignerMenuItem>();
            }

            return menu.RootItems.Concat(menu.Categories.SelectMany(c => c.Items));
        }

        /// <summary>
        /// The category holding the workflow item; Guid.Empty when it sits at the top.
        /// </summary>
        public Guid GetCategoryIdentifier(SharedFlowMenuConfiguration menu, SharedFlowMenuWorkflowItem item)
        {
            return menu?.Categories.FirstOrDefault(c => c.Items.Any(i => i.WorkflowItemOrNull == item))?.Identifier ?? Guid.Empty;
        }

        /// <summary>
        /// The category holding the inbox; Guid.Empty when it sits at the top.
        /// </summary>
        public Guid GetCategoryIdentifier(SharedFlowMenuConfiguration menu, SharedInboxConfiguration inbox)
        {
            return menu?.Categories.FirstOrDefault(c => c.Items.Any(i => i.InboxConfigurationOrNull == inbox))?.Identifier ?? Guid.Empty;
        }

        /// <summary>
        /// Moves the category by offset places; false when the menu or category is unknown or the
        /// move would leave the list.
        /// </summary>
        public bool OffsetCategory(Guid menuIdentifier, Guid categoryIdentifier, int offset)
        {
            var menu = this.GetMenuConfiguration(menuIdentifier);
            return menu != null && Offset(menu.Categories, c => c.Identifier == categoryIdentifier, offset) && this.SaveConfiguration(menu);
        }

        /// <summary>
        /// Moves the entry by offset places within its own list (the top or its category).
        /// </summary>
        public bool OffsetStartItem(Guid menuIdentifier, Guid itemIdentifier, int offset)
        {
            var menu = this.GetMenuConfiguration(menuIdentifier);
            if (menu == null)
            {
                return false;
            }

            var list = ListHolding(menu, itemIdentifier);
            return list != null && Offset(list, i => i.ItemIdentifier == itemIdentifier, offset) && this.SaveConfiguration(menu);
        }

        /// <summary>
        /// Moves an entry from a category to the end of the category before it, or to the end of the
        /// top entries from the first category. False for an entry at the top.
        /// </summary>
        public bool MoveItemToPreviousCategory(Guid itemIdentifier, SharedFlowMenuConfiguration menu)
        {
            var index = menu.Categories.FindIndex(c => c.Items.Any(i => i.ItemIdentifier == itemIdentifier));
            if (index < 0)
            {
                return false;
            }

            var item = Take(menu.Categories[index].Items, itemIdentifier);
            (index == 0 ? menu.RootItems : menu.Categories[index - 1].Items).Add(item);
            return this.SaveConfiguration(menu);
        }

        /// <summary>
        /// Moves an entry to the top of the next category: from the top entries to the first
        /// category, from a category to the one after it. False when there is no next category.
        /// </summary>
        public bool MoveToTopOfNextCategory(Guid itemIdentifier, SharedFlowMenuConfiguration menu)
        {
            var index = menu.RootItems.Any(i => i.ItemIdentifier == itemIdentifier)
                ? -1
                : menu.Categories.FindIndex(c => c.Items.Any(i => i.ItemIdentifier == itemIdentifier));
            if ((index < 0 && !menu.RootItems.Any(i => i.ItemIdentifier == itemIdentifier)) || index + 1 >= menu.Categories.Count)
            {
                return false;
            }

            var item = Take(index < 0 ? menu.RootItems : menu.Categories[index].Items, itemIdentifier);
            menu.Categories[index + 1].Items.Insert(0, item);
            return this.SaveConfiguration(menu);
        }

        private static List<SharedDesignerMenuItem> ListHolding(SharedFlowMenuConfiguration menu, Guid itemIdentifier)
        {
            if (menu.RootItems.Any(i => i.ItemIdentifier == itemIdentifier))
            {
                return menu.RootItems;
            }

            return menu.Categories.FirstOrDefault(c => c.Items.Any(i => i.ItemIdentifier == itemIdentifier))?.Items;
        }

        private static SharedDesignerMenuItem Take(List<SharedDesignerMenuItem> list, Guid itemIdentifier)
        {
            var item = list.First(i => i.ItemIdentifier == itemIdentifier);
            list.Remove(item);
            return item;
        }

        private static bool Offset<T>(List<T> list, Predicate<T> match, int offset)
        {
            var index = list.FindIndex(match);
            var target = index + offset;
            if (index < 0 || target < 0 || target >= list.Count)
            {
                return false;
            }

            var item = list[index];
            list.RemoveAt(index);
            list.Insert(target, item);
            return true;
        }
    }
}
