/*
 * Shows the server's content tree (workflow objects, folders, menu configurations and application
 * packages) in a view and turns tree-node actions into calls on the admin session. Most public
 * methods run their work on a thread-pool thread through Task.Run and pick the node kind by
 * casting with "as". The model is created in OnLoadAsync, and reloads, Unload and MessageReceived
 * use it, so OnLoadAsync has to run first. Opening a node does not open an editor: it raises
 * OpenObject, OpenMenu or OpenPackage for a listener to handle. Renaming an application package
 * folder publishes a message through the shared handler, and this presenter is also subscribed to
 * it, so MessageReceived updates the matching folder nodes.
 */
using Aga.Controls.Tree;
using ElbeRix.Flow.Client.Admin;
using ElbeRix.Flow.Designer.MessagePassing;
using ElbeRix.Flow.Designer.Model;
using ElbeRix.Flow.Designer.Model.Nodes;
using ElbeRix.Flow.Designer.Presenter.Helpers;
using ElbeRix.Flow.Designer.Presenter.Interfaces;
using ElbeRix.Flow.Designer.Presenter.ApplicationPackage;
using ElbeRix.Flow.Communication.DC;
using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Flow.Communication.DC.ApplicationPackageConfiguration;
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;
using ElbeRix.Flow.Communication.DC.MenuConfiguration;
using ElbeRix.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace ElbeRix.Flow.Designer.Presenter
{
    public class ServerContentPresenter : CoreOperationBasePresenter, IMessageListener<SharedApplicationPackageBasic>
    {
        /// <summary>
        /// Gets the bound model and the empty, offline or cleared message state through
        /// UpdateViewMessage.
        /// </summary>
        private readonly IServerContentView view;
        /// <summary>
        /// Null until the background part of OnLoadAsync runs; reloads, Unload, ReloadingObjects
        /// and MessageReceived all dereference it.
        /// </summary>
        private FlowEnvironmentViewModel model;
        /// <summary>
        /// Filter passed unchanged to every ReloadServerContent call, so it applies to the first
        /// load and to every reload.
        /// </summary>
        private readonly Func<SharedFlowServerObject, bool> showServerObjects;
        private readonly bool showMenuConfigurations;
        private readonly bool showApplicationPackageConfigs;

        // public
        public event Action<OpenObjectEventArgs> OpenObject;
        /// <summary>
        /// Like the other open events, it is raised inside a Task.Run body, so handlers run on a
        /// thread-pool thread and must marshal any UI work themselves.
        /// </summary>
        public event Action<Guid> OpenMenu;
        public event EventHandler<Guid> OpenPackage;
        /// <summary>
        /// Raised after an application package configuration is deleted or a server object is
        /// marked deleted, but only when the session call returns true.
        /// </summary>
        public event EventHandler RefreshMenus;


        IApplicationPackageConfigurationPresenter ApplicationPackagePresenter { get; }
        /// <summary>
        /// Used both to receive package changes through MessageReceived and to publish renames from
        /// RenamedNodeAsync.
        /// </summary>
        private readonly IMessageHandler<SharedApplicationPackageBasic> messageHandler;


        public ServerContentPresenter(IServerContentView view, AdminSession session, Func<SharedFlowServerObject, bool> showServerObjects, bool showMenuConfigurations, bool showApplicationPackageConfigs, IMessageHandler<SharedApplicationPackageBasic> messageHandler)
            : base(session)
        {
            this.view = view;
            this.showServerObjects = showServerObjects;
            this.showMenuConfigurations = showMenuConfigurations;
            this.showApplicationPackageConfigs = showApplicationPackageConfigs;
            ApplicationPackagePresenter = new ApplicationPackageConfigurationPresenter();
            this.messageHandler = messageHandler;
            // Subscribing here means this presenter also receives the rename messages it publishes
            // itself.
            this.messageHandler.Subscribe(this);
        }

        /// <summary>
        /// Builds and fills the model on a thread-pool thread, then binds it and sets the view
        /// message in a continuation on the given scheduler. The caller decides which thread
        /// touches the view.
        /// </summary>
        public Task OnLoadAsync(TaskScheduler fromCurrentSynchronizationContext)
        {
            return Task.Run(() =>
            {
                model = new FlowEnvironmentViewModel(AdminSession);
                // The last argument false is the only difference from SilentReloadObjectsAsync,
                // which passes true.
                model.ReloadServerContent(showServerObjects, showMenuConfigurations, showApplicationPackageConfigs, false);
            }).ContinueWith(
                (t) =>
                {
                    view.BindTree(model);
                    UpdateViewMessage();
                },
                fromCurrentSynchronizationContext);
        }

        /// <summary>
        /// Async load tree for the server content.
        /// </summary>
        /// <returns>Task</returns>
        public Task OnLoadAsync()
        {
            // FromCurrentSynchronizationContext throws InvalidOperationException when the calling
            // thread has no synchronization context, so this overload must be called from the UI
            // thread.
            return OnLoadAsync(TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Returns true only for a leaf server object node, after OpenObject is raised. Menu and
        /// application package nodes raise their events but still return false, and any other node
        /// does nothing and returns false.
        /// </summary>
        public Task<bool> TryOpenNodeAsync(Node node)
        {
            return Task.Run(() =>
            {
                bool locked = false;

                ServerObjectTreeNode objectNode = node as ServerObjectTreeNode;
                if (node.IsLeaf && objectNode != null)
                {
                    // check if this file is marked as locked externally, that means
                    // the user will only get read-only access
                    ServerFolderTreeNode folder = node.Parent as ServerFolderTreeNode;
                    // Walks up through every folder ancestor: one locked application package
                    // folder at any level makes the object read-only. Example: an object in Sub,
                    // inside a locked package folder P, gives Sub (not a package folder), then P
                    // (locked), so locked is true. The walk stops at the first parent that is not
                    // a folder node.
                    while (folder != null)
                    {
                        ServerApplicationPackageFolderTreeNode appFolder = folder as ServerApplicationPackageFolderTreeNode;
                        if (appFolder != null && appFolder.Locked)
                        {
                            locked = true;
                            break;
                        }

                        folder = folder.Parent as ServerFolderTreeNode;
                    }

                    String name = AdminSession.WorkflowAdminSession.GetWorkflowName(objectNode.Identifier);
                    SharedFlowServerObjectVersion version = AdminSession.WorkflowAdminSession.GetLatestVersionOrNull(objectNode.Identifier);
                    // Thrown inside Task.Run, so it faults the returned task rather than reaching
                    // the caller directly.
                    if (version == null)
                    {
                        throw new ProgrammerSanityException("Object without any version was caught while trying to open!");
                    }

                    // Stays null for locked objects, so listeners get no data task in that case.
                    Task<String> dataLoadTask = null;
                    if (!locked)
                    {
                        // The data load runs in its own task, so OpenObject is raised at once and
                        // the listener can await the data later.
                        dataLoadTask = Task.Run(() => AdminSession.WorkflowAdminSession.GetWorkflowData(version, false));
                    }
                    OpenObject?.Invoke(new OpenObjectEventArgs(objectNode.Identifier, version.VersionIdentifier, name, version.VersionNumber, dataLoadTask, locked));
                    return true;
                }

                ServerMenuTreeNode serverMenuTreeNode = node as ServerMenuTreeNode;
                if (serverMenuTreeNode != null)
                {
                    OpenMenu?.Invoke(serverMenuTreeNode.Identifier);
                }

                ServerApplicationPackageTreeNode applicationPackageNode = node as ServerApplicationPackageTreeNode;
                if (applicationPackageNode != null)
                {
                    OpenPackage?.Invoke(this, applicationPackageNode.Identifier);
                }
                return false;
            });
        }

        /// <summary>
        /// Only valid after OnLoadAsync has created the model.
        /// </summary>
        public bool ReloadingObjects()
        {
            return model.IsServerContentReloading();
        }

        public Task ReloadObjectsAsync()
        {
            return Task.Run(() => ReloadObjects());
        }

        /// <summary>
        /// Runs on the calling thread. NewApplicationPackageFolderAsync and
        /// TryCreateNewMenuConfigurationAsync call it from inside their own Task.Run bodies, so
        /// UpdateViewMessage reaches the view from a pool thread there too.
        /// </summary>
        private void ReloadObjects()
        {
            model.ReloadServerContent(showServerObjects, showMenuConfigurations, showApplicationPackageConfigs, false);
            UpdateViewMessage();
        }

        public Task SilentReloadObjectsAsync()
        {
            return Task.Run(() =>
            {
                // Passing true is what makes this reload silent; the view message is still
                // refreshed afterwards.
                model.ReloadServerContent(showServerObjects, showMenuConfigurations, showApplicationPackageConfigs, true);
                UpdateViewMessage();
            });
        }

        public void Unload()
        {
            model.Unload();
        }

        /// <summary>
        /// Move the specified nodes next to the target node
        /// </summary>
        /// <param name="nodesToMove">The node(s) to move</param>
        /// <param name="target">The target item</param>
        /// <returns>True if the move was successful, false otherwise</returns>
        public Task<bool> PlaceNextToNodeAsync(Node[] nodesToMove, Node target)
        {
            return Task.Run(
                () =>
                {
                    // Starts from the target folder's own parent, so dropping next to a folder
                    // places the nodes in that folder's parent. If the target is none of the kinds
                    // checked below, the value stays Guid.Empty, which means top level.
                    Guid folderParentId = GetFolderParentIdFromNode(target);
                    ServerObjectTreeNode objectNode = target as ServerObjectTreeNode;
                    if (objectNode != null)
                    {
                        // Dropping next to a workflow object moves the nodes into the folder
                        // holding that object. First throws if the object is not in the session
                        // list, and that faults the task.
                        folderParentId = AdminSession.WorkflowAdminSession
                            .ServerObjects
                            .First(x => x.Identifier == objectNode.Identifier)
                            .MetaData
                            .FolderIdentifier;
                    }

                    ServerMenuTreeNode menuNode = target as ServerMenuTreeNode;
                    if (menuNode != null)
                    {
                        // Same rule for menus: the nodes land in the menu's own folder.
                        folderParentId = AdminSession.MenuConfigurationSession.MenuConfigurations.First(x => x.Identifier == menuNode.Identifier)
                            .FolderIdentifier;
                    }
                    ServerApplicationPackageTreeNode applicationPackageNode = target as ServerApplicationPackageTreeNode;
                    if (applicationPackageNode != null)
                    {

                        // Same rule for application packages, taken from the basic configuration
                        // list.
                        folderParentId = AdminSession.ApplicationPackageConfigurationSession.ApplicationPackageBasicConfigurations.First(x => x.Identifier == applicationPackageNode.Identifier)
                            .FolderIdentifier;
                    }
                    return MoveNodesToTarget(nodesToMove, folderParentId);
                });

        }

        /// <summary>
        /// Move the specified nodes to the target node
        /// </summary>
        /// <param name="nodesToMove">The node(s) to move</param>
        /// <param name="target">The target item</param>
        /// <returns>True if the move was successful,false otherwise</returns>
        public Task<bool> MoveNodesAsync(Node[] nodesToMove, ServerFolderTreeNode target)
        {
            return
                Task.Run(
                    () =>
                    {
                        Guid id = target.Identifier;

                        return MoveNodesToTarget(nodesToMove, id);
                    });
        }

        public Task UpdateMenuApplicationPackageId(ServerMenuTreeNode menuNode, Guid applicationPackageId)
        {
            return
                Task.Run(
                    () =>
                    {
                        // First throws if the menu is no longer in the session list, which faults
                        // the returned task.
                        var menuConfig = AdminSession.MenuConfigurationSession.MenuConfigurations.First(x => x.Identifier == menuNode.Identifier);
                        menuConfig.ApplicationPackageId = applicationPackageId;
                        AdminSession.MenuConfigurationSession.SaveConfiguration(menuConfig);
                    });
        }

        /// <summary>
        /// Persists a folder rename and, for an application package folder, the package
        /// configuration name too, so both names stay equal. The folder is saved first. If that
        /// save succeeds and the package save fails, the method returns false with the folder name
        /// already stored.
        /// </summary>
        private bool SaveServerFolderName(ServerFolderTreeNode folderNode)
        {
            var serverFolder = AdminSession.WorkflowAdminSession.ServerFolders.First(f => f.Identifier == folderNode.Identifier);
            serverFolder.Name = folderNode.Text;
            if (!AdminSession.WorkflowAdminSession.SaveServerFolder(serverFolder))
            {
                return false;
            }
            
            if (folderNode is ServerApplicationPackageFolderTreeNode)
            {
                var appFolder = (ServerApplicationPackageFolderTreeNode)folderNode;
                // The package configuration is found through the folder's
                // ApplicationPackageIdentifier, not through the folder's own identifier.
                var appPackageConfig = AdminSession.ApplicationPackageConfigurationSession.GetApplicationPackageBasicById(appFolder.ApplicationPackageIdentifier);
                appPackageConfig.Name = appFolder.Text;

                if (!AdminSession.ApplicationPackageConfigurationSession.SaveConfiguration(appPackageConfig))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Saves the node's current Text as the new name of the matching server object, folder or
        /// menu. The checks run in that order, and any other node type faults the returned task
        /// with ArgumentException. Application package folders are handled by the folder branch
        /// because they are also ServerFolderTreeNode instances.
        /// </summary>
        public Task<bool> RenamedNodeAsync(Node node)
        {
            
            var task = Task.Run(
                () =>
                {
                    ServerObjectTreeNode serverObjectNode = node as ServerObjectTreeNode;
                    if (serverObjectNode != null)
                    {
                        SharedFlowServerObject workflowDefinition = AdminSession.WorkflowAdminSession.ServerObjects.First(x => x.Identifier == serverObjectNode.Identifier);
                        workflowDefinition.MetaData.Name = serverObjectNode.Text;

                        return AdminSession.WorkflowAdminSession.SaveServerObject(workflowDefinition);
                    }

                    ServerFolderTreeNode folderNode = node as ServerFolderTreeNode;
                    if (folderNode != null)
                    {
                        return SaveServerFolderName(folderNode);
                    }

                    ServerMenuTreeNode menuNode = node as ServerMenuTreeNode;
                    if (menuNode != null)
                    {
                        SharedFlowMenuConfiguration menuConfiguration = AdminSession.MenuConfigurationSession.MenuConfigurations
                            .First(m => m.Identifier == menuNode.Identifier);

                        menuConfiguration.Name = menuNode.Text;

                        return AdminSession.MenuConfigurationSession.SaveConfiguration(menuConfiguration);
                    }
                    throw new ArgumentException("Node type not implemented.");
                });

            // FromCurrentSynchronizationContext would throw without a context, so the current
            // scheduler is used as a fallback when there is none.
            var scheduler = SynchronizationContext.Current != null ? TaskScheduler.FromCurrentSynchronizationContext() : TaskScheduler.Current;
            // The continuation runs whatever the save outcome, including a fault. The caller gets
            // the save task, not the continuation, so awaiting it does not wait for the publish.
            task.ContinueWith((saveTask) =>
                {
                    ServerApplicationPackageFolderTreeNode folderNode = node as ServerApplicationPackageFolderTreeNode;
                    if (folderNode != null)
                    {
                        // Subscribers, this presenter included through MessageReceived, set the
                        // text of every folder node with this package identifier to the new name.
                        messageHandler.Publish(new Message<SharedApplicationPackageBasic>(new SharedApplicationPackageBasic() { Identifier = folderNode.ApplicationPackageIdentifier, Name = folderNode.Text }, MessageChangeType.Change));
                    }
                },
                scheduler);
            return task;
        }

        /// <summary>
        /// Removes the specified node and all child items from the server.
        /// The node is not deleted as every file has several older versions too.
        /// </summary>
        /// <param name="nodes">The nodes to remove</param>
        public Task RemoveNodesAsync(IEnumerable<Node> nodes)
        {
            // The nodes are handled one by one. An exception from a First lookup faults the task
            // and leaves the remaining nodes untouched.
            return Task.Run(
                () =>
                {
                    foreach (var node in nodes)
                    {
                        // Folder nodes are checked before anything else. Inside that branch,
                        // application package folders are told apart from plain folders.
                        ServerFolderTreeNode folderNode = node as ServerFolderTreeNode;
                        if (folderNode != null)
                        {
                            ServerApplicationPackageFolderTreeNode appFolderNode = node as ServerApplicationPackageFolderTreeNode;
                            if (appFolderNode != null)
                            {
                                // For a package folder, only the package configuration is deleted
                                // through this call; the folder itself is not removed here.
                                if (AdminSession.ApplicationPackageConfigurationSession.DeleteConfiguration(appFolderNode.ApplicationPackageIdentifier) == true)
                                {
                                    RefreshMenus?.Invoke(this, EventArgs.Empty);
                                }
                            }
                            else
                            {
                                SharedFlowServerFolder serverFolder = AdminSession.WorkflowAdminSession.ServerFolders.First(x => x.Identifier == folderNode.Identifier);
                                AdminSession.WorkflowAdminSession.RemoveFolderObject(serverFolder);
                            }
                            continue;
                        }

                        ServerObjectTreeNode serverObjectNode = node as ServerObjectTreeNode;
                        if (serverObjectNode != null)
                        {
                            SharedFlowServerObject workflowDefinition = AdminSession.WorkflowAdminSession.ServerObjects.First(x => x.Identifier == serverObjectNode.Identifier);
                            // Server objects are marked deleted through their metadata and saved,
                            // not removed from the session list.
                            workflowDefinition.MetaData.Deleted = true;
                            if (AdminSession.WorkflowAdminSession.SaveServerObject(workflowDefinition) == true)
                            {
                                RefreshMenus?.Invoke(this, EventArgs.Empty);
                            }
                            continue;
                        }

                        ServerMenuTreeNode serverMenuNode = node as ServerMenuTreeNode;
                        if (serverMenuNode != null)
                        {
                            AdminSession.MenuConfigurationSession.RemoveMenuConfiguration(serverMenuNode.Identifier);
                            continue;
                        }

                        ServerApplicationPackageTreeNode serverAppPackageNode = node as ServerApplicationPackageTreeNode;
                        if (serverAppPackageNode != null)
                        {
                            // If no package folder has the package's folder identifier, the node
                            // is skipped without an error.
                            var folder = AdminSession.ApplicationPackageConfigurationSession.ApplicationPackageFolders.FirstOrDefault(x => x.Identifier == serverAppPackageNode.FolderIdentifier);
                            if (folder != null)
                            {
                                // The package folder is removed through the workflow admin
                                // session's RemoveFolderObject, the same call used for plain
                                // folders.
                                AdminSession.WorkflowAdminSession.RemoveFolderObject(folder);
                            }
                            continue;
                        }
                    }
                });

        }

        /// <summary>
        /// Creates a new folder as sub-folder of the specified <see cref="Node"/>
        /// </summary>
        /// <param name="node">The parent node to create the folder</param>
        public async Task<Guid> NewFolderAsync(Node node)
        {
            return await Task.Run(
                () =>
                {
                    Guid parentIdentifier = GetParentIdentifierOrEmpty(node);
                    Guid identifier = Guid.NewGuid();
                    if (!AdminSession.WorkflowAdminSession.CreateNewFolder(new SharedFlowServerFolder(identifier, "New Folder", parentIdentifier)))
                    {
                        return Guid.Empty;
                    }
                    return identifier;
                });
        }

        /// <summary>
        /// Creates the package configuration first, because the folder record needs the
        /// configuration identifier. The configuration in turn records the new folder identifier as
        /// its folder. If the configuration cannot be created, no folder is saved and Guid.Empty is
        /// returned.
        /// </summary>
        public async Task<Guid> NewApplicationPackageFolderAsync(Node node)
        {
            return await Task.Run(
                () =>
                {
                    Guid parentIdentifier = GetParentIdentifierOrEmpty(node);
                    Guid folderIdentifier = Guid.NewGuid();
                    // Blocks this pool thread until the configuration task finishes. On success
                    // that task also raises OpenPackage for the new configuration.
                    Guid configurationId = Task.Run(async () => await TryCreateNewPackageConfigurationAsync(folderIdentifier)).Result;
                    if (configurationId == Guid.Empty)
                    {
                        return Guid.Empty;
                    }

                    bool locked = false;
                    string registrationDefault = "";
                    var result = AdminSession.ApplicationPackageConfigurationSession.SaveApplicationPackageFolder(new SharedApplicationPackageFolder(folderIdentifier, "Application Package", parentIdentifier, locked, configurationId, registrationDefault));
                    // Reloads the tree whatever the folder save returned, so a configuration
                    // created just before appears even when the folder save fails.
                    ReloadObjects();
                    if (result != true)
                    {
                        return Guid.Empty;
                    }

                    return folderIdentifier;
                });
        }

        /// <summary>
        /// Chooses where a new item goes: a folder node gives its own identifier (create inside), a
        /// workflow object gives its containing folder (create beside), and anything else gives
        /// Guid.Empty (top level).
        /// </summary>
        private Guid GetParentIdentifierOrEmpty(Node node)
        {
            Guid parentIdentifier = Guid.Empty;

            ServerFolderTreeNode folderNode = node as ServerFolderTreeNode;
            if (folderNode != null)
            {
                parentIdentifier = folderNode.Identifier;
            }

            ServerObjectTreeNode objectNode = node as ServerObjectTreeNode;
            if (objectNode != null)
            {
                parentIdentifier = AdminSession.WorkflowAdminSession
                    .ServerObjects
                    .First(x => x.Identifier == objectNode.Identifier)
                    .MetaData
                    .FolderIdentifier;
            }
            return parentIdentifier;
        }

        public Guid GetFolderParentIdFromNode(Node target)
        {
            // Checked before the plain folder case so package folders are looked up in the
            // application package folder list, not the general server folder list.
            ServerApplicationPackageFolderTreeNode appFolderNode = target as ServerApplicationPackageFolderTreeNode;
            if (appFolderNode != null)
            {
                return AdminSession.ApplicationPackageConfigurationSession.ApplicationPackageFolders
                    .FirstOrDefault(x => x.Identifier == appFolderNode.Identifier)
                    .ParentIdentifierOrEmptyGuid;
            }

            ServerFolderTreeNode folderNode = target as ServerFolderTreeNode;
            if (folderNode != null)
            {
                // First throws if the folder is missing from the session list.
                return AdminSession.WorkflowAdminSession.ServerFolders
                    .First(x => x.Identifier == folderNode.Identifier)
                    .ParentIdentifierOrEmptyGuid;
            }

            return Guid.Empty;
        }

        private void UpdateViewMessage()
        {
            // Any node at the root clears the message. An empty tree shows the offline message
            // when the model is offline, and the no-content message otherwise.
            if (model.GetChildren(TreePath.Empty).OfType<Node>().Any())
            {
                view.ClearMessage();
            }
            else
            {
                if (model.Offline)
                {
                    view.ShowOfflineMessage();
                }
                else
                {
                    view.ShowNoContentMessage();
                }
            }
        }

        /// <summary>
        /// Returns false and moves nothing if a moved folder would end up inside itself or its own
        /// subtree. A folder whose identifier equals the target returns false partway through the
        /// loop, after earlier folders and menus are already saved. Workflow objects are collected
        /// and sent in a single UpdateServerObjects call after the loop, so an early return also
        /// leaves them unsaved.
        /// </summary>
        private bool MoveNodesToTarget(Node[] nodesToMove, Guid targetFolderIdentifier)
        {
            if (targetFolderIdentifier != Guid.Empty)
            {
                // Example: moving folder A into A/B/C. IsTargetSubFolderToFolder(A, C) finds C's
                // parent B, which is not A and not empty, so it recurses on B; B's parent is A, so
                // it returns true and the move is refused. Moves to top level skip this check
                // because Guid.Empty has no folder to look up.
                if (nodesToMove.OfType<ServerFolderTreeNode>().Any(f => IsTargetSubFolderToFolder(f, targetFolderIdentifier)))
                {
                    return false;
                }
            }

            var updatedServerObjects = new List<SharedFlowServerObject>();

            foreach (var node in nodesToMove)
            {
                ServerFolderTreeNode folderNode = node as ServerFolderTreeNode;
                if (folderNode != null)
                {
                    if (folderNode.Identifier == targetFolderIdentifier)
                    {
                        return false;
                    }

                    var workflowFolder = AdminSession.WorkflowAdminSession.ServerFolders.First(f => f.Identifier == folderNode.Identifier);
                    workflowFolder.ParentIdentifierOrEmptyGuid = targetFolderIdentifier;
                    AdminSession.WorkflowAdminSession.SaveServerFolder(workflowFolder);
                }

                ServerObjectTreeNode objectNode = node as ServerObjectTreeNode;
                if (objectNode != null)
                {
                    SharedFlowServerObject workflowDefinition = AdminSession.WorkflowAdminSession.ServerObjects.First(x => x.Identifier == objectNode.Identifier);
                    workflowDefinition.MetaData.FolderIdentifier = targetFolderIdentifier;
                    updatedServerObjects.Add(workflowDefinition);
                }

                ServerMenuTreeNode menuNode = node as ServerMenuTreeNode;
                if (menuNode != null)
                {
                    SharedFlowMenuConfiguration menuConfiguration = AdminSession.MenuConfigurationSession.MenuConfigurations
                        .First(m => m.Identifier == menuNode.Identifier);

                    menuConfiguration.FolderIdentifier = targetFolderIdentifier;

                    AdminSession.MenuConfigurationSession.SaveConfiguration(menuConfiguration);
                }

                ServerApplicationPackageTreeNode appliationPackageNode = node as ServerApplicationPackageTreeNode;
                if (appliationPackageNode != null)
                {
                    var appPackageBasicConfig = AdminSession.ApplicationPackageConfigurationSession.ApplicationPackageBasicConfigurations.FirstOrDefault(x => x.Identifier == appliationPackageNode.Identifier);
                    if(appPackageBasicConfig != null)
                    {
                        appPackageBasicConfig.FolderIdentifier = targetFolderIdentifier;
                        AdminSession.ApplicationPackageConfigurationSession.SaveConfiguration(appPackageBasicConfig);
                    }
                    else
                    {
                        // A package node with no matching basic configuration is not moved; only
                        // the view message is refreshed.
                        UpdateViewMessage();
                    }
                }
            }

            if (updatedServerObjects.Any())
            {
                AdminSession.WorkflowAdminSession.UpdateServerObjects(updatedServerObjects);
            }
            return true;
        }

        /// <summary>
        /// Climbs the parent chain from the target until it reaches the given folder (true) or the
        /// top level (false); recursion depth equals the nesting depth. The target being the folder
        /// itself is not checked here; MoveNodesToTarget handles that case in its loop.
        /// </summary>
        private bool IsTargetSubFolderToFolder(ServerFolderTreeNode folder, Guid targetIdentifier)
        {
            SharedFlowServerFolder serverFolder = AdminSession.WorkflowAdminSession.ServerFolders
                    .First(f => f.Identifier == targetIdentifier);

            if (serverFolder.ParentIdentifierOrEmptyGuid == folder.Identifier)
                return true;

            // move to top
            if (serverFolder.ParentIdentifierOrEmptyGuid == Guid.Empty)
                return false;

            return IsTargetSubFolderToFolder(folder, serverFolder.ParentIdentifierOrEmptyGuid);
        }


        /// <summary>
        /// Versions opened through the base class are always passed on with locked set to false.
        /// </summary>
        protected override void PerformOpenObjectVersion(Guid objectIdentifier, Guid versionIdentifier, String name, int versionNumber,
            Task<String> dataLoadTask)
        {
            OpenObject?.Invoke(new OpenObjectEventArgs(objectIdentifier, versionIdentifier, name, versionNumber, dataLoadTask, false));
        }

        /// <summary>
        /// Creates a menu named "Menu" with no roles and a title in the server's first language, or
        /// "en" when the server lists none. On success it reloads menu configurations before
        /// raising OpenMenu, so listeners can find the new menu, and then reloads the tree. On
        /// failure it returns Guid.Empty without reloading.
        /// </summary>
        public Task<Guid> TryCreateNewMenuConfigurationAsync(Guid folderIdentifier, Guid applicationPackageId)
        {
            return Task.Run(
                () =>
                {
                    Guid identifier = Guid.NewGuid();
                    // Copies the server's language list so FirstOrDefault works on a stable
                    // snapshot.
                    List<SharedLanguage> languages = new List<SharedLanguage>(AdminSession.FlowSession.FlowServerContact.Languages);

                    SharedFlowMenuConfiguration configuration = new SharedFlowMenuConfiguration
                    {
                        Identifier = identifier,
                        FolderIdentifier = folderIdentifier,
                        Name = "Menu",
                        Title = new SharedMultilanguageString(languages.FirstOrDefault()?.Code ?? "en", "Menu"),
                        RoleNames = new List<String>(),
                        ApplicationPackageId = applicationPackageId
                    };

                    if (AdminSession.MenuConfigurationSession.SaveConfiguration(configuration))
                    {
                        AdminSession.MenuConfigurationSession.ReloadMenuConfigurations(false);
                        OpenMenu?.Invoke(identifier);
                    }
                    else
                    {
                        return Guid.Empty;
                    }

                    ReloadObjects();

                    return identifier;
                });
        }

        public Task<Guid> TryCreateNewPackageConfigurationAsync(Guid folderIdentifier)
        {
            return Task.Run(
                () =>
                {
                    Guid identifier = Guid.NewGuid();
                    List<SharedLanguage> languages = new List<SharedLanguage>(AdminSession.FlowSession.FlowServerContact.Languages);

                    // The metadata records the current login, the local creation time, the
                    // installation name and the server's version info, with kind "package".
                    SharedApplicationPackageBasic configuration = new SharedApplicationPackageBasic
                    {
                        Identifier = identifier,
                        FolderIdentifier = folderIdentifier,
                        Name = "Package Settings",
                        MetaData = new SharedApplicationPackageMetaData(AdminSession?.FlowSession?.Login, DateTime.Now, AdminSession.FlowSession.FlowServerContact.InstallationName, AdminSession.FlowSession.FlowServerContact.NcAssemblyVersion.VersionInfo, "package"),
                    };

                    if (AdminSession.ApplicationPackageConfigurationSession.SaveConfiguration(configuration))
                    {
                        // Unlike the menu case, the tree is not reloaded here;
                        // NewApplicationPackageFolderAsync reloads it after saving the folder.
                        OpenPackage?.Invoke(this, identifier);
                    }
                    else
                    {
                        return Guid.Empty;
                    }
                    return identifier;
                });
        }

        public Task<IEnumerable<SharedUserProfile>> GetPublicUsers()
        {
            return Task.Run(() =>
            {
                return AdminSession.WorkflowAdminSession.GetPublicUsers();
            });
        }

        public Task<IEnumerable<SharedUserProfile>> GetMachineUsers()
        {
            return Task.Run(() =>
            {
                return AdminSession.WorkflowAdminSession.GetMachineUsers();
            });
        }

        /// <summary>
        /// Rebuilds the shared list of subscribed folders that have an update available. It clears
        /// the list first, so code reading the list while this task runs can see it empty or partly
        /// filled.
        /// </summary>
        public Task CheckForSubscriptionUpdatesAsync(bool silent)
        {
            return Task.Run(() =>
                {
                    AdminSession.WorkflowAdminSession.SubscriptionFolderIdentifiersWithUpdate.Clear();

                    AdminSession.WorkflowAdminSession.SubscriptionFolderIdentifiersWithUpdate.AddRange(
                        AdminSession.WorkflowAdminSession.ServerFolders.Where(f => f.IsSubscribed && IsUpdateAvailable(f, silent)).Select(f => f.Identifier));
                });
        }

        #region IMessageListener
        /// <summary>
        /// Acts only on Change messages. It walks every node breadth-first, starting from the
        /// model's root nodes and queuing each node's children. Each package folder with the
        /// message's package identifier takes the new name, and the view is refreshed once for
        /// every package folder visited, matching or not.
        /// </summary>
        public void MessageReceived(SharedApplicationPackageBasic messageObject, MessageChangeType messageChangeType)
        {
            if (messageChangeType == MessageChangeType.Change)
            {
                Queue<Node> queue = new Queue<Node>();
                foreach (var item in model.NodeObjects)
                {
                    queue.Enqueue(item);
                }

                while (queue.Count > 0)
                {
                    var currentNode = queue.Dequeue();

                    foreach (var item in currentNode.Nodes)
                    {
                        queue.Enqueue(item);
                    }

                    var folderNode = currentNode as ServerApplicationPackageFolderTreeNode;
                    if (folderNode != null)
                    {
                        if (folderNode.ApplicationPackageIdentifier.Equals(messageObject.Identifier))
                        {
                            currentNode.Text = messageObject.Name;
                        }
                        view.UpdateView();
                    }
                }
            }
        }
        #endregion IMessageListener
    }
}
