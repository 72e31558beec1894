/*
 * Coordinates a menu-configuration editor: it takes requests from a view, changes the menu
 * configurations held by an admin session, and keeps a MenuConfigurationModel and the view in
 * step. OnLoadConfigurationAsync has to run first, because it sets
 * currentMenuConfigutationIdentifier, and the CurrentMenu lookup and most guards depend on that
 * field. Most operations run on Task.Run. They change the current menu's root items, categories or
 * inboxes, save through the session or the model, and then call UpdateWorkflowItems to reload the
 * model and rebuild its item list. Opening a workflow resolves its latest version and data, then
 * raises OpenServerObject.
 */
using Aga.Controls.Tree;
using ElbeRix.Flow.Client.Admin;
using ElbeRix.Flow.Communication.DC;
using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Flow.Communication.DC.Extensions;
using ElbeRix.Flow.Communication.DC.MenuConfiguration;
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;
using ElbeRix.Flow.Designer.Model;
using ElbeRix.Flow.Designer.Model.Nodes;
using ElbeRix.Flow.Designer.Presenter.Extensions;
using ElbeRix.Flow.Designer.Presenter.Helpers;
using ElbeRix.Flow.Designer.Presenter.Interfaces;
using ElbeRix.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ElbeRix.Flow.Designer.Presenter
{
    public class MenuConfigurationMainPresenter
    {
        /// <summary>
        /// The identifier is stored before any check, so it stays set even when validation throws.
        /// The ArgumentException catches a matched menu whose identifier is empty. An identifier
        /// that matches no menu already makes the CurrentMenu lookup throw.
        /// </summary>
        public Task OnLoadConfigurationAsync(Guid identifier, string primaryLanguage)
        {
            return Task.Run(() =>
            {
                // CurrentMenu and UpdateWorkflowItems both read this field, so it has to be
                // assigned before either is used.
                currentMenuConfigutationIdentifier = identifier;


                if (CurrentMenu == null || CurrentMenu.Identifier == Guid.Empty)
                {
                    throw new ArgumentException("Invalid menu identifier");
                }

                var languages = session.FlowSession.FlowServerContact.Languages;

                // The view receives the menu and the server's languages first. UpdateWorkflowItems
                // then rebuilds MenuContentModel in the primary language, and only after that is
                // the rebuilt content bound, so the view never binds stale items.
                view.BindConfiguration(CurrentMenu, languages);

                UpdateWorkflowItems(primaryLanguage);
                view.BindWorkflowItems(model.MenuContentModel);
            });
        }

        /// <summary>
        /// Searches the model's own list of configurations, not the session's. First throws
        /// InvalidOperationException when no configuration has this identifier.
        /// </summary>
        public IEnumerable<string> GetSelectedRoles(Guid identifier)
        {
            return model.MenuConfigurations.First(x => x.Identifier == identifier)?.RoleNames;
        }

        /// <summary>
        /// A synchronous reload used inside other methods' background tasks, so that they don't
        /// start a nested Task.Run.
        /// </summary>
        private void ReloadContent()
        {
            model.ReloadMenuConfigurations();
        }

        public Task ReloadContentAsync()
        {
            return Task.Run(() =>
            {
                model.ReloadMenuConfigurations();
            });
        }

        /// <summary>
        /// Reloads the configurations and then rebuilds the item list for the current menu. If no
        /// menu is loaded, UpdateWorkflowItems disables the view's items control.
        /// </summary>
        public Task ReloadAndUpdateContentAsync()
        {
            return Task.Run(() =>
            {
                model.ReloadMenuConfigurations();
                UpdateWorkflowItems();
            });
        }

        public string GetMenuName()
        {
            return CurrentMenu.Name;
        }

        /// <summary>
        /// Both flags are written on the caller's thread before the background save starts, so the
        /// save sees the new values.
        /// </summary>
        public async Task SaveMenuClientAccess(bool dontShowInPortal, bool dontShowInClient)
        {
            CurrentMenu.DontShowInPortal = dontShowInPortal;
            CurrentMenu.DontShowInClient = dontShowInClient;
            await SaveCurrentMenuConfigAsync();
        }

        /// <summary>
        /// Saves through the session first. If the menu still carries DEFAULT_MENU_NAME, compared
        /// case-insensitively, and the title has a translation for the given language, the menu is
        /// renamed to that translation and saved through the model. Content is reloaded only when
        /// that save reports true. Example: Name "menu" with a "de" title "Hauptmenü" and
        /// primaryLanguageCode "de" gives Name "Hauptmenü".
        /// </summary>
        public Task SaveCurrentMenuConfigWithReloadAsync(string primaryLanguageCode)
        {
            return Task.Run(() =>
            {
                SaveCurrentMenuConfig();
                var menuConfig = CurrentMenu;

                //The context menu name should be displayed according to the language of the path editor, if this is available
                var langVersion = menuConfig.Title.GetTranslationOrNull(primaryLanguageCode);
                if (menuConfig.Name.Equals(DEFAULT_MENU_NAME, StringComparison.InvariantCultureIgnoreCase) && !string.IsNullOrEmpty(langVersion))
                {
                    menuConfig.Name = langVersion;
                }

                if (model.SaveMenuConfiguration(menuConfig))
                {
                    ReloadContent();
                }
            });
        }

        /// <summary>
        /// External workflows need a yes/no confirmation from the view. Internal ones are added
        /// without asking. The new menu entry gets a fresh ItemIdentifier and points to the server
        /// object by objectIdentifier.
        /// </summary>
        public Task<bool> AddObjectToMenuAsync(Guid objectIdentifier, IdentifiableTreeNode selectedNode, bool isExternal)
        {
            return Task.Run(() =>
            {
                bool addWorkflow = !isExternal || view.ShowYesNo("Add external workflow to package menu?", "External Workflow");
                bool dirty = true;

                if (addWorkflow)
                {
                    // A selected category node, or a workflow item inside a category, sends the
                    // entry into that category. Guid.Empty means the entry goes to the menu's root
                    // items.
                    Guid categoryIdentifier = GetCategoryIdentifierFromSelectedNode(selectedNode);
                    var menuWorkflowItem = new SharedFlowMenuWorkflowItem()
                    {
                        ItemIdentifier = Guid.NewGuid(),
                        ServerObjectIdentifier = objectIdentifier
                    };

                    var menuConfig = CurrentMenu;
                    if (menuConfig == null)
                    {
                        return false;
                    }

                    if (categoryIdentifier != Guid.Empty)
                    {
                        // First throws if the menu has no category with this identifier.
                        menuConfig.Categories.First(c => c.Identifier == categoryIdentifier).Items.Add(new SharedDesignerMenuItem() { WorkflowItemOrNull = menuWorkflowItem });
                    }
                    else
                    {
                        menuConfig.RootItems.Add(new SharedDesignerMenuItem() { WorkflowItemOrNull = menuWorkflowItem });
                    }

                    // The model's save result decides whether the item list is rebuilt and what
                    // the method returns.
                    dirty = model.SaveMenuConfiguration(menuConfig);

                    if (dirty)
                    {
                        UpdateWorkflowItems();
                    }
                }

                return dirty;
            });
        }

        /// <summary>
        /// Returns null when MenuContentModel has no category with this identifier.
        /// </summary>
        public SharedMultilanguageString GetCategoryTitle(Guid categoryIdentifier)
        {
            return model.MenuContentModel.GetMenuCategory(categoryIdentifier)?.Title;
        }

        /// <summary>
        /// Asks the workflow admin session for server information on every call. Role trees are not
        /// cached here.
        /// </summary>
        private IEnumerable<SharedRoleTree> GetRoleTrees()
        {
            var server = session.WorkflowAdminSession.GetServerInformation();
            return server.RoleTrees;
        }

        public Task<IEnumerable<SharedRoleTree>> GetRoleTreesAsync()
        {
            return Task.Run(() =>
            {
                return GetRoleTrees();
            });
        }

        /// <summary>
        /// Works on the menu named by menuIdentifier, not the current one. The role paths replace
        /// the whole RoleNames list, and the configuration is then saved.
        /// </summary>
        public Task SaveRoleSelectionAsync(Guid menuIdentifier, IEnumerable<SharedRole> selectedRoles)
        {
            return Task.Run(() =>
            {
                var menuConfiguration = session.MenuConfigurationSession.MenuConfigurations.First(x => x.Identifier == menuIdentifier);
                menuConfiguration.RoleNames = selectedRoles.Select(x => x.Path).ToList();
                session.MenuConfigurationSession.SaveConfiguration(menuConfiguration);
            });
        }

        /// <summary>
        /// Does nothing before a menu is loaded. Each role tree narrows the selection with
        /// GetExplicitRoles, and the paths from all trees replace RoleNames on the current menu.
        /// This method calls SaveConfiguration nowhere; it only refreshes MenuContentModel.
        /// </summary>
        public Task SetSelectedRolesAsync(IEnumerable<SharedRole> selectedRoles)
        {
            return Task.Run(() =>
            {
                if (currentMenuConfigutationIdentifier == Guid.Empty)
                {
                    return;
                }

                var roleTrees = GetRoleTrees();

                session.MenuConfigurationSession.MenuConfigurations.First(x => x.Identifier == currentMenuConfigutationIdentifier)
                                .RoleNames = roleTrees.SelectMany(x => x.GetExplicitRoles(selectedRoles)).Select(x => x.Path).ToList();

                if (currentMenuConfigutationIdentifier != Guid.Empty)
                {
                    model.MenuContentModel.UpdateItems(currentMenuConfigutationIdentifier);
                }
            });
        }

        /// <summary>
        /// The new category gets a fresh Guid and the title "Category" in every server language. It
        /// is appended after the existing categories. The item list is rebuilt only if the save
        /// succeeds.
        /// </summary>
        public Task AddMenuCategoryAsync()
        {
            return Task.Run(() =>
            {
                if (currentMenuConfigutationIdentifier == Guid.Empty)
                {
                    return;
                }

                var item = new SharedFlowMenuCategory()
                {
                    Identifier = Guid.NewGuid(),
                    Title = GetEmptyMultilanguageString("Category")
                };

                var menuConfig = session.MenuConfigurationSession.MenuConfigurations.First(x => x.Identifier == currentMenuConfigutationIdentifier);
                menuConfig.Categories.Add(item);

                if (session.MenuConfigurationSession.SaveConfiguration(menuConfig))
                {
                    UpdateWorkflowItems();
                }
            });
        }

        /// <summary>
        /// Saves the current menu as it is, with no reload or view refresh. Callers such as
        /// PerformMoveAction do the refresh themselves.
        /// </summary>
        private void SaveCurrentMenuConfig()
        {
            if (CurrentMenu != null)
            {
                session.MenuConfigurationSession.SaveConfiguration(CurrentMenu);
            }
        }

        public Task SaveCurrentMenuConfigAsync()
        {
            return Task.Run(() =>
            {
                SaveCurrentMenuConfig();
            });
        }

        /// <summary>
        /// Removal goes to MenuContentModel with the current menu's identifier. Category nodes and
        /// workflow-item nodes go to different removal methods, and any other node type is ignored.
        /// </summary>
        public Task RemoveMenuContentNodeAsync(IdentifiableTreeNode selectedNode)
        {
            return Task.Run(() =>
            {
                if (selectedNode is MenuCategoryNode categoryNode)
                {
                    model.MenuContentModel.RemoveCategory(categoryNode.Identifier, currentMenuConfigutationIdentifier);
                }

                if (selectedNode is CategorizedIdentifiableTreeNode workflowItemNode)
                {
                    model.MenuContentModel.RemoveWorkflowItem(workflowItemNode.Identifier, currentMenuConfigutationIdentifier);
                }
            });
        }

        /// <summary>
        /// Categories move by an offset of -1. Workflow items use the model's own move-up logic.
        /// </summary>
        public Task MoveUpMenuContentNodeAsync(IdentifiableTreeNode selectedNode)
        {
            return Task.Run(() =>
            {
                if (selectedNode is MenuCategoryNode categoryNode)
                {
                    model.MenuContentModel.MoveCategory(categoryNode.Identifier, currentMenuConfigutationIdentifier, -1);
                }

                if (selectedNode is CategorizedIdentifiableTreeNode workflowItemNode)
                {
                    model.MenuContentModel.MoveWorkflowItemUp(workflowItemNode, currentMenuConfigutationIdentifier);
                }
            });
        }

        /// <summary>
        /// This mirrors MoveUpMenuContentNodeAsync with an offset of +1 for categories.
        /// </summary>
        public Task MoveDownMenuContentNodeAsync(IdentifiableTreeNode selectedNode)
        {
            return Task.Run(() =>
            {
                if (selectedNode is MenuCategoryNode categoryNode)
                {
                    model.MenuContentModel.MoveCategory(categoryNode.Identifier, currentMenuConfigutationIdentifier, 1);
                }

                if (selectedNode is CategorizedIdentifiableTreeNode workflowItemNode)
                {
                    model.MenuContentModel.MoveWorkflowItemDown(workflowItemNode, currentMenuConfigutationIdentifier);
                }
            });
        }

        /// <summary>
        /// Node types other than category and workflow item return false, so the view can disable
        /// the move command for them.
        /// </summary>
        public bool NodeCanMoveDown(IdentifiableTreeNode node)
        {
            if (node is MenuCategoryNode categoryNode)
            {
                return model.MenuContentModel.CategoryCanMoveDown(categoryNode);
            }

            if (node is CategorizedIdentifiableTreeNode workflowItemNode)
            {
                return model.MenuContentModel.WorkflowItemCanMoveDown(workflowItemNode);
            }

            return false;
        }

        /// <summary>
        /// Same type dispatch as NodeCanMoveDown, asking the model whether an upward move is
        /// possible.
        /// </summary>
        public bool NodeCanMoveUp(IdentifiableTreeNode node)
        {
            if (node is MenuCategoryNode categoryNode)
            {
                return model.MenuContentModel.CategoryCanMoveUp(categoryNode);
            }

            if (node is CategorizedIdentifiableTreeNode workflowItemNode)
            {
                return model.MenuContentModel.WorkflowItemCanMoveUp(workflowItemNode);
            }

            return false;
        }

        /// <summary>
        /// Matches the language code case-insensitively. Returns true only when an existing
        /// translation gets a different value. An unchanged value, or a newly added translation,
        /// returns false. Example: title "en"="Menu" with UpdateTitle("EN","Main") returns true.
        /// Nothing is saved here.
        /// </summary>
        public bool UpdateTitle(string languageCode, string value)
        {
            var menuConfig = session.MenuConfigurationSession.MenuConfigurations.First(x => x.Identifier == currentMenuConfigutationIdentifier);

            var foundTranslation = menuConfig.Title.Translations.FirstOrDefault(x => x.LanguageCode.Equals(languageCode, StringComparison.InvariantCultureIgnoreCase));
            if (foundTranslation != null)
            {
                if (foundTranslation.Value != value)
                {
                    foundTranslation.Value = value;
                    return true;
                }
            }
            else
            {
                menuConfig.Title.Translations.Add(
                new SharedTranslation { LanguageCode = languageCode, Value = value });

                return false;
            }

            return false;
        }

        /// <summary>
        /// Builds an inbox with a fresh identifier, DEFAULT_INBOX_ICON, the title "Inbox" in every
        /// server language and an empty sieve list. It is placed in a category or the root in the
        /// same way as a workflow item.
        /// </summary>
        public Task<bool> AddInboxToMenu(IdentifiableTreeNode selectedNode)
        {
            return Task.Run(() =>
            {
                var menuConfig = CurrentMenu;
                if (menuConfig == null)
                {
                    return false;
                }

                var menuWorkflowItem = new SharedInboxConfiguration()
                {
                    Identifier = Guid.NewGuid(),
                    IconString = DEFAULT_INBOX_ICON,
                    Title = GetEmptyMultilanguageString("Inbox"),
                    Sieves = new List<SharedInboxWorkflowSieve>()
                };

                Guid categoryIdentifier = GetCategoryIdentifierFromSelectedNode(selectedNode);

                if (categoryIdentifier != Guid.Empty)
                {
                    menuConfig.Categories.First(c => c.Identifier == categoryIdentifier).Items.Add(new SharedDesignerMenuItem() { InboxConfigurationOrNull = menuWorkflowItem });
                }
                else
                {
                    menuConfig.RootItems.Add(new SharedDesignerMenuItem() { InboxConfigurationOrNull = menuWorkflowItem });
                }

                // The session's save result decides both the refresh and the value returned to the
                // caller.
                bool dirty = session.MenuConfigurationSession.SaveConfiguration(menuConfig);

                if (dirty)
                {
                    UpdateWorkflowItems();
                }
                return dirty;
            });
        }

        /// <summary>
        /// With no menu loaded, this disables the view's items control and returns. Otherwise it
        /// reloads the configurations and rebuilds MenuContentModel for the current menu.
        /// primaryLanguage is null when a caller gives no language.
        /// </summary>
        private void UpdateWorkflowItems(string primaryLanguage = null)
        {
            if (currentMenuConfigutationIdentifier == Guid.Empty)
            {
                view.DisableItemsControl();
                return;
            }

            ReloadContent();
            model.MenuContentModel.UpdateItems(currentMenuConfigutationIdentifier, primaryLanguage);
        }

        /// <summary>
        /// This is evaluated anew on every access against the session's list, so every use sees the
        /// latest object. First throws InvalidOperationException when no configuration matches the
        /// current identifier.
        /// </summary>
        private SharedFlowMenuConfiguration CurrentMenu => session.MenuConfigurationSession.MenuConfigurations.First(x => x.Identifier == currentMenuConfigutationIdentifier);

        /// <summary>
        /// Returns null when the current menu has no inbox with this identifier.
        /// </summary>
        public SharedMultilanguageString GetInboxConfigTitle(Guid inboxConfigIdentifier)
        {
            return model.MenuContentModel.GetInboxConfig(CurrentMenu, inboxConfigIdentifier)?.Title;
        }

        /// <summary>
        /// Returns an empty multilanguage string instead of null when the inbox is missing, so
        /// callers can read Translations directly.
        /// </summary>
        public SharedMultilanguageString GetInboxConfigDescription(Guid inboxConfigIdentifier)
        {
            SharedMultilanguageString emptyMultiLanguage = new SharedMultilanguageString();
            return model.MenuContentModel.GetInboxConfig(CurrentMenu, inboxConfigIdentifier)?.Description ?? emptyMultiLanguage;
        }

        /// <summary>
        /// Returns -1 when the inbox cannot be found.
        /// </summary>
        public int GetInboxConfigBackgroundColorIndex(Guid inboxConfigIdentifier)
        {
            return model.MenuContentModel.GetInboxConfig(CurrentMenu, inboxConfigIdentifier)?.ColorIndex ?? -1;
        }

        public string GetInboxConfigIconString(Guid inboxConfigIdentifier)
        {
            return model.MenuContentModel.GetInboxConfig(CurrentMenu, inboxConfigIdentifier)?.IconString;
        }

        /// <summary>
        /// Adds one translation per server language code, each set to defaultText. Example: codes
        /// "de" and "en" with "Inbox" give two translations, both "Inbox". With no language codes
        /// the result has no translations.
        /// </summary>
        public SharedMultilanguageString GetEmptyMultilanguageString(string defaultText)
        {
            var result = new SharedMultilanguageString();

            var langCodes = session.FlowSession.FlowServerContact.LanguageCodes;

            foreach (string langCode in langCodes)
            {
                result.Translations.Add(new SharedTranslation()
                {
                    LanguageCode = langCode,
                    Value = defaultText
                });
            }

            return result;
        }

        /// <summary>
        /// A category node gives its own identifier. A workflow item node gives the category it
        /// sits in. Any other node, including null, gives Guid.Empty, which callers treat as the
        /// root level.
        /// </summary>
        private static Guid GetCategoryIdentifierFromSelectedNode(IdentifiableTreeNode selectedNode)
        {
            if (selectedNode is MenuCategoryNode categoryNode)
            {
                return categoryNode.Identifier;
            }

            if (selectedNode is MenuWorkflowItemNode workflowItemNode)
            {
                return workflowItemNode.CategoryIdentifier;
            }

            return Guid.Empty;
        }

        /// <summary>
        /// Fetches server information once for the whole batch. For each node, a missing warning
        /// leaves an empty tooltip and SoftWarning false.
        /// </summary>
        public Task UpdateTooltipAsync(IEnumerable<MenuWorkflowItemNode> nodes)
        {
            return Task.Run(() =>
            {
                var serverInfo = session.WorkflowAdminSession.GetServerInformation();

                foreach (var node in nodes)
                {
                    var message = model.MenuContentModel.GetWarningTextOrNull(node.Identifier, CurrentMenu, serverInfo);
                    node.ToolTip = message?.Message ?? string.Empty;
                    node.SoftWarning = message?.SoftWarning ?? false;
                }
            });
        }

        /// <summary>
        /// Checks the model's loaded configurations, so the result reflects the last reload.
        /// </summary>
        public bool IsMenuAttached(Guid identifier)
        {
            return model.MenuConfigurations.Any(m => m.Identifier == identifier);
        }

        /// <summary>
        /// Returns without saving when the current menu or the category cannot be found. The title
        /// object is replaced as a whole, and the item list is rebuilt only after a successful
        /// save.
        /// </summary>
        public Task SaveCategoryTitleAsync(Guid menuIdentifier, Guid categoryIdentifier, SharedMultilanguageString categoryTitle)
        {
            return Task.Run(() =>
            {
                var menuConfig = session.MenuConfigurationSession.MenuConfigurations.FirstOrDefault(x => x.Identifier == currentMenuConfigutationIdentifier);
                var category = menuConfig?.Categories.FirstOrDefault(c => c.Identifier == categoryIdentifier);

                if (category == null)
                {
                    return;
                }

                category.Title = categoryTitle;

                if (session.MenuConfigurationSession.SaveConfiguration(menuConfig))
                {
                    UpdateWorkflowItems();
                }
            });
        }

        public IEnumerable<SharedInboxWorkflowSieve> GetInboxConfigItems(Guid inboxConfigIdentifier)
        {
            return model.MenuContentModel.GetInboxConfig(CurrentMenu, inboxConfigIdentifier).Sieves;
        }

        /// <summary>
        /// Returns null when the server has no object with this identity.
        /// </summary>
        public Task<SharedFlowServerObjectMetaData> GetServerObjectMetaDataOrNull(Guid workflowIdentity)
        {
            return Task.Run(() =>
            {
                return session.WorkflowAdminSession.GetServerObjectOrNull(workflowIdentity)?.MetaData;
            });
        }

        public Task<string> GetServerDataAsync(Guid workflowIdentity)
        {
            return Task.Run(() =>
            {
                return session.WorkflowAdminSession.GetLatestWorkflowData(workflowIdentity);
            });
        }

        /// <summary>
        /// UpdateInbox applies the sieves, texts, icon and colour to the inbox in the current menu.
        /// The item list is rebuilt only after a successful save.
        /// </summary>
        public Task SaveInboxAsync(Guid menuIndentifier,
                                    Guid inboxIdentifier,
                                    List<SharedInboxWorkflowSieve> items,
                                    SharedMultilanguageString title,
                                    SharedMultilanguageString description,
                                    string iconStringName,
                                    int backgroundColorIndex)
        {
            return Task.Run(() =>
            {
                var menuConfig = session.MenuConfigurationSession.MenuConfigurations.FirstOrDefault(x => x.Identifier == currentMenuConfigutationIdentifier);
                menuConfig.UpdateInbox(inboxIdentifier, items, title, description, iconStringName, backgroundColorIndex);

                if (session.MenuConfigurationSession.SaveConfiguration(menuConfig))
                {
                    UpdateWorkflowItems();
                }
            });
        }

        public string GetWorkflowIconString(Guid workflowIdentity)
        {
            return session.WorkflowAdminSession.GetWorkflowImageString(workflowIdentity);
        }

        public string GetWorkflowTitle(Guid workflowIdentity, string primaryLanguageCode)
        {
            return session.WorkflowAdminSession.GetWorkflowDefaultTitle(workflowIdentity, primaryLanguageCode);
        }

        /// <summary>
        /// Gives an empty sequence when the current menu or the workflow item cannot be found, so
        /// callers never get null.
        /// </summary>
        public IEnumerable<string> GetWorkflowItemStartRoles(Guid tag, MenuWorkflowItemNode identifiableTreeNode)
        {
            var config = session.MenuConfigurationSession.MenuConfigurations.FirstOrDefault(x => x.Identifier == currentMenuConfigutationIdentifier);
            var item = config?.FindWorkflowItemOrNull(identifiableTreeNode.Identifier);

            return item?.RolesWhichCanStartWorkflow ?? Enumerable.Empty<string>();
        }

        /// <summary>
        /// True only when the item exists and HasSwimlanes is false. A missing item gives false.
        /// </summary>
        public bool WorkflowItemIsMissingSwimlanes(Guid tag, MenuWorkflowItemNode identifiableTreeNode)
        {
            var config = session.MenuConfigurationSession.MenuConfigurations.FirstOrDefault(x => x.Identifier == currentMenuConfigutationIdentifier);
            var item = config?.FindWorkflowItemOrNull(identifiableTreeNode.Identifier);

            return item is { HasSwimlanes: false };
        }

        /// <summary>
        /// The category is removed before the target's index is read, because removing it shifts
        /// later positions. Example: [A,B,C] with A placed after C becomes [B,C], C sits at index
        /// 1, and A is inserted at 2, giving [B,C,A]. Moving a category next to itself changes
        /// nothing.
        /// </summary>
        public Task MoveCategoryNextToCategory(MenuCategoryNode categoryToMove, MenuCategoryNode nextToCategory, bool before)
        {
            return PerformMoveAction(() =>
            {
                var itemToMove = CurrentMenu.FindCategory(categoryToMove.Identifier);
                var categoryToPlaceNextTo = CurrentMenu.FindCategory(nextToCategory.Identifier);

                if (itemToMove is { } && categoryToPlaceNextTo is { } && itemToMove != categoryToPlaceNextTo)
                {
                    CurrentMenu.Categories.Remove(itemToMove);

                    int indexOfCategoryToPlaceNextTo = CurrentMenu.Categories.IndexOf(categoryToPlaceNextTo);
                    CurrentMenu.Categories.Insert(before ? indexOfCategoryToPlaceNextTo : indexOfCategoryToPlaceNextTo + 1, itemToMove);

                }
            });
        }

        /// <summary>
        /// Removes the category and reinserts it at index 0. An unknown identifier leaves the order
        /// unchanged, though the save and refresh still run.
        /// </summary>
        public Task MoveCategoryToFirst(MenuCategoryNode menuCategoryNode)
        {
            return PerformMoveAction(() =>
            {
                var itemToMove = CurrentMenu.FindCategory(menuCategoryNode.Identifier);

                if (itemToMove != null)
                {
                    CurrentMenu.Categories.Remove(itemToMove);
                    CurrentMenu.Categories.Insert(0, itemToMove);
                }
            });
        }

        /// <summary>
        /// The cast to IdentifiableTreeNode throws for other node types. The item is taken from
        /// wherever it sits, root or category, and appended to the end of the target category.
        /// </summary>
        public Task MoveItemToCategory(Node nodeToMove, MenuCategoryNode menuCategoryNode)
        {
            return PerformMoveAction(() =>
            {
                var itemToMove = CurrentMenu.FindMenuItemOrNull(((IdentifiableTreeNode)nodeToMove).Identifier);
                var categoryToPlaceItemIn = CurrentMenu.FindCategory(menuCategoryNode.Identifier);

                if (itemToMove != null && categoryToPlaceItemIn != null)
                {
                    CurrentMenu.RemoveMenuItemOrNull(itemToMove);
                    categoryToPlaceItemIn.Items.Add(itemToMove);
                }

            });
        }

        /// <summary>
        /// The target's category is found before anything is removed, and a null category means the
        /// target sits at the root. Example: root [X,Y,Z] with Z placed before X becomes [X,Y], X
        /// is at index 0, and Z is inserted there, giving [Z,X,Y].
        /// </summary>
        public Task MoveItemNextToItem(Node nodeToMove, Node nextToNode, bool before)
        {
            return PerformMoveAction(() =>
            {
                var item = CurrentMenu.FindMenuItemOrNull(((IdentifiableTreeNode)nodeToMove).Identifier);
                var targetItem = CurrentMenu.FindMenuItemOrNull(((IdentifiableTreeNode)nextToNode).Identifier);
                var categoryOfTarget = CurrentMenu.FindCategory(targetItem);

                if (item != null && targetItem != null && item != targetItem)
                {
                    CurrentMenu.RemoveMenuItemOrNull(item);

                    if (categoryOfTarget == null) //Direkt im Root
                    {
                        int indexOfTarget = CurrentMenu.RootItems.IndexOf(targetItem);
                        // A negative index means the target is not among the root items, so the
                        // item is not reinserted at the root.
                        if (indexOfTarget >= 0)
                        {
                            CurrentMenu.RootItems.Insert(before ? indexOfTarget : indexOfTarget + 1, item);
                        }
                    }
                    else
                    {
                        int indexOfTarget = categoryOfTarget.Items.IndexOf(targetItem);
                        categoryOfTarget.Items.Insert(before ? indexOfTarget : indexOfTarget + 1, item);
                    }
                }
            });
        }

        /// <summary>
        /// Fetches a configuration from the session by its own identifier. The current menu plays
        /// no part.
        /// </summary>
        public async Task<SharedFlowMenuConfiguration> GetMenuConfiguration(Guid menuId)
        {
            return await Task.Run(() =>
            {
                return session.MenuConfigurationSession.GetMenuConfiguration(menuId);
            });
        }

        /// <summary>
        /// The item is appended after the existing root items.
        /// </summary>
        public Task MoveItemToRootAsync(Node nodeToMove)
        {
            return PerformMoveAction(() =>
            {
                var item = CurrentMenu.FindMenuItemOrNull(((IdentifiableTreeNode)nodeToMove).Identifier);
                CurrentMenu.RemoveMenuItemOrNull(item);
                CurrentMenu.RootItems.Add(item);
            });
        }

        /// <summary>
        /// Every move goes through here, so the change, the save of the current menu and the
        /// rebuild of the item list run one after another on the same background task. The save and
        /// refresh run even when the move changed nothing.
        /// </summary>
        private Task PerformMoveAction(Action moveAction)
        {
            return Task.Run(() =>
            {
                moveAction.Invoke();
                SaveCurrentMenuConfig();
                UpdateWorkflowItems();
            });
        }

        /// <summary>
        /// Saves the new priority but doesn't rebuild the item list.
        /// </summary>
        public Task SetPriorityAsync(int prio)
        {
            return Task.Run(() =>
            {
                CurrentMenu.Priority = prio;
                SaveCurrentMenuConfig();
            });
        }

        /// <summary>
        /// Only a MenuWorkflowItemNode whose item exists in the current menu is opened, by its
        /// server object identifier. Anything else is silently ignored.
        /// </summary>
        public Task TryOpenNodeAsync(Node node)
        {
            return Task.Run(() =>
            {
                if (!(node is MenuWorkflowItemNode menuWorkflowNode))
                {
                    return;
                }

                var item = CurrentMenu.FindWorkflowItemOrNull(menuWorkflowNode.Identifier);
                if (item == null)
                {
                    return;
                }

                var workflowIdentity = item.ServerObjectIdentifier;
                Opener(workflowIdentity);
            });
        }

        /// <summary>
        /// Since this is asynchron, the sieve can be null during execution or later, therefore we have to check for null
        /// </summary>
        public Task TryOpenNodeAsync(SharedInboxWorkflowSieve sieve)
        {
            return Task.Run(() =>
            {
                if (sieve == null)
                {
                    return;
                }

                // A sieve refers to its workflow directly, so no lookup in the menu is needed.
                var workflowIdentity = sieve.WorkflowIdentity;
                Opener(workflowIdentity);
            });
        }

        /// <summary>
        /// Runs on the caller's background thread. Reading data.Result blocks until the workflow
        /// data has loaded, and null data ends the method without raising the event. The event
        /// receives the data task itself along with version identifier, name and version number.
        /// With no subscribers nothing happens.
        /// </summary>
        private void Opener(Guid serverObjectIdentifier)
        {
            string workflowName = session.WorkflowAdminSession.GetWorkflowName(serverObjectIdentifier);
            var version = session.WorkflowAdminSession.GetLatestVersionOrNull(serverObjectIdentifier);
            if (version == null)
            {
                throw new ProgrammerSanityException("Object without any version was caught while trying to open!");
            }

            var data = Task.Run(() =>
            {
                return session.WorkflowAdminSession.GetWorkflowData(version);
            });

            if (data.Result == null || data.Exception != null)
            {
                return;
            }

            OpenServerObject?.Invoke(new OpenObjectEventArgs(serverObjectIdentifier, version.VersionIdentifier, workflowName, version.VersionNumber, data));
        }
        /// <summary>
        /// Compared case-insensitively in SaveCurrentMenuConfigWithReloadAsync to decide whether a
        /// menu still has its default name.
        /// </summary>
        public const string DEFAULT_MENU_NAME = "Menu";

        /// <summary>
        /// Icon string given to every inbox created by AddInboxToMenu.
        /// </summary>
        private const string DEFAULT_INBOX_ICON = "box";
        private readonly ElbeRix.Flow.Designer.Presenter.Interfaces.IMenuConfigurationView view;
        private readonly ElbeRix.Flow.Client.Admin.IAdminSession session;
        private readonly ElbeRix.Flow.Designer.Model.MenuConfigurationModel model;
        /// <summary>
        /// Guid.Empty until OnLoadConfigurationAsync assigns it. Several methods treat that value
        /// as "no menu loaded" and return early or disable the items control.
        /// </summary>
        private Guid currentMenuConfigutationIdentifier;

        /// <summary>
        /// The model is built on the same admin session, so both read the same session's
        /// configuration data.
        /// </summary>
        public MenuConfigurationMainPresenter(ElbeRix.Flow.Designer.Presenter.Interfaces.IMenuConfigurationView view, ElbeRix.Flow.Client.Admin.IAdminSession session)
        {
            this.view = view;
            this.session = session;
            model = new ElbeRix.Flow.Designer.Model.MenuConfigurationModel(this.session);
        }

        /// <summary>
        /// Raised by Opener. Because Opener runs inside Task.Run, handlers are called on a
        /// background thread.
        /// </summary>
        public event System.Action<ElbeRix.Flow.Designer.Presenter.Helpers.OpenObjectEventArgs> OpenServerObject;
    }
}
