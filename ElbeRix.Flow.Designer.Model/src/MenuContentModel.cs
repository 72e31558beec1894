/*
 * Presents one menu's configuration as a two-level tree model: items without a category and the
 * category nodes at the root, and each category's items beneath it. UpdateItems reads the menu
 * from the admin session and builds fresh category and item nodes. It compares them by position
 * with the cached lists `categories` and `categoryItems`, patches those lists in place, and raises
 * StructureChanged for every change found. The remove and move methods first change the
 * configuration through the session. When the session reports success, they call UpdateItems so
 * the cached lists and the tree view catch up. Workflow item nodes carry a warning built from the
 * item's start roles, the menu's roles and the server's role trees.
 */
namespace ElbeRix.Flow.Designer.Model
{
    using Aga.Controls.Tree;
    using Nodes;
    using ElbeRix.Flow.Client.Admin;
    using ElbeRix.Flow.Communication.DC;
    using ElbeRix.Flow.Communication.DC.Extensions;
    using ElbeRix.Flow.Communication.DC.MenuConfiguration;
    using ElbeRix.Flow.Designer.Util;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    public class MenuContentModel : ITreeModel
    {
        /// <summary>
        /// Carries the text shown beside a workflow item. SoftWarning is set only for the case
        /// where some menu role cannot reach any start role; the other messages leave it false.
        /// </summary>
        public class MenuNodeWarning
        {
            public bool SoftWarning { get; set; }

            public string Message { get; set; }
        }

        /// <summary>
        /// Holds the category nodes in configuration order, as patched by UpdateListIfNeeded. The
        /// Can/Move methods read this list by reference, so it must match what the tree currently
        /// shows.
        /// </summary>
        private readonly List<MenuCategoryNode> categories = new List<MenuCategoryNode>();
        /// <summary>
        /// Holds every menu item, uncategorized and categorized alike, in the order returned by
        /// GetAllItems. GetChildren splits the items by CategoryIdentifier, with Guid.Empty meaning
        /// the root.
        /// </summary>
        private readonly List<CategorizedIdentifiableTreeNode> categoryItems = new List<CategorizedIdentifiableTreeNode>();

        private readonly IAdminSession session;
        /// <summary>
        /// Remembers the language from the last explicit call, so refreshes triggered by remove and
        /// move calls, which pass no language, keep the same titles. Before any language is given
        /// it is set to "en".
        /// </summary>
        private string lastUsedPrimaryLanguage;

        public MenuContentModel(IAdminSession session)
        {
            this.session = session;
        }

        /// <summary>
        /// An empty path yields the uncategorized items first and then the categories. Union also
        /// drops duplicates by equality. A category path yields that category's items, and any
        /// other node has no children.
        /// </summary>
        public IEnumerable GetChildren(TreePath treePath)
        {
            if (treePath.IsEmpty())
            {
                return categoryItems.Where(x => x.CategoryIdentifier == Guid.Empty).Cast<IdentifiableTreeNode>().Union(categories);
            }

            var categoryNode = treePath.LastNode as MenuCategoryNode;

            if (categoryNode != null)
            {
                return categoryItems.Where(x => x.CategoryIdentifier == categoryNode.Identifier);
            }

            // no need support for sub trees
            return new List<Node>();
        }

        /// <summary>
        /// The root is never a leaf. A category is a leaf only while no item carries its
        /// identifier, and every non-category node is a leaf.
        /// </summary>
        public bool IsLeaf(TreePath treePath)
        {
            if (treePath.IsEmpty())
            {
                return false;
            }

            var categoryNode = treePath.LastNode as MenuCategoryNode;

            return categoryNode == null || categoryItems.All(x => x.CategoryIdentifier != categoryNode.Identifier);
        }

        public event EventHandler<TreeModelEventArgs> NodesChanged;

        public event EventHandler<TreeModelEventArgs> NodesInserted;

        public event EventHandler<TreeModelEventArgs> NodesRemoved;

        public event EventHandler<TreePathEventArgs> StructureChanged;

        /// <summary>
        /// Returns silently without a session or with an empty menu identifier, so no events are
        /// raised in those cases.
        /// </summary>
        public void UpdateItems(Guid selectedMenuIdentifier, string primaryLanguage = null)
        {
            if (session == null)
            {
                return;
            }

            if (selectedMenuIdentifier == Guid.Empty)
            {
                return;
            }

            if (lastUsedPrimaryLanguage == null)
            {
                lastUsedPrimaryLanguage = "en";
            }

            if (primaryLanguage == null)
            {
                primaryLanguage = lastUsedPrimaryLanguage;
            }
            else
            {
                lastUsedPrimaryLanguage = primaryLanguage;
            }

            List<Tuple<Node, TreeViewAction>> valueTuples = new List<Tuple<Node, TreeViewAction>>();

            // Fetches the server information once per refresh; it supplies the role trees for
            // every item's warning.
            SharedDesignerServerInfo serverInfo = session.WorkflowAdminSession.GetServerInformation();

            SharedFlowMenuConfiguration menuConfig = session.MenuConfigurationSession.GetMenuConfiguration(selectedMenuIdentifier);

            // When the configuration is null this sequence is empty.
            var categoryNodes = menuConfig?.Categories.Select(x => new MenuCategoryNode(x, x.Title.LanguageOrFirstOrEmptyValue(primaryLanguage)))
                ?? Enumerable.Empty<MenuCategoryNode>();
            // Categories are diffed before items, so `categories` already holds the new nodes when
            // FullParentPath looks up an item's parent below.
            valueTuples.AddRange(UpdateListIfNeeded(categoryNodes, categories, CompareCategories).Select(t => new Tuple<Node, TreeViewAction>(t.Item1, t.Item2)));

            // ToList materializes the session's items before projection. An item without a
            // workflow item is treated as an inbox configuration item.
            var workflowNodes = session.MenuConfigurationSession.GetAllItems(selectedMenuIdentifier).ToList()
                .Select(x => x.WorkflowItemOrNull != null ? CreateMenuWorkflowItemNode(x, menuConfig, serverInfo, primaryLanguage) : CreateInboxConfigNode(x, menuConfig, serverInfo));
            valueTuples.AddRange(
                UpdateListIfNeeded(workflowNodes, categoryItems, CompareStartItems)
                .Select(t => new Tuple<Node, TreeViewAction>(t.Item1, t.Item2)));

            // Raises one StructureChanged per change, addressed to the node's parent path. For an
            // Update the last parent is dropped, so a changed item in category C (path [C])
            // signals the root, while an inserted item in C signals [C]. Null parents, meaning
            // categories not found, are filtered out first.
            foreach (var valueTuple in valueTuples)
            {
                var parentTreePath = FullParentPath(valueTuple.Item1).Where(x => x != null).ToArray();

                if (valueTuple.Item2 == TreeViewAction.Update && parentTreePath.Any())
                {
                    parentTreePath = parentTreePath.Length > 1
                        ? parentTreePath.Take(parentTreePath.Length - 1).ToArray()
                        : new Node[0];
                }

                var treePathObj = parentTreePath.ToArray<object>();

                StructureChanged?.Invoke(this, new TreePathEventArgs(new TreePath(treePathObj)));
            }
        }

        /// <summary>
        /// Categories and uncategorized items sit directly under the root, so they get an empty
        /// path. A categorized item gets its category from the cached list, or null when the
        /// category is absent, which the caller removes.
        /// </summary>
        private IEnumerable<Node> FullParentPath(Node node)
        {
            if (node is MenuCategoryNode)
            {
                return new Node[0];
            }
            var inboxConfigNode = node as CategorizedIdentifiableTreeNode;
            if (inboxConfigNode != null && inboxConfigNode.CategoryIdentifier == Guid.Empty)
            {
                return new Node[0];
            }
            if (inboxConfigNode != null)
            {
                return new[] { categories.FirstOrDefault(x => x.Identifier == inboxConfigNode.CategoryIdentifier) };
            }
            return new Node[0];
        }

        /// <summary>
        /// The node's title is the workflow's default title in the requested language. With no
        /// warning the node gets an empty message and a hard (non-soft) flag.
        /// </summary>
        private CategorizedIdentifiableTreeNode CreateMenuWorkflowItemNode(SharedDesignerMenuItem x,
            SharedFlowMenuConfiguration menuConfig, SharedDesignerServerInfo serverInfo, string primaryLanguage)
        {
            var warningText = GetWarningText(x.WorkflowItemOrNull, menuConfig, serverInfo);
            return new MenuWorkflowItemNode(x.WorkflowItemOrNull,
                session.MenuConfigurationSession.GetCategoryIdentifier(menuConfig, x.WorkflowItemOrNull),
                session.WorkflowAdminSession.GetWorkflowDefaultTitle(x.WorkflowItemOrNull.ServerObjectIdentifier, primaryLanguage),
                session.WorkflowAdminSession.GetWorkflowImageString(x.WorkflowItemOrNull.ServerObjectIdentifier),
                warningText?.Message ?? string.Empty, warningText?.SoftWarning ?? false);
        }

        /// <summary>
        /// The title uses the language from UserSettings, not the primaryLanguage passed to
        /// UpdateItems.
        /// </summary>
        private CategorizedIdentifiableTreeNode CreateInboxConfigNode(SharedDesignerMenuItem x,
            SharedFlowMenuConfiguration menuConfig, SharedDesignerServerInfo serverInfo)
        {
            return new MenuInboxConfigItemNode(x.InboxConfigurationOrNull,
                session.MenuConfigurationSession.GetCategoryIdentifier(menuConfig, x.InboxConfigurationOrNull),
                x.InboxConfigurationOrNull.Title.LanguageOrFirstOrEmptyValue(UserSettings.Instance.PrimaryLanguageCode));
        }

        /// <summary>
        /// Resolves the item from the given configuration by identifier and then applies the same
        /// warning rules used when building nodes.
        /// </summary>
        public MenuNodeWarning GetWarningTextOrNull(Guid menuWorkflowItemIdentifier, SharedFlowMenuConfiguration menuConfiguration, SharedDesignerServerInfo serverInfo)
        {
            var menuWorkflowItem = GetMenuWorkflowItem(menuConfiguration, menuWorkflowItemIdentifier);
            return GetWarningText(menuWorkflowItem.RolesWhichCanStartWorkflow, menuWorkflowItem.HasSwimlanes, menuConfiguration, serverInfo);
        }

        /// <summary>
        /// Root items are searched first, then the items of every category. The result is null when
        /// the identifier is absent or the match has no workflow item.
        /// </summary>
        private SharedFlowMenuWorkflowItem GetMenuWorkflowItem(
            SharedFlowMenuConfiguration menuConfiguration, Guid menuWorkflowItemIdentifier)
        {
            var rootItem = menuConfiguration.RootItems.FirstOrDefault(x => x.ItemIdentifier == menuWorkflowItemIdentifier);

            if (rootItem != null)
            {
                return rootItem.WorkflowItemOrNull;
            }

            var childItem = menuConfiguration.Categories.SelectMany(c => c.Items)
                .FirstOrDefault(x => x.ItemIdentifier == menuWorkflowItemIdentifier);

            return childItem?.WorkflowItemOrNull;
        }

        private MenuNodeWarning GetWarningText(SharedFlowMenuWorkflowItem menuWorkflowItem,
            SharedFlowMenuConfiguration menuConfiguration, SharedDesignerServerInfo serverInfo)
        {
            return GetWarningText(menuWorkflowItem.RolesWhichCanStartWorkflow, menuWorkflowItem.HasSwimlanes,
                menuConfiguration, serverInfo);
        }

        /// <summary>
        /// Checks are ordered: a null role list or configuration means no published version (a hard
        /// warning). A workflow without swimlanes gets no warning. Otherwise each menu role is
        /// tested: if no role tree reports any start role for it through IncludesNodeInSubTree, a
        /// soft warning is returned. For example, with start roles ["A"] and menu roles ["X","Y"],
        /// a tree that covers X but not Y stops at Y.
        /// </summary>
        private MenuNodeWarning GetWarningText(List<string> rolesWhichCanStartWorkflow, bool hasSwimlanes,
            SharedFlowMenuConfiguration menuConfiguration, SharedDesignerServerInfo serverInfo)
        {
            if (rolesWhichCanStartWorkflow == null || menuConfiguration == null)
            {
                return new MenuNodeWarning { Message = "Workflow has no published version" };
            }

            if (!hasSwimlanes)
            {
                return null;
            }

            if (rolesWhichCanStartWorkflow.Any())
            {
                foreach (var roleName in menuConfiguration.RoleNames)
                {
                    if (serverInfo.RoleTrees.All(t => rolesWhichCanStartWorkflow.All(y => !t.IncludesNodeInSubTree(y, roleName))))
                    {
                        return new MenuNodeWarning { SoftWarning = true, Message = "All users with access to this menu cannot start this workflow." };
                    }
                }
            }

            // Reached only when the start roles are empty, or when every menu role reached some
            // start role; only the empty case warns.
            if (!rolesWhichCanStartWorkflow.Any())
            {
                return new MenuNodeWarning { Message = "Workflow has no start roles." };
            }

            return null;
        }

        /// <summary>
        /// Returns true, meaning unchanged, only when both nodes exist and share identifier, text
        /// and category. Moving an item to another category therefore counts as a change.
        /// </summary>
        private bool CompareStartItems(CategorizedIdentifiableTreeNode s1, CategorizedIdentifiableTreeNode s2)
        {
            if (s1 == null || s2 == null)
            {
                return false;
            }

            if (s1.Identifier != s2.Identifier || s1.Text != s2.Text)
            {
                return false;
            }

            return s1.CategoryIdentifier == s2.CategoryIdentifier
                && s1.Identifier == s2.Identifier;
        }

        /// <summary>
        /// The identifiers are equal by the last line, so both lookups return the same session
        /// category. The result is then false only when that category, its title or its
        /// translations are missing.
        /// </summary>
        private bool CompareCategories(MenuCategoryNode category1, MenuCategoryNode category2)
        {
            if (category1 == null || category2 == null)
            {
                return false;
            }

            if (category1.Identifier != category2.Identifier || category1.Text != category2.Text)
            {
                return false;
            }

            return ComareMultilanguageStrings(GetMenuCategory(category1.Identifier)?.Title, GetMenuCategory(category2.Identifier)?.Title);
        }

        /// <summary>
        /// Searches the categories of every menu configuration in the session and returns the first
        /// with the identifier, or null.
        /// </summary>
        public SharedFlowMenuCategory GetMenuCategory(Guid categoryIdentifier)
        {
            return session.MenuConfigurationSession.MenuConfigurations.SelectMany(m => m.Categories).FirstOrDefault(c => c.Identifier == categoryIdentifier);
        }

        /// <summary>
        /// Matches on the inbox configuration's own identifier, not the item identifier. It looks
        /// in root items before category items and returns null when nothing matches.
        /// </summary>
        public SharedInboxConfiguration GetInboxConfig(SharedFlowMenuConfiguration menuConfig, Guid inboxConfiguration)
        {
            var inboxConfigRootItem = menuConfig.RootItems.FirstOrDefault(
                i => i.InboxConfigurationOrNull != null && i.InboxConfigurationOrNull.Identifier == inboxConfiguration);

            if (inboxConfigRootItem != null)
            {
                return inboxConfigRootItem.InboxConfigurationOrNull;
            }

            var inboxItem = menuConfig.Categories.SelectMany(c => c.Items).FirstOrDefault(
                i => i.InboxConfigurationOrNull != null && i.InboxConfigurationOrNull.Identifier == inboxConfiguration);

            return inboxItem?.InboxConfigurationOrNull;
        }

        /// <summary>
        /// Ignores translation order: {en:"A", de:"B"} equals {de:"B", en:"A"}. Only counts and
        /// membership from m1 into m2 are checked, so {en:"A", en:"A"} also equals {en:"A",
        /// de:"B"}.
        /// </summary>
        private static bool ComareMultilanguageStrings(SharedMultilanguageString m1, SharedMultilanguageString m2)
        {
            if (m1 == null || m2 == null)
            {
                return false;
            }

            if (m1.Translations == null || m2.Translations == null)
            {
                return false;
            }

            if (m1.Translations.Count != m2.Translations.Count)
            {
                return false;
            }

            return m1.Translations.All(t1 => m2.Translations.Any(t2 => t1.LanguageCode == t2.LanguageCode && t1.Value == t2.Value));

        }

        /// <summary>
        /// Diffs by position and mutates oldItems to match newItems. Old [A,B,C] against new [A,D]
        /// leaves A alone, replaces B with D (Update) and removes C (Remove). Old [A] against new
        /// [A,B] appends B (Insert). A reordering shows up as Updates at each position that
        /// differs.
        /// </summary>
        private static IEnumerable<Tuple<T, TreeViewAction>> UpdateListIfNeeded<T>(IEnumerable<T> newItems, List<T> oldItems, Func<T, T, bool> compareFunc)
        {
            var list = new List<Tuple<T, TreeViewAction>>();

            var i = 0;
            foreach (var newItem in newItems)
            {
                if (oldItems.Count > i && !compareFunc(oldItems[i], newItem))
                {
                    oldItems[i] = newItem;
                    // item has changed but no add or remove so update the old item
                    list.Add(new Tuple<T, TreeViewAction>(newItem, TreeViewAction.Update));
                }
                else if (oldItems.Count <= i)
                {
                    oldItems.Add(newItem);
                    list.Add(new Tuple<T, TreeViewAction>(newItem, TreeViewAction.Insert));
                }
                i++;
            }

            // remove the old items, no need if it was updated earlier
            while (oldItems.Count > i)
            {
                // Removes from the end, so trailing items are reported last-first.
                var item = oldItems.ElementAt(oldItems.Count - 1);
                list.Add(new Tuple<T, TreeViewAction>(item, TreeViewAction.Remove));
                oldItems.Remove(item);
            }

            return list;
        }

        /// <summary>
        /// Edits the session's configuration object directly before saving. The category's own item
        /// list goes with it. First throws when the menu identifier is unknown, and the tree is
        /// refreshed only after a successful save.
        /// </summary>
        public bool RemoveCategory(Guid identifier, Guid menuIdentifier)
        {
            var menu = session.MenuConfigurationSession.MenuConfigurations.First(m => m.Identifier == menuIdentifier);
            menu.Categories.RemoveAll(c => c.Identifier == identifier);
            var success = session.MenuConfigurationSession.SaveConfiguration(menu);

            if (success)
            {
                UpdateItems(menuIdentifier);
            }

            return success;
        }

        /// <summary>
        /// Returns false, with nothing changed, when the item is not in the menu. Otherwise the
        /// item is taken from the root list or from the category whose Items contains it, before
        /// saving.
        /// </summary>
        public bool RemoveWorkflowItem(Guid identifier, Guid menuIdentifier)
        {
            var menu = session.MenuConfigurationSession.MenuConfigurations.First(m => m.Identifier == menuIdentifier);

            var menuItem = session.MenuConfigurationSession.GetAllItems(menuIdentifier).FirstOrDefault(i => i.ItemIdentifier == identifier);
            if (menuItem == null)
            {
                return false;
            }

            if (menu.RootItems.Contains(menuItem))
            {
                menu.RootItems.Remove(menuItem);
            }
            else
            {
                var category = menu.Categories.First(c => c.Items.Contains(menuItem));
                category.Items.Remove(menuItem);
            }

            var success = session.MenuConfigurationSession.SaveConfiguration(menu);

            if (success)
            {
                UpdateItems(menuIdentifier);
            }

            return success;
        }

        /// <summary>
        /// Compares by reference with the cached list; Last throws when there are no categories.
        /// </summary>
        public bool CategoryCanMoveDown(MenuCategoryNode category)
        {
            return categories.Last() != category;
        }

        public bool CategoryCanMoveUp(MenuCategoryNode category)
        {
            return categories.First() != category;
        }

        /// <summary>
        /// Only the first uncategorized item cannot move up. The first item of a category can still
        /// move, into the previous category.
        /// </summary>
        public bool WorkflowItemCanMoveUp(CategorizedIdentifiableTreeNode node)
        {
            var menuCategoryNode = categories.FirstOrDefault(x => x.Identifier == node.CategoryIdentifier);
            return categoryItems.Where(x => x.CategoryIdentifier == node.CategoryIdentifier).First() != node ||
                menuCategoryNode != null;
        }

        /// <summary>
        /// Blocks the move only for the last item of the last category, or for the last
        /// uncategorized item when no categories exist. For instance, the last root item with
        /// categories present may move, since it can go to the top of the first category.
        /// </summary>
        public bool WorkflowItemCanMoveDown(CategorizedIdentifiableTreeNode node)
        {
            var menuCategoryNode = categories.FirstOrDefault(x => x.Identifier == node.CategoryIdentifier);
            return !(categoryItems.Where(x => x.CategoryIdentifier == node.CategoryIdentifier).Last() == node &&
                (menuCategoryNode == null || menuCategoryNode == categories.Last()) &&
                !(menuCategoryNode == null && categories.Any()));
        }

        /// <summary>
        /// The offset is passed to the session unchanged; the tree refreshes only when the session
        /// reports a change.
        /// </summary>
        public void MoveCategory(Guid categoryIdentifier, Guid menuIdentifier, int offset)
        {
            if (session.MenuConfigurationSession.OffsetCategory(menuIdentifier, categoryIdentifier, offset))
            {
                UpdateItems(menuIdentifier);
            }
        }

        /// <summary>
        /// The first item of its group leaves for the previous category; any other item swaps one
        /// place up inside its group.
        /// </summary>
        public void MoveWorkflowItemUp(CategorizedIdentifiableTreeNode node, Guid menuIdentifier)
        {
            bool changed;
            if (categoryItems.Where(x => x.CategoryIdentifier == node.CategoryIdentifier).First() == node)
            {
                changed = MoveItemToPreviousCategory(node, menuIdentifier);
            }
            else
            {
                changed = session.MenuConfigurationSession.OffsetStartItem(menuIdentifier, node.Identifier, -1);
            }

            if (changed)
            {
                UpdateItems(menuIdentifier);
            }
        }

        private bool MoveItemToPreviousCategory(CategorizedIdentifiableTreeNode node, Guid menuIdentifier)
        {
            var menu = session.MenuConfigurationSession.MenuConfigurations.First(x => x.Identifier == menuIdentifier);
            return session.MenuConfigurationSession.MoveItemToPreviousCategory(node.Identifier, menu);
        }

        /// <summary>
        /// The last item of its group moves to the top of the next category; any other item moves
        /// one place down within its group.
        /// </summary>
        public void MoveWorkflowItemDown(CategorizedIdentifiableTreeNode node, Guid menuIdentifier)
        {
            bool changed;
            if (categoryItems.Where(x => x.CategoryIdentifier == node.CategoryIdentifier).Last() == node)
            {
                changed = MoveToTopOfNextCategory(node, menuIdentifier);
            }
            else
            {
                changed = session.MenuConfigurationSession.OffsetStartItem(menuIdentifier, node.Identifier, 1);
            }

            if (changed)
            {
                UpdateItems(menuIdentifier);
            }
        }

        /// <summary>
        /// First throws when the menu identifier is not among the session's configurations.
        /// </summary>
        private bool MoveToTopOfNextCategory(CategorizedIdentifiableTreeNode node, Guid menuIdentifier)
        {
            var menu = session.MenuConfigurationSession.MenuConfigurations.First(x => x.Identifier == menuIdentifier);
            return session.MenuConfigurationSession.MoveToTopOfNextCategory(node.Identifier, menu);
        }
    }
}
