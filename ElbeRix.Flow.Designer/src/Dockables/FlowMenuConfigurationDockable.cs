/*
 * Runs a docked tab that edits one menu configuration: a tree of categories, workflow items and
 * inboxes, plus the menu's localized title, priority, role access and visibility. Buttons, context
 * menu, drag and drop and title edits become calls on MenuConfigurationMainPresenter, most of them
 * wrapped in ProgressService.ExecuteWithProgress. The presenter sends data back through the view
 * methods (BindConfiguration, UpdateView, BindWorkflowItems, Enable/DisableItemsControl), which
 * marshal onto the UI thread with Invoke. The menu's Guid lives in Tag and must be set before
 * ProvideSession creates the presenter, since most handlers need both. Drag and drop shares
 * dragNode across ItemDrag, DragOver and DragDrop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Elberix.Flow.Studio.Common;
using ElbeRix.Coding.FeatureFlags;
using ElbeRix.Flow.Client.Admin;
using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Flow.Communication.DC.MenuConfiguration;
using ElbeRix.Flow.Designer.Controls;
using ElbeRix.Flow.Designer.Forms;
using ElbeRix.Flow.Designer.Model;
using ElbeRix.Flow.Designer.Model.Nodes;
using ElbeRix.Flow.Designer.Presenter;
using ElbeRix.Flow.Designer.Presenter.Helpers;
using ElbeRix.Flow.Designer.Presenter.Interfaces;
using ElbeRix.Flow.Designer.Presenter.ApplicationPackage;
using ElbeRix.Flow.Designer.ServerContent;
using ElbeRix.Flow.Designer.Services;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Icons;
using WeifenLuo.WinFormsUI.Docking;
using System.Threading.Tasks;
using Aga.Controls.Tree;
using ElbeRix.Flow.Communication.DC.Extensions;
using Application = System.Windows.Forms.Application;
using ElbeRix.Flow.Client.Runtime;
using TreeNode = ElbeRix.Flow.Designer.Model.TreeNode;


namespace ElbeRix.Flow.Designer.Dockables
{
    /// <summary>
    /// Session-dependent, so the session handler can supply an AdminSession through ProvideSession
    /// and close the tab through SessionEnded; as the menu view, it receives model and title
    /// updates from the presenter.
    /// </summary>
    public class FlowMenuConfigurationDockable : FlowDockContent, ISessionDependentObject, IMenuConfigurationView
    {
        /// <summary>
        /// Raised only after a save has completed without throwing, so listeners never refresh on a
        /// failed save.
        /// </summary>
        public event EventHandler UpdateSidePanels;

        /// <summary>
        /// Shared by every awaited presenter call in this class and handed to both role and package
        /// services built in the constructor.
        /// </summary>
        private readonly ProgressService progressService;
        /// <summary>
        /// Null until ProvideSession runs; handlers that dereference it before then throw.
        /// </summary>
        private MenuConfigurationMainPresenter mainPresenter;
        /// <summary>
        /// Set in BindConfiguration as a deferred LINQ query over the caller's language list, so it
        /// is re-read from that list each time it is enumerated; title binding and both editor
        /// dialogs use it.
        /// </summary>
        private IEnumerable<string> languageCodes;
        /// <summary>
        /// The model node being dragged: set in ItemDrag, read by DragOver to pick the allowed drop
        /// rules and by DragDrop to perform the move, then reset to null.
        /// </summary>
        private Node dragNode;
        /// <summary>
        /// True while a save is awaited, so a second trigger during that await returns at once
        /// instead of starting a parallel save.
        /// </summary>
        private bool isSaving;

        /// <summary>
        /// Built in the constructor; used to load role domains and to build the role tree for both
        /// role dialogs.
        /// </summary>
        private RolesService userRolesService;
        /// <summary>
        /// Answers whether a picked object lies outside the menu's application package when a
        /// workflow item is added.
        /// </summary>
        private ApplicationPackageService applicationPackageService;

        /// <summary>
        /// Forwarded from the presenter's event of the same name, wired at the end of
        /// ProvideSession.
        /// </summary>
        public event Action<OpenObjectEventArgs> OpenServerObject;

        /// <summary>
        /// InitializeComponent must run first, because CreateAddMenu and every subscription below
        /// use controls it creates.
        /// </summary>
        public FlowMenuConfigurationDockable()
        {
            InitializeComponent();
            CreateAddMenu();

            // Progress is tracked on this form; the second argument is passed unchanged to
            // ProgressService.
            progressService = new ProgressService(this, 6);

            // Keeps the taskbar entry in step with floating and docked states.
            DockStateChanged += FlowServerContentDockable_DockStateChanged;
            
            // Leave, LostFocus and Closed all save the title; SaveMenuConfiguration's dirty and
            // isSaving guard collapses them into one save per edit.
            titleTextBox.Leave += SaveMenuConfiguration;
            titleTextBox.LostFocus += SaveMenuConfiguration;
            titleTextBox.Closed += SaveMenuConfiguration;
            // A handler on the Closing event runs next to the OnClosing override below; it does
            // the save and unsubscribes, while the override handles the session registration.
            Closing += OnClosing;
            menuContentTreeView.SelectionChanged += MenuContentTreeViewOnSelectionChanged;

            // The drop mark is drawn as a thin gray line to show where a dragged row would land.
            menuContentTreeView.AllowDrop = true;
            menuContentTreeView.DragDropMarkColor = Color.Gray;
            menuContentTreeView.DragDropMarkWidth = 1f;
            menuContentTreeView.ItemDrag += MenuContentTreeViewOnItemDrag;
            menuContentTreeView.DragOver += MenuContentTreeViewOnDragOver;
            menuContentTreeView.DragDrop += MenuContentTreeViewOnDragDrop;

            // The default node controls are replaced; the order of these Add calls sets the
            // left-to-right order inside each row: expand icon, state icon, text, warning icon,
            // edit/info button, open button.
            menuContentTreeView.NodeControls.Clear();
            menuContentTreeView.NodeControls.Add(new ExpandedNodeStateIcon());
            menuContentTreeView.NodeControls.Add(new MenuContentNodeStateIcon());
            menuContentTreeView.NodeControls.Add(new MenuTextNodeControl { DataPropertyName = "Text", EditEnabled = false, LeftMargin = 5 });
            menuContentTreeView.NodeControls.Add(new MenuWarningIconControl { LeftMargin = 5 });
            // The edit or info button sits 70 pixels right of the warning icon; its click
            // dispatches on node type in MenuWorkflowItemIconControlOnNodeClick.
            var menuWorkflowItemIconControl = new MenuNodeButtonControl { LeftMargin = 70 };
            menuWorkflowItemIconControl.NodeClick += MenuWorkflowItemIconControlOnNodeClick;
            menuContentTreeView.NodeControls.Add(menuWorkflowItemIconControl);
            // The open button's click asks the presenter to open the node's server object.
            var menuWorkflowItemOpenControl = new MenuNodeOpenButtonControl { LeftMargin = 5 };
            menuWorkflowItemOpenControl.NodeClick += MenuWorkflowItemOpenControlOnNodeClick;
            menuContentTreeView.NodeControls.Add(menuWorkflowItemOpenControl);
            
            // The button controls draw only for the hovered node, so the tree is repainted on each
            // hover change.
            menuContentTreeView.MouseHoverNodeChanged += (sender, args) =>
            {
                menuWorkflowItemOpenControl.HoverNode = args?.Node;
                menuWorkflowItemIconControl.HoverNode = args?.Node;
                menuContentTreeView.Invalidate();
            };

            // Tooltips are shown per node; UpdateWarnings asks the presenter to refresh them on
            // workflow items.
            menuContentTreeView.ShowNodeToolTips = true;

            titleLabel.Select();

            // One package configuration presenter is shared by both services so they work from the
            // same package configuration.
            var applicationPackageConfigurationPresenter = new ApplicationPackageConfigurationPresenter();
            userRolesService = new RolesService(progressService, applicationPackageConfigurationPresenter);
            // Feature flags are read once, when the tab is built.
            applicationPackageService = new ApplicationPackageService(progressService, applicationPackageConfigurationPresenter, FeatureSet.Local.GetFeatureFlags());
        }

        /// <summary>
        /// The trailing asterisk on the tab text is the only record of unsaved changes, so SetDirty
        /// and IsDirty must stay in step.
        /// </summary>
        bool IsDirty => TabText.EndsWith("*");

        /// <summary>
        /// Sets the tab icon and registers with the session handler once the form loads.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            
            if (!DesignMode)
            {
                // Skipped in the designer because the image manager and session exist only at run
                // time.
                Icon = Icon.FromHandle(((Bitmap) ImageManager.GetImageBySize("admin-menu-config", 16)).GetHicon());
                ShowIcon = true;

                // Paired with the unregister in the OnClosing override, so the session handler
                // holds this tab only while it is open.
                SessionHandler.Current.RegisterSessionDependentObject(this);
            }
        }

        /// <summary>
        /// base.OnClosing raises the Closing event first, so the saving handler below runs while
        /// the tab is still registered, and only then is it unregistered.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            SessionHandler.Current.UnregisterSessionDependentObject(this);
        }

        /// <summary>
        /// Dereferences mainPresenter and casts Tag to a Guid, so closing a tab that never received
        /// a session or menu id throws here when the tab is dirty.
        /// </summary>
        private void OnClosing(object sender, CancelEventArgs cancelEventArgs)
        {
            // Saves on close only when dirty and the menu is still attached in the presenter, so a
            // menu removed elsewhere is not written back.
            if (IsDirty && mainPresenter.IsMenuAttached((Guid) Tag))
            {
                // Goes through the same guarded save as the title events; the sender is passed on
                // unchanged.
                SaveMenuConfiguration(sender, EventArgs.Empty);
            }

            // Unhooks the handlers so a late LostFocus or drag event cannot reach the presenter
            // after the tab closes.
            titleTextBox.LostFocus -= SaveMenuConfiguration;
            // Removing itself stops a second close from running the save again.
            Closing -= OnClosing;
            menuContentTreeView.SelectionChanged -= MenuContentTreeViewOnSelectionChanged;
            menuContentTreeView.ItemDrag -= MenuContentTreeViewOnItemDrag;
            menuContentTreeView.DragOver -= MenuContentTreeViewOnDragOver;
            menuContentTreeView.DragDrop -= MenuContentTreeViewOnDragDrop;
        }

        /// <summary>
        /// Chooses the presenter move for the current drop position and returns its task, so
        /// DragDrop can show progress and wait for it.
        /// </summary>
        private Task MoveNode()
        {
            // Categories and all other nodes follow separate rule sets, matching the two branches
            // of DragOver.
            var dragCategoryNode = this.dragNode as MenuCategoryNode;
            var dropPosition = menuContentTreeView.DropPosition;

            if (dragCategoryNode != null)
            {
                // Checked before IsAfterLastRootItemNode; a drop after a category satisfies this
                // test and is handled as a move next to that category.
                if (IsNextToCategory())
                {
                    // The last argument is true for a drop Before the target and false for After,
                    // for example dropping category B before category A passes A and true.
                    return mainPresenter.MoveCategoryNextToCategory(dragCategoryNode, dropPosition.Node?.Tag as MenuCategoryNode, dropPosition.Position == NodePosition.Before);
                }

                // Dropping a category after the last root item moves it to the first category
                // slot, because root items are listed above the categories.
                if (IsAfterLastRootItemNode())
                {
                    return mainPresenter.MoveCategoryToFirst(dragCategoryNode);
                }
            }
            else
            {
                // Checked before IsNextToItemNode, since a position beside a category node fails
                // that test and falls through to IsBeforeFirstCategory.
                if (IsInCategory())
                {
                    // The target category comes from the node under the drop mark.
                    return mainPresenter.MoveItemToCategory(dragNode, dropPosition.Node?.Tag as MenuCategoryNode);
                }

                if (IsNextToItemNode())
                {
                    // The drop node is not null-checked here because DragDrop returns before
                    // MoveNode when it is null.
                    return mainPresenter.MoveItemNextToItem(dragNode, dropPosition.Node.Tag as Node, dropPosition.Position == NodePosition.Before);
                }

                // Dropping just above the first category means placing the item among root items,
                // below any existing ones.
                if (IsBeforeFirstCategory())
                {
                    return mainPresenter.MoveItemToRootAsync(dragNode);
                }
            }

            // Reached only when a drop passes none of the checks above; DragOver sets Effect to
            // None for those positions and DragDrop returns early on None, so a new drop rule must
            // be added both here and in DragOver.
            throw new NotImplementedException("Missing drag and drop combination");
        }

        /// <summary>
        /// Reloads the presenter's content with the progress indicator; unlike UpdateContent it
        /// does not refresh warnings afterwards.
        /// </summary>
        internal async Task ReloadServerContent()
        {
            await progressService.ExecuteWithProgress(mainPresenter.ReloadAndUpdateContentAsync());
        }

        /// <summary>
        /// True only for a drop Before the category that comes first in the whole tree.
        /// </summary>
        private bool IsBeforeFirstCategory()
        {
            return menuContentTreeView.DropPosition.Position == NodePosition.Before &&
                   IsFirstCategoryNode(menuContentTreeView.DropPosition.Node?.Tag as MenuCategoryNode);
        }

        private bool IsNextToItemNode()
        {
            // True for Before or After any non-category node, including nodes nested in a
            // category; a null drop node also counts here, which is why DragDrop returns on a null
            // drop node first.
            return (menuContentTreeView.DropPosition.Node?.Tag is MenuCategoryNode) == false && menuContentTreeView.DropPosition.Position != NodePosition.Inside;
        }

        /// <summary>
        /// True only for a drop Inside a category row; other node types cannot receive Inside
        /// drops.
        /// </summary>
        private bool IsInCategory()
        {
            return (menuContentTreeView.DropPosition.Node?.Tag is MenuCategoryNode) && menuContentTreeView.DropPosition.Position == NodePosition.Inside;
        }

        /// <summary>
        /// True only for a drop After the bottom root item, as chosen by IsLastRootNode.
        /// </summary>
        private bool IsAfterLastRootItemNode()
        {
            return menuContentTreeView.DropPosition.Position == NodePosition.After &&
                   IsLastRootNode(menuContentTreeView.DropPosition.Node?.Tag as Node);
        }

        /// <summary>
        /// Any Before or After drop on a category row counts, whatever that category's position in
        /// the list.
        /// </summary>
        private bool IsNextToCategory()
        {
            return (menuContentTreeView.DropPosition.Position != NodePosition.Inside) && (menuContentTreeView.DropPosition.Node?.Tag is MenuCategoryNode);
        }

        /// <summary>
        /// Categories never count as the last root item, so a category target always returns false
        /// here.
        /// </summary>
        private bool IsLastRootNode(Node node)
        {
            if (node is MenuCategoryNode)
                return false;
            
            // Only level 1 nodes count as root; the last categorized node among them is the bottom
            // root item, and with none it is null, so a null node would match.
            var last = menuContentTreeView.AllNodes
                .Where(n => n.Level == 1)
                .Select(n => (n?.Tag as Node))
                .LastOrDefault(n => n is CategorizedIdentifiableTreeNode);
            
            // Example: if level 1 holds items X and Y, both categorized tree nodes, followed by
            // category K, last is Y and only a drop After Y passes.
            return node == last;
        }

        /// <summary>
        /// A null category, such as a drop on a non-category row, returns false straight away.
        /// </summary>
        private bool IsFirstCategoryNode(MenuCategoryNode menuCategoryNode)
        {
            if (menuCategoryNode is null)
                return false;
            
            // AllNodes is walked in tree order, so the first MenuCategoryNode found is the
            // top-most category.
            var first = menuContentTreeView.AllNodes
                .Select(n => n.Tag as Node)
                .OfType<MenuCategoryNode>()
                .FirstOrDefault();
            
            // Compares against the first category anywhere in AllNodes; with no categories, first
            // is null and the result is false.
            return first is not null && first == menuCategoryNode;
        }

        /// <summary>
        /// Collects every workflow item node at any depth and has the presenter refresh their
        /// tooltips with the progress indicator shown.
        /// </summary>
        private async Task UpdateWarnings()
        {
            var workflowItemNodes = menuContentTreeView.AllNodes
                .Select(n => n.Tag)
                .OfType<MenuWorkflowItemNode>();

            await progressService
                .ExecuteWithProgress(mainPresenter.UpdateTooltipAsync(workflowItemNodes));
        }

        #region Add

        /// <summary>
        /// Builds the add button's drop-down with three entries wired to the same handlers as the
        /// context menu's add entries.
        /// </summary>
        private void CreateAddMenu()
        {
            addButton.SplitMenu = new ContextMenu();

            var addCategory = new MenuItem("Category");
            addCategory.Click += AddMenuCategory;
            addButton.SplitMenu.MenuItems.Add(addCategory);

            var addWorkflowMenuItem = new MenuItem("Workflow Item");
            addWorkflowMenuItem.Click += AddWorkflowMenuItemOnClick;
            addButton.SplitMenu.MenuItems.Add(addWorkflowMenuItem);

            var addInboxConfigItem = new MenuItem("Inbox");
            addInboxConfigItem.Click += AddInboxConfigItemOnClick;
            addButton.SplitMenu.MenuItems.Add(addInboxConfigItem);
        }
        
        /// <summary>
        /// The selected node, or null when no IdentifiableTreeNode is selected, is passed to the
        /// presenter as the reference point for the new inbox.
        /// </summary>
        private async void AddInboxConfigItemOnClick(object sender, EventArgs eventArgs)
        {
            var selectedItemIdentifier = menuContentTreeView.SelectedNode?.Tag as IdentifiableTreeNode;
            
            await progressService.ExecuteWithProgress(mainPresenter.AddInboxToMenu(selectedItemIdentifier));
        }
        
        /// <summary>
        /// Opens a non-modal picker; the method returns before anything is picked, and the add
        /// happens in the Pick handler.
        /// </summary>
        private void AddWorkflowMenuItemOnClick(object sender, EventArgs eventArgs)
        {
            var selectedItemIdentifier = menuContentTreeView.SelectedNode?.Tag as IdentifiableTreeNode;
            var pickForm = new ServerContentPickForm { ExcludeVersion = true, ExcludeSeeded = true };
            // Anchors the picker at the right edge of the add button, 7 pixels in, vertically
            // centred.
            var screenPoint = panel1.PointToScreen(new Point(addButton.Location.X + addButton.Width - 7, addButton.Location.Y + (addButton.Height / 2)));
            pickForm.AnchorPoint = screenPoint;
            // Pick may be raised off the UI thread, so the menu lookup and add run through Invoke.
            pickForm.Pick += objectIdentifier => Invoke(new Action(async () =>
            {
                // Tag is unset before a menu is bound, in which case Guid.Empty is looked up.
                var menuId = Tag != null ? (Guid)Tag : Guid.Empty;
                // A null menu makes objectInExternalPackage false, so the object is then added as
                // belonging to the package.
                SharedFlowMenuConfiguration menu = await mainPresenter.GetMenuConfiguration(menuId);
                // The package check uses the menu's ApplicationPackageId and the picked object's
                // identifier.
                var objectInExternalPackage = menu != null && applicationPackageService.IsObjectExternalToPackageMenu(menu.ApplicationPackageId, objectIdentifier);
                await mainPresenter.AddObjectToMenuAsync(objectIdentifier, selectedItemIdentifier, objectInExternalPackage);
                // The picker closes after the first successful add, so each open adds at most one
                // object.
                pickForm.Close();
            }));
            pickForm.Show();
        }

        /// <summary>
        /// Not wrapped in the progress indicator, unlike most other presenter calls here.
        /// </summary>
        private async void AddMenuCategory(object sender, EventArgs eventArgs)
        {
            await mainPresenter.AddMenuCategoryAsync();
        }

        #endregion Add

        /// <summary>
        /// Saves the whole menu configuration through the presenter, then resets the tab text and
        /// clears the dirty mark.
        /// </summary>
        private async void SaveMenuConfiguration(object sender, EventArgs eventArgs)
        {
            // Leave, LostFocus and Closed all call this, so the dirty check stops one edit from
            // being saved several times.
            if (!IsDirty || isSaving) return;

            // An empty title is replaced with "Menu" before saving so the stored title is never
            // blank.
            if (titleTextBox.IsTranslationBoxTextEmpty())
            {
                titleTextBox.BindTranslationBoxText("Menu");
            }

            // Set only after the early return, so a rejected call never leaves isSaving stuck at
            // true.
            isSaving = true;
            try
            {
                // The presenter saves and reloads; the primary language code is passed for that
                // reload.
                await progressService.ExecuteWithProgress(
                    mainPresenter.SaveCurrentMenuConfigWithReloadAsync(UserSettings.Instance.PrimaryLanguageCode));
            }
            finally
            {
                isSaving = false;
            }
            // The dirty flag is cleared only after the save completes; if the save throws, the
            // asterisk stays and a later save retries.
            TabText = titleTextBox.IsTranslationBoxTextEmpty()
                      ? "Menu"
                      : mainPresenter.GetMenuName();
            SetDirty(false);
            // Side panels are told only after the tab text and dirty mark are updated.
            UpdateSidePanels?.Invoke(this, EventArgs.Empty);
        }
        
        /// <summary>
        /// A floating window gets its own taskbar entry; docked tabs do not.
        /// </summary>
        private void FlowServerContentDockable_DockStateChanged(object sender, EventArgs e)
        {
            ShowInTaskbar = DockState == DockState.Float;
        }

        /// <summary>
        /// Idempotent: marking dirty twice adds one asterisk, and clearing uses TrimEnd, so
        /// "Menu**" becomes "Menu".
        /// </summary>
        private void SetDirty(bool dirty)
        {
            if (dirty && !TabText.EndsWith("*"))
            {
                TabText = TabText + "*";
            }

            if (!dirty && TabText.EndsWith("*"))
            {
                TabText = TabText.TrimEnd('*');
            }
        }
        
        /// <summary>
        /// languageCodes must be set before UpdateView runs, since binding the title with bindTitle
        /// true reads them.
        /// </summary>
        public void BindConfiguration(SharedFlowMenuConfiguration sharedFlowMenuConfiguration, IEnumerable<SharedLanguage> languages)
        {
            Invoke(new Action(() =>
            {
                languageCodes = languages.Select(x => x.Code);

                UpdateView(sharedFlowMenuConfiguration, true);
            }));
        }

        /// <summary>
        /// Always resets TabText to the stored name, which drops any asterisk; priority and title
        /// are bound only when bindTitle is true.
        /// </summary>
        public void UpdateView(SharedFlowMenuConfiguration sharedFlowMenuConfiguration, bool bindTitle)
        {
            Invoke(new Action(() =>
            {
                TabText = sharedFlowMenuConfiguration.Name;
                if (bindTitle)
                {
                    // Priority is stored 1 to 10 and the combo index is 0 to 9; a stored 3 selects
                    // index 2, and 0 or less selects index 0.
                    prioComboBox.SelectedIndex = sharedFlowMenuConfiguration.Priority > 0
                        ? sharedFlowMenuConfiguration.Priority - 1
                        : 0;
                    // Binds the title box two-way to a localized copy of the stored title with an
                    // empty variable collection and scripting environment, editing in the primary
                    // language.
                    titleTextBox.BindTwoWay(languageCodes, new DesignerLocalizedString(sharedFlowMenuConfiguration.Title),
                        new ElbeRix.Flow.Engine.Model.Variables.WorkflowVariableCollection(),
                        global::Engine.Scripting2.EmptyEnvironment<global::Engine.Scripting2.IModule<global::Engine.Scripting2.Typing.Symbol>>.Instance, UserSettings.Instance.PrimaryLanguageCode, true);
                    // This handler is added each time UpdateView binds the title, so a second bind
                    // with bindTitle set adds a second subscriber.
                    titleTextBox.TextChanged += (sender, s) =>
                    {
                        // Only marks dirty when the presenter reports the title actually changed.
                        if (mainPresenter.UpdateTitle(s.LanguageCode, s.Text))
                        {
                            SetDirty(true);
                        }
                    };
                }
            }));
        }

        /// <summary>
        /// Replaces the whole tree model at once; selection is not restored here, so callers that
        /// need it call MakeVisibleAndSelected afterwards.
        /// </summary>
        public void BindWorkflowItems(MenuContentModel model)
        {
            // Before the handle exists Invoke would throw, so a model that arrives this early is
            // dropped.
            if (IsHandleCreated)
            {
                Invoke(new Action(() =>
                {
                    // Locks on the tree control while the model is swapped.
                    lock (menuContentTreeView)
                    {
                        if (menuContentTreeView is not null)
                        {
                            menuContentTreeView.Model = model;
                        }
                    }
                }));
            }
        }
        
        /// <summary>
        /// Disables both the tree and the add button together, marshalled onto the UI thread.
        /// </summary>
        public void DisableItemsControl()
        {
            Invoke(new Action(() =>
            {
                menuContentTreeView.Enabled = false;
                addButton.Enabled = false;
            }));
        }
        
        /// <summary>
        /// Re-enables the same two controls that DisableItemsControl turns off.
        /// </summary>
        public void EnableItemsControl()
        {
            Invoke(new Action(() =>
            {
                menuContentTreeView.Enabled = true;
                addButton.Enabled = true;
            }));
        }
        
        /// <summary>
        /// Warnings are refreshed after the reload so they are computed on the reloaded tree's
        /// nodes.
        /// </summary>
        public async Task UpdateContent()
        {
            await progressService.ExecuteWithProgress(mainPresenter.ReloadAndUpdateContentAsync());
            await UpdateWarnings();
        }
        
        /// <summary>
        /// Takes the name straight from the presenter, which also drops any asterisk.
        /// </summary>
        public void UpdateTexts()
        {
            TabText = mainPresenter.GetMenuName();
        }

        /// <summary>
        /// Starts a move drag with the left button only; other buttons do nothing here.
        /// </summary>
        private void MenuContentTreeViewOnItemDrag(object sender, ItemDragEventArgs itemDragEventArgs)
        {
            if (itemDragEventArgs.Button == MouseButtons.Left)
            {
                // The tree supplies the dragged rows as a TreeNodeAdv array; anything else or an
                // empty array cancels the drag.
                var item = itemDragEventArgs.Item as TreeNodeAdv[];
                if (item == null || item.Length == 0) return;
                // Only the first dragged node is used; multi-selection drags move just that one.
                dragNode = new List<TreeNodeAdv>(item).Select(n => n.Tag as Node).First();
                // Only Move is offered, so DragOver can answer only Move or None.
                menuContentTreeView.DoDragDrop(item, DragDropEffects.Move);
            }
        }

        /// <summary>
        /// Categories and inboxes open their editors, workflow items open the read-only role view;
        /// other node types skip straight to reselection.
        /// </summary>
        private async void MenuWorkflowItemIconControlOnNodeClick(object sender, IdentifiableTreeNode identifiableTreeNode)
        {
            // After editing or showing info, the node is reselected because saving may reload the
            // tree.
            if (identifiableTreeNode is MenuCategoryNode)
                await EditCategoryNode((MenuCategoryNode)identifiableTreeNode);
            else if (identifiableTreeNode is MenuInboxConfigItemNode)
                await EditInboxNode((MenuInboxConfigItemNode)identifiableTreeNode);
            else if (identifiableTreeNode is MenuWorkflowItemNode)
                await ShowWorkflowInfo((MenuWorkflowItemNode)identifiableTreeNode);

            
            MakeVisibleAndSelected(identifiableTreeNode);
        }

        /// <summary>
        /// Enables delete and the move buttons from the current selection; the context menu copies
        /// these states on right-click.
        /// </summary>
        private void MenuContentTreeViewOnSelectionChanged(object sender, EventArgs eventArgs)
        {
            // Only IdentifiableTreeNode rows can be deleted or moved.
            bool deleteButtonEnabled = menuContentTreeView.SelectedNode?.Tag is IdentifiableTreeNode;
            deleteButton.Enabled = deleteButtonEnabled;
            // Move buttons depend on the presenter's position rules and need a selected
            // IdentifiableTreeNode.
            moveDownButton.Enabled = deleteButtonEnabled && mainPresenter.NodeCanMoveDown(menuContentTreeView.SelectedNode?.Tag as IdentifiableTreeNode);
            moveUpButton.Enabled = deleteButtonEnabled && mainPresenter.NodeCanMoveUp(menuContentTreeView.SelectedNode?.Tag as IdentifiableTreeNode);
        }

        /// <summary>
        /// Must accept exactly the positions MoveNode handles: categories may land beside a
        /// category or after the last root item, other nodes inside a category, beside a
        /// non-category or before the first category.
        /// </summary>
        private void MenuContentTreeViewOnDragOver(object sender, DragEventArgs e)
        {
            // Categories accept only two drop positions; other nodes accept three, matching the
            // two branches of MoveNode.
            if (dragNode is MenuCategoryNode)
            {
                e.Effect = (IsNextToCategory() || IsAfterLastRootItemNode()) ? DragDropEffects.Move : DragDropEffects.None;
            }
            else
            {
                e.Effect = (IsInCategory() || IsNextToItemNode() || IsBeforeFirstCategory()) ? DragDropEffects.Move : DragDropEffects.None;
            }
        }

        /// <summary>
        /// The clicked node comes from the button control, while the gate checks the tree's current
        /// selection.
        /// </summary>
        private void MenuWorkflowItemOpenControlOnNodeClick(object sender, IdentifiableTreeNode e)
        {
            // Opens only when a row is selected, not merely hovered.
            if (menuContentTreeView.SelectedNode?.Tag != null)
            {
                // The open task is not awaited; the handler returns at once.
                mainPresenter?.TryOpenNodeAsync(e);
            }
        }

        /// <summary>
        /// Runs the move with the progress indicator and then restores the selection to the moved
        /// node.
        /// </summary>
        private async void MenuContentTreeViewOnDragDrop(object sender, DragEventArgs e)
        {
            // The drop position is read from the tree, not from the drag data, so a drop with no
            // target node or rejected by DragOver is ignored.
            if (dragNode == null || e.Effect == DragDropEffects.None || menuContentTreeView.DropPosition.Node == null) return;
            // Awaited, so reselection sees the tree as it is after the move.
            await progressService.ExecuteWithProgress(MoveNode());
            // Node objects are matched by Identifier after the move, because the presenter may
            // rebuild the model and replace the tree nodes.
            MakeVisibleAndSelected(dragNode as IdentifiableTreeNode);
            // Cleared so a later DragOver from another source does not reuse the old node.
            dragNode = null;
        }

        /// <summary>
        /// Removes the selected node through the presenter; no reselection follows, since the node
        /// is gone.
        /// </summary>
        private async void DeleteButton_Click(object sender, EventArgs e)
        {
            var selectedNode = menuContentTreeView.SelectedNode?.Tag as IdentifiableTreeNode;

            if (selectedNode != null)
            {
                await progressService.ExecuteWithProgress(mainPresenter.RemoveMenuContentNodeAsync(selectedNode));
            }
        }

        /// <summary>
        /// Moves the selected node up one place, then finds it again by Identifier and reselects
        /// it.
        /// </summary>
        private async void MoveUpButton_Click(object sender, EventArgs e)
        {
            var selectedNode = menuContentTreeView.SelectedNode?.Tag as IdentifiableTreeNode;

            if (selectedNode != null)
            {
                await progressService.ExecuteWithProgress(mainPresenter.MoveUpMenuContentNodeAsync(selectedNode));
                MakeVisibleAndSelected(selectedNode);
            }
        }

        /// <summary>
        /// Same as MoveUpButton_Click, moving down instead.
        /// </summary>
        private async void MoveDownButton_Click(object sender, EventArgs e)
        {
            var selectedNode = menuContentTreeView.SelectedNode?.Tag as IdentifiableTreeNode;

            if (selectedNode != null)
            {
                await progressService.ExecuteWithProgress(mainPresenter.MoveDownMenuContentNodeAsync(selectedNode));
                MakeVisibleAndSelected(selectedNode);
            }
        }

        /// <summary>
        /// Opens the role tree for the menu's package with the current role access checked, and
        /// saves the explicit roles when the dialog returns OK.
        /// </summary>
        private async void EditRoles_Click(object sender, EventArgs e)
        {
            var menuId = Tag != null ? (Guid)Tag : Guid.Empty;
            // A menu id that the presenter cannot resolve ends the method without showing a
            // dialog.
            var menu = await mainPresenter.GetMenuConfiguration(menuId);
            if (menu == null)
            {
                return;
            }
            // Missing role domains fall back to an empty list so the dialog still opens with no
            // roles.
            var roleDomains = await userRolesService?.GetSharedRoleDomainsForMenu(menu.ApplicationPackageId)
                ?? new List<SharedRoleDomain>();
            // Role trees from every domain are merged into one sequence so inherited and explicit
            // roles can be worked out across all of them.
            var roles = roleDomains.SelectMany(x => x.RoleTrees);
            // Falls back to an empty role list when no roles are stored.
            var selectedRoles = mainPresenter?.GetSelectedRoles(menuId) ?? new List<string>().AsEnumerable();

            // Expands the saved roles to their inherited roles so the tree shows every role that
            // has access, not just the explicit ones.
            var checkedRoles = roles.SelectMany(x => x.GetInheritedRoles(selectedRoles));
            // Roles without a Path cannot be matched by path and are left out.
            var selectedRoles_ = (checkedRoles != null && checkedRoles.Count() > 0)
                        ? checkedRoles.Where(x => x.Path != null)
                        : new List<SharedRole>().AsEnumerable();
            // The model comes from the domains with the checked roles marked, each node's check
            // state comes from IsNodeChecked, and the inheritance function comes from the roles
            // service.
            var form = new TreeSelectorForm( 
                    userRolesService.GetTreeModel(roleDomains, selectedRoles_),
                    n => IsNodeChecked(n, checkedRoles),
                    userRolesService.GetInheritChildrenFromRoleTreeFunction())
            {
                StartPosition = FormStartPosition.CenterParent,
                Text = "Roles"
            };

            if (form != null && form.ShowDialog() == DialogResult.OK)
            {
                // Only checked nodes whose model is a SharedRole with a Path are kept, matching
                // the path-based comparisons used when the dialog was built.
                var checkedRolesAfterSaving = form.GetChecked()
                            .Where(n => n.Model is SharedRole)
                            .Select(n => n.Model as SharedRole)
                            .Where(n => n.Path != null);
                // Turns the checked set back into explicit roles per tree before saving, so
                // inherited roles are not stored as explicit ones.
                var explicitRoles_ = roles.SelectMany(t => t.GetExplicitRoles(checkedRolesAfterSaving));
                // Saves the explicit roles for this menu id with the progress indicator shown.
                await progressService.ExecuteWithProgress(mainPresenter.SaveRoleSelectionAsync(menuId, explicitRoles_));
                // Role access changes the warnings on workflow items, so they are recomputed and
                // the tree repainted.
                await UpdateWarnings();
                menuContentTreeView.Invalidate();
            }
        }

        /// <summary>
        /// Shows which roles can see the menu and which of them can start the given workflow item;
        /// nothing is saved from this dialog.
        /// </summary>
        private async Task ShowWorkflowInfo(MenuWorkflowItemNode identifiableTreeNode)
        {
            var menuId = Tag != null ? (Guid)Tag : Guid.Empty;
            var menu = await mainPresenter.GetMenuConfiguration(menuId);
            if (menu == null)
            {
                return;
            }
            // Here the roles service is used without a null-conditional, unlike EditRoles_Click.
            var roleDomains = await userRolesService.GetSharedRoleDomainsForMenu(menu.ApplicationPackageId) ?? new List<SharedRoleDomain>();
            var roles = roleDomains.SelectMany(x => x.RoleTrees);
            var selectedRoles = mainPresenter.GetSelectedRoles(menuId);
            // Start roles are taken from the workflow item itself, separate from the menu-level
            // role selection.
            var sharedStartRoles = mainPresenter.GetWorkflowItemStartRoles(menuId, identifiableTreeNode);

            // Roles that inherit start rights are highlighted; when the item has no swimlanes
            // every role counts as able to start it.
            var rolesWithStartAccess = (roles != null) ? roles.SelectMany(x => x.GetInheritedRoles(sharedStartRoles)) : null;
            if (rolesWithStartAccess == null)
            {
                rolesWithStartAccess = new List<SharedRole>().AsEnumerable();
            }
            // Roles with menu access after inheritance; these are the checked rows in the dialog.
            var menuAccessRoles = (roles != null) ? roles.SelectMany(x => x.GetInheritedRoles(selectedRoles)) : null;
            // When true, the highlight test marks every SharedRole row regardless of
            // rolesWithStartAccess.
            var canBeStartedByEveryone = mainPresenter.WorkflowItemIsMissingSwimlanes(menuId, identifiableTreeNode);
            // Read-only view: opened without handling its result, so nothing is saved from this
            // dialog.
            var form = new TreeSelectorForm(
                userRolesService.GetTreeModel(roleDomains, menuAccessRoles),
                n => (n.Model is SharedRole && menuAccessRoles.Where(x => n.Model != null).Any(cr => cr.Path == ((SharedRole)n.Model).Path)) ? CheckState.Checked : CheckState.Unchecked,
                userRolesService.GetInheritChildrenFromRoleTreeFunction(),
                node => node.Model != null && node.Model is SharedRole && (canBeStartedByEveryone || rolesWithStartAccess.Any(x => (x.Path != null) && (x.Path.Equals((node?.Model as SharedRole)?.Path)))),
                false
                )
            {
                StartPosition = FormStartPosition.CenterParent,
                Text = "Role access"
            };

            if (form != null)
            {
                // The dialog result is ignored; closing it only returns to the reselection step in
                // the caller.
                form.ShowDialog();
            }
        }

        /// <summary>
        /// Gives Checked for a SharedRole row whose Path matches any role in checkedRoles, and
        /// Unchecked for any other row, including rows that hold no SharedRole.
        /// </summary>
        private static CheckState IsNodeChecked(TreeNode n, IEnumerable<SharedRole> checkedRoles)
        {
            // Roles are compared by Path, so two role objects with equal paths count as the same
            // role.
            return (n.Model is SharedRole && checkedRoles.Any(cr => cr.Path == (n.Model as SharedRole)?.Path)) ? CheckState.Checked : CheckState.Unchecked;
        }

        /// <summary>
        /// Reuses the node-click dispatch for the selected row, so the context menu acts the same
        /// as the row's button.
        /// </summary>
        private void EditInfoItem_Click(object sender, EventArgs e)
        {
            MenuWorkflowItemIconControlOnNodeClick(this, menuContentTreeView.SelectedNode?.Tag as IdentifiableTreeNode);
        }

        /// <summary>
        /// Also raised when UpdateView changes SelectedIndex from the stored priority, which sends
        /// that priority back through the presenter.
        /// </summary>
        private async void PrioComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 0 to 9 is converted back to priority 1 to 10.
            await progressService.ExecuteWithProgress(mainPresenter.SetPriorityAsync(prioComboBox.SelectedIndex + 1));
        }

        /// <summary>
        /// Selects a row by its node's Identifier instead of by object reference, so it still works
        /// once the model has been rebuilt.
        /// </summary>
        private void MakeVisibleAndSelected(IdentifiableTreeNode selectedNode)
        {
            // Searches by Identifier; if the node is gone after a reload, nothing is selected.
            var newNode = menuContentTreeView.AllNodes.FirstOrDefault(x =>
                x.Tag is IdentifiableTreeNode &&
                (x.Tag as IdentifiableTreeNode).Identifier.Equals(selectedNode.Identifier));

            // Expands and scrolls to the row before selecting it, so the selection is visible.
            if (newNode is not null)
            {
                menuContentTreeView.EnsureVisible(newNode);
                menuContentTreeView.SelectedNode = newNode;
                // Setting SelectedNode alone may not mark the row selected, so IsSelected is set
                // as well before repainting.
                menuContentTreeView.SelectedNode.IsSelected = true;
                menuContentTreeView.Invalidate();
            }

        }

        /// <summary>
        /// The editor is disposed when the method ends, after both the dialog and the awaited save
        /// are done.
        /// </summary>
        private async Task EditInboxNode(MenuInboxConfigItemNode selectedNode)
        {
            using MenuInboxEditorForm editor = new MenuInboxEditorForm();

            // Awaited before ShowDialog so the editor is filled with the inbox's current data from
            // the presenter.
            await editor.Bind(languageCodes, UserSettings.Instance.PrimaryLanguageCode, mainPresenter, selectedNode.Identifier);

            if (editor.ShowDialog() == DialogResult.OK)
            {
                // Tag is cast to the menu Guid and throws if it is unset.
                await progressService.ExecuteWithProgress(mainPresenter.SaveInboxAsync((Guid)Tag, selectedNode.Identifier, editor.Items, editor.Title, editor.Description, editor.IconStringName, editor.BackgroundColorIndex));
            }
        }

        /// <summary>
        /// Same flow as EditInboxNode, but the title is loaded synchronously and only the category
        /// title is saved.
        /// </summary>
        private async Task EditCategoryNode(MenuCategoryNode selectedNode)
        {
            using MenuCategoryEditorForm editor = new MenuCategoryEditorForm();

            // Gives the editor window its own folder icon at 16 pixels.
            editor.Icon = Icon.FromHandle(((Bitmap)ImageManager.GetImageBySize("folder-open", 16)).GetHicon());
            editor.Bind(mainPresenter.GetCategoryTitle(selectedNode.Identifier), languageCodes, UserSettings.Instance.PrimaryLanguageCode);

            if (editor.ShowDialog() == DialogResult.OK)
            {
                // Saved only on OK; cancelling leaves the category title unchanged.
                await progressService.ExecuteWithProgress(mainPresenter.SaveCategoryTitleAsync((Guid)Tag, selectedNode.Identifier, editor.CategoryTitle));
            }
        }

        /// <summary>
        /// Shows the context menu on right mouse-up only, after copying the button states computed
        /// in the selection handler.
        /// </summary>
        private void MenuContentTreeView_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right)
            {
                return;
            }

            // The context items copy the enabled state of their matching buttons instead of
            // recomputing the rules.
            removeItem.Enabled = deleteButton.Enabled;
            moveUpItem.Enabled = moveUpButton.Enabled;
            moveDownItem.Enabled = moveDownButton.Enabled;
            editInfoItem.Enabled = menuContentTreeView.SelectedNode != null;
            // Workflow items only show information, while categories and inboxes open an editor,
            // hence the two labels.
            editInfoItem.Text = menuContentTreeView.SelectedNode?.Tag is MenuWorkflowItemNode ? "Info" : "Edit";

            // Shown at the mouse position relative to the tree.
            contextMenu.Show(menuContentTreeView, e.Location);
        }

        /// <summary>
        /// async void: callers cannot await the load, so the tree can be empty or stale until both
        /// loads finish.
        /// </summary>
        public async void ProvideSession(AdminSession adminSession)
        {
            // A new presenter is created for each session provided.
            mainPresenter = new MenuConfigurationMainPresenter(this, adminSession);
            // Tag must already hold the menu Guid before a session is provided; the cast throws
            // otherwise.
            var menuId = (Guid)Tag;
            // ConfigureAwait(false) lets the rest of this method resume off the UI thread, so
            // later steps here must not touch controls directly.
            await mainPresenter.OnLoadConfigurationAsync(menuId, UserSettings.Instance.PrimaryLanguageCode).ConfigureAwait(false);
            // Content is loaded only after the configuration, so the tree is built for an
            // already-loaded menu.
            await mainPresenter.ReloadContentAsync();

            // Wired after both loads, so server-open events raised during loading are not
            // forwarded.
            mainPresenter.OpenServerObject += e =>
            {
                OpenServerObject?.Invoke(e);
            };
        }

        /// <summary>
        /// Closes the tab whenever the session ends; only a hard end skips the save in the closing
        /// handler.
        /// </summary>
        public void SessionEnded(bool hard)
        {
            if (hard)
            {
                // On a hard end, the closing handler is removed so no save is attempted against
                // the ending session.
                Closing -= OnClosing;
            }

            // On a soft end the closing handler still runs and may save a dirty menu.
            Close();
        }

        /// <summary>
        /// Always allows the session to unload; unsaved edits are handled in the closing handler.
        /// </summary>
        public bool TryUnloadSessionDependencies()
        {
            // Unsaved edits never block unloading.
            return true;
        }

        /// <summary>
        /// Returns true only when the user picks Yes.
        /// </summary>
        public bool ShowYesNo(string message, string caption)
        {
            return MessageBox.Show(message, caption, MessageBoxButtons.YesNo) == DialogResult.Yes;
        }

        /// <summary>
        /// Opens the visibility dialog for the menu in Tag and, on OK, passes both flags to the
        /// presenter.
        /// </summary>
        private void clientAccessButton_Click(object sender, EventArgs e)
        {
            // Fetched synchronously through GetMenuConfig, so the dialog opens only after the
            // configuration has loaded.
            using var form = new ClientAccessForm(GetMenuConfig((Guid)Tag));
            if (form.ShowDialog() == DialogResult.OK)
            {
                // The form's Show flags are negated before being passed: for example, ShowInPortal
                // true sends false as the first argument.
                mainPresenter.SaveMenuClientAccess(!form.ShowInPortal, !form.ShowInClient);
            }
        }

        /// <summary>
        /// Returns the presenter's configuration for the given id, waiting on the result.
        /// </summary>
        private SharedFlowMenuConfiguration GetMenuConfig(Guid menuId)
        {
            // Blocks the UI thread until the configuration is loaded; Task.Run keeps the await off
            // the UI context so Result does not deadlock on it.
            return Task.Run(() =>
            {
                return mainPresenter.GetMenuConfiguration(menuId);
            }).Result;
        }

        #region Designer

        /// <summary>
        /// Container that owns components such as the context menu strip; Dispose releases it.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label titleLabel;
        /// <summary>
        /// Localized title box; its text per language is bound in UpdateView and saved through
        /// SaveMenuConfiguration.
        /// </summary>
        private ElbeRix.Controls.Localization.LocalizedStringTextBox titleTextBox;
        private System.Windows.Forms.Button moveDownButton;
        private System.Windows.Forms.Button deleteButton;
        private System.Windows.Forms.Button moveUpButton;
        /// <summary>
        /// Split button whose drop-down is built in CreateAddMenu rather than in the designer.
        /// </summary>
        private wyDay.Controls.SplitButton addButton;
        /// <summary>
        /// Tree whose model is swapped in BindWorkflowItems and whose node controls are rebuilt in
        /// the constructor.
        /// </summary>
        private Aga.Controls.Tree.TreeViewAdv menuContentTreeView;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Button editRoles;
        /// <summary>
        /// Right-click menu shown from MenuContentTreeView_MouseUp; its items reuse the button and
        /// add handlers.
        /// </summary>
        private System.Windows.Forms.ContextMenuStrip contextMenu;
        private System.Windows.Forms.ToolStripMenuItem addCategoryItem;
        private System.Windows.Forms.ToolStripMenuItem addWorkflowItemItem;
        private System.Windows.Forms.ToolStripMenuItem addInboxItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem removeItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem moveUpItem;
        private System.Windows.Forms.ToolStripMenuItem moveDownItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem editInfoItem;
        /// <summary>
        /// Holds "1" to "10", so index n maps to priority n+1.
        /// </summary>
        private System.Windows.Forms.ComboBox prioComboBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button clientAccessButton;

        /// <summary>
        /// Disposes the component container before the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and lays out the controls and wires the designer-set handlers; layout is
        /// suspended while properties are set and resumed at the end.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.titleLabel = new System.Windows.Forms.Label();
            this.titleTextBox = new ElbeRix.Controls.Localization.LocalizedStringTextBox();
            this.moveDownButton = new System.Windows.Forms.Button();
            this.deleteButton = new System.Windows.Forms.Button();
            this.moveUpButton = new System.Windows.Forms.Button();
            this.addButton = new wyDay.Controls.SplitButton();
            this.menuContentTreeView = new Aga.Controls.Tree.TreeViewAdv();
            this.panel1 = new System.Windows.Forms.Panel();
            this.clientAccessButton = new System.Windows.Forms.Button();
            this.prioComboBox = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.editRoles = new System.Windows.Forms.Button();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.addCategoryItem = new System.Windows.Forms.ToolStripMenuItem();
            this.addWorkflowItemItem = new System.Windows.Forms.ToolStripMenuItem();
            this.addInboxItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.removeItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.moveUpItem = new System.Windows.Forms.ToolStripMenuItem();
            this.moveDownItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.editInfoItem = new System.Windows.Forms.ToolStripMenuItem();
            this.panel1.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.contextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // titleLabel
            // 
            this.titleLabel.AutoSize = true;
            this.titleLabel.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.titleLabel.Location = new System.Drawing.Point(142, 0);
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.Size = new System.Drawing.Size(39, 21);
            this.titleLabel.TabIndex = 2;
            this.titleLabel.Text = "Title";
            // 
            // titleTextBox
            // 
            this.titleTextBox.BackColor = System.Drawing.Color.White;
            this.titleTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.titleTextBox.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.titleTextBox.Location = new System.Drawing.Point(145, 25);
            this.titleTextBox.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.titleTextBox.Name = "titleTextBox";
            this.titleTextBox.Size = new System.Drawing.Size(406, 27);
            this.titleTextBox.TabIndex = 10;
            // 
            // moveDownButton
            // 
            this.moveDownButton.Enabled = false;
            this.moveDownButton.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.moveDownButton.Image = global::ElbeRix.Flow.Designer.Properties.Resources.arrowdown;
            this.moveDownButton.Location = new System.Drawing.Point(523, 59);
            this.moveDownButton.Name = "moveDownButton";
            this.moveDownButton.Size = new System.Drawing.Size(28, 23);
            this.moveDownButton.TabIndex = 17;
            this.moveDownButton.UseVisualStyleBackColor = true;
            this.moveDownButton.Click += new System.EventHandler(this.MoveDownButton_Click);
            // 
            // deleteButton
            // 
            this.deleteButton.Enabled = false;
            this.deleteButton.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.deleteButton.Image = global::ElbeRix.Flow.Designer.Properties.Resources.minus;
            this.deleteButton.Location = new System.Drawing.Point(194, 59);
            this.deleteButton.Name = "deleteButton";
            this.deleteButton.Size = new System.Drawing.Size(24, 23);
            this.deleteButton.TabIndex = 19;
            this.deleteButton.UseVisualStyleBackColor = true;
            this.deleteButton.Click += new System.EventHandler(this.DeleteButton_Click);
            // 
            // moveUpButton
            // 
            this.moveUpButton.Enabled = false;
            this.moveUpButton.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.moveUpButton.Image = global::ElbeRix.Flow.Designer.Properties.Resources.arrowup;
            this.moveUpButton.Location = new System.Drawing.Point(489, 59);
            this.moveUpButton.Name = "moveUpButton";
            this.moveUpButton.Size = new System.Drawing.Size(28, 23);
            this.moveUpButton.TabIndex = 16;
            this.moveUpButton.UseVisualStyleBackColor = true;
            this.moveUpButton.Click += new System.EventHandler(this.MoveUpButton_Click);
            // 
            // addButton
            // 
            this.addButton.AutoSize = true;
            this.addButton.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.addButton.Image = global::ElbeRix.Flow.Designer.Properties.Resources.plus;
            this.addButton.Location = new System.Drawing.Point(146, 59);
            this.addButton.Name = "addButton";
            this.addButton.Size = new System.Drawing.Size(42, 23);
            this.addButton.TabIndex = 18;
            this.addButton.UseVisualStyleBackColor = true;
            // 
            // menuContentTreeView
            // 
            this.menuContentTreeView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.menuContentTreeView.BackColor = System.Drawing.SystemColors.Window;
            this.menuContentTreeView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.menuContentTreeView.ColumnHeaderHeight = 0;
            this.menuContentTreeView.Cursor = System.Windows.Forms.Cursors.Default;
            this.menuContentTreeView.DefaultToolTipProvider = null;
            this.menuContentTreeView.DragDropMarkColor = System.Drawing.Color.Black;
            this.menuContentTreeView.FullRowSelect = true;
            this.menuContentTreeView.FullRowSelectActiveColor = System.Drawing.Color.LightGray;
            this.menuContentTreeView.FullRowSelectInactiveColor = System.Drawing.Color.LightGray;
            this.menuContentTreeView.LineColor = System.Drawing.SystemColors.ControlDark;
            this.menuContentTreeView.Location = new System.Drawing.Point(146, 88);
            this.menuContentTreeView.Model = null;
            this.menuContentTreeView.Name = "menuContentTreeView";
            this.menuContentTreeView.NodeFilter = null;
            this.menuContentTreeView.RowHeight = 40;
            this.menuContentTreeView.SelectedNode = null;
            this.menuContentTreeView.ShowLines = false;
            this.menuContentTreeView.ShowPlusMinus = false;
            this.menuContentTreeView.Size = new System.Drawing.Size(405, 382);
            this.menuContentTreeView.TabIndex = 20;
            this.menuContentTreeView.Text = "menuContentTree";
            this.menuContentTreeView.MouseUp += new System.Windows.Forms.MouseEventHandler(this.MenuContentTreeView_MouseUp);
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.Controls.Add(this.clientAccessButton);
            this.panel1.Controls.Add(this.prioComboBox);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.editRoles);
            this.panel1.Controls.Add(this.titleLabel);
            this.panel1.Controls.Add(this.menuContentTreeView);
            this.panel1.Controls.Add(this.titleTextBox);
            this.panel1.Controls.Add(this.moveDownButton);
            this.panel1.Controls.Add(this.deleteButton);
            this.panel1.Controls.Add(this.moveUpButton);
            this.panel1.Controls.Add(this.addButton);
            this.panel1.Location = new System.Drawing.Point(53, 30);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(697, 502);
            this.panel1.TabIndex = 21;
            // 
            // clientAccessButton
            // 
            this.clientAccessButton.Location = new System.Drawing.Point(384, 476);
            this.clientAccessButton.Name = "clientAccessButton";
            this.clientAccessButton.Size = new System.Drawing.Size(86, 23);
            this.clientAccessButton.TabIndex = 24;
            this.clientAccessButton.Text = "Edit Visibility";
            this.clientAccessButton.UseVisualStyleBackColor = true;
            this.clientAccessButton.Click += new System.EventHandler(this.clientAccessButton_Click);
            // 
            // prioComboBox
            // 
            this.prioComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.prioComboBox.BackColor = System.Drawing.Color.White;
            this.prioComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.prioComboBox.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.prioComboBox.FormattingEnabled = true;
            this.prioComboBox.Items.AddRange(new object[] {
            "1",
            "2",
            "3",
            "4",
            "5",
            "6",
            "7",
            "8",
            "9",
            "10"});
            this.prioComboBox.Location = new System.Drawing.Point(191, 478);
            this.prioComboBox.Name = "prioComboBox";
            this.prioComboBox.Size = new System.Drawing.Size(54, 21);
            this.prioComboBox.TabIndex = 23;
            this.prioComboBox.SelectedIndexChanged += new System.EventHandler(this.PrioComboBox_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(142, 481);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(43, 13);
            this.label1.TabIndex = 22;
            this.label1.Text = "Priority";
            // 
            // editRoles
            // 
            this.editRoles.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.editRoles.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.editRoles.Location = new System.Drawing.Point(476, 476);
            this.editRoles.Name = "editRoles";
            this.editRoles.Size = new System.Drawing.Size(75, 23);
            this.editRoles.TabIndex = 21;
            this.editRoles.Text = "Edit Roles";
            this.editRoles.UseVisualStyleBackColor = true;
            this.editRoles.Click += new System.EventHandler(this.EditRoles_Click);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 703F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.Controls.Add(this.panel1, 1, 1);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 37.5F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 62.5F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(804, 580);
            this.tableLayoutPanel1.TabIndex = 22;
            // 
            // contextMenu
            // 
            this.contextMenu.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addCategoryItem,
            this.addWorkflowItemItem,
            this.addInboxItem,
            this.toolStripSeparator1,
            this.removeItem,
            this.toolStripSeparator2,
            this.moveUpItem,
            this.moveDownItem,
            this.toolStripSeparator3,
            this.editInfoItem});
            this.contextMenu.Name = "add";
            this.contextMenu.Size = new System.Drawing.Size(178, 176);
            // 
            // addCategoryItem
            // 
            this.addCategoryItem.Name = "addCategoryItem";
            this.addCategoryItem.Size = new System.Drawing.Size(177, 22);
            this.addCategoryItem.Text = "Add Category";
            this.addCategoryItem.Click += new System.EventHandler(this.AddMenuCategory);
            // 
            // addWorkflowItemItem
            // 
            this.addWorkflowItemItem.Name = "addWorkflowItemItem";
            this.addWorkflowItemItem.Size = new System.Drawing.Size(177, 22);
            this.addWorkflowItemItem.Text = "Add Workflow Item";
            this.addWorkflowItemItem.Click += new System.EventHandler(this.AddWorkflowMenuItemOnClick);
            // 
            // addInboxItem
            // 
            this.addInboxItem.Name = "addInboxItem";
            this.addInboxItem.Size = new System.Drawing.Size(177, 22);
            this.addInboxItem.Text = "Add Inbox Item";
            this.addInboxItem.Click += new System.EventHandler(this.AddInboxConfigItemOnClick);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(174, 6);
            // 
            // removeItem
            // 
            this.removeItem.Name = "removeItem";
            this.removeItem.Size = new System.Drawing.Size(177, 22);
            this.removeItem.Text = "Remove";
            this.removeItem.Click += new System.EventHandler(this.DeleteButton_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(174, 6);
            // 
            // moveUpItem
            // 
            this.moveUpItem.Name = "moveUpItem";
            this.moveUpItem.Size = new System.Drawing.Size(177, 22);
            this.moveUpItem.Text = "Move Up";
            this.moveUpItem.Click += new System.EventHandler(this.MoveUpButton_Click);
            // 
            // moveDownItem
            // 
            this.moveDownItem.Name = "moveDownItem";
            this.moveDownItem.Size = new System.Drawing.Size(177, 22);
            this.moveDownItem.Text = "Move Down";
            this.moveDownItem.Click += new System.EventHandler(this.MoveDownButton_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(174, 6);
            // 
            // editInfoItem
            // 
            this.editInfoItem.Name = "editInfoItem";
            this.editInfoItem.Size = new System.Drawing.Size(177, 22);
            this.editInfoItem.Text = "Edit / Info";
            this.editInfoItem.Click += new System.EventHandler(this.EditInfoItem_Click);
            // 
            // FlowMenuConfigurationDockable
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(804, 580);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "FlowMenuConfigurationDockable";
            this.ShowInTaskbar = false;
            this.Text = "Main Menu Configuration";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.contextMenu.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion Designer
    }
}
