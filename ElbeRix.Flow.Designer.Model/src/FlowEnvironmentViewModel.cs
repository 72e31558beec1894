/*
 * Presents the repository content of an admin session as a tree model for an Aga tree view.
 * ReloadServerContent holds a mutex while it reloads the session's workflow, menu, application
 * package and folder collections. It then walks the folder hierarchy from the root, reusing
 * existing nodes that still match the server data and creating new ones, and collects insert,
 * update and remove changes. Parent links are then rebuilt over the whole tree, and each change
 * becomes a NodesChanged or StructureChanged event on the path of the node's parent. GetChildren
 * and IsLeaf let the view read the resulting NodeObjects hierarchy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Aga.Controls.Tree;
using ElbeRix.Flow.Client.Admin;
using ElbeRix.Flow.Communication.DC.ApplicationPackageConfiguration;
using ElbeRix.Flow.Communication.DC.MenuConfiguration;
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;
using ElbeRix.Flow.Designer.Model.Nodes;

namespace ElbeRix.Flow.Designer.Model
{
    /// <summary>
    /// Root nodes live in NodeObjects, and folder nodes carry their own ChildNodes lists. A reload
    /// rewrites these lists in place, so node instances the view already holds stay in the tree
    /// when they still match the server data.
    /// </summary>
    public class FlowEnvironmentViewModel : ITreeModel
    {
        /// <summary>
        /// Source of every server collection the Map methods read; a reload calls its Reload
        /// methods before mapping so those collections are current.
        /// </summary>
        private readonly AdminSession session;
        /// <summary>
        /// Display text given to every application package settings node, whatever the package's
        /// own data.
        /// </summary>
        public const string PACKAGE_SETTING_NAME = "Package Settings";
        /// <summary>
        /// Held for the whole of a reload; IsServerContentReloading probes it instead of reading a
        /// flag.
        /// </summary>
        private readonly Mutex serverContentReloadingMutex = new Mutex();

        /// <summary>
        /// Top-level nodes, those whose folder identifier is Guid.Empty. MapObjectsToFolders
        /// refills this list on each reload, and GetChildren returns it for the empty path.
        /// </summary>
        public List<Node> NodeObjects { get; } = new List<Node>();

        public FlowEnvironmentViewModel(AdminSession session)
        {
            this.session = session;
        }

        /// <summary>
        ///     Handles the case where the session has an Offline status
        /// </summary>
        public bool Offline => session.ServerBusState.Offline; 

        /// <summary>
        ///     Returns if the server is currently sending the content of the FLOW Repository to the admin client
        /// </summary>
        /// <returns></returns>
        public bool IsServerContentReloading()
        {
            // Waits at most one millisecond, and failing to acquire means another thread is inside
            // ReloadServerContent. A Mutex is owned by a thread and can be re-entered, so a call
            // made on the reloading thread itself acquires it and returns false.
            if (!serverContentReloadingMutex.WaitOne(1))
            {
                return true;
            }
            // The probe acquired the mutex, so it must hand it back at once or the next reload
            // would block.
            serverContentReloadingMutex.ReleaseMutex();
            return false;
        }
        
        /// <summary>
        ///     Refreshes the content of the FLOW repository for the passed session in the passed service host
        /// </summary>
        /// <param name="showServerObjects"></param>
        /// <param name="showMenuConfigs"></param>
        /// <param name="showApplicationPackageConfigs"></param>
        /// <param name="silent">If true, the content is gathered without a message dialog box, if an exception occurs</param>
        public void ReloadServerContent(Func<SharedFlowServerObject, bool> showServerObjects, bool showMenuConfigs, bool showApplicationPackageConfigs, bool silent)
        {
            // Reloads are serialized, and IsServerContentReloading reports true while this thread
            // holds the mutex. The mutex is released at the end even if any step throws.
            serverContentReloadingMutex.WaitOne();
            try
            {
            // All four reloads run before mapping because the Map methods read these collections.
            session.WorkflowAdminSession.ReloadServerObjects(silent);
            session.MenuConfigurationSession.ReloadMenuConfigurations(silent);
            session.ApplicationPackageConfigurationSession.ReloadApplicationPackageConfigurations(silent);
            session.ApplicationPackageConfigurationSession.ReloadApplicationPackageFolders();

            // Starting at Guid.Empty with the root list, the mapping recurses into each folder and
            // rewrites every ChildNodes list; it returns one flat list of node and action pairs
            // for the whole tree.
            var changes = MapObjectsToFolders(showServerObjects, showMenuConfigs, showApplicationPackageConfigs, Guid.Empty, NodeObjects);
            
            // Needs the finished tree, because nodes created in this reload have no Parent until
            // this runs.
            SetParents();

            // Pairs with a null node are skipped; every remaining node must be a
            // FolderContentTreeNode, because FullParentPath casts it.
            foreach (var change in changes.Where(t => t.Item1 != null))
            {
                // FullParentPath lists ancestors nearest first, so reversing gives a root-first
                // TreePath to the node's parent. Example: a node in folder B inside root folder A
                // yields [B, A], reversed to [A, B].
                var path = FullParentPath(change.Item1).Where(x => x != null).Reverse().ToArray();

                if (change.Item2 == TreeViewAction.Update && path.Any())
                {
                    // For Update the event goes one level higher: [A, B] becomes [A], and a
                    // single-element path becomes the empty root path.
                    path = path.Length > 1 ? path.Take(path.Length - 1).ToArray() : new Node[] { };
                }

                if (change.Item2 == TreeViewAction.UpdateNode)
                {
                    var treePath = new TreePath(path);
                    // Only content changes use NodesChanged; the index is the node's position
                    // among the children of its parent path, or -1 if GetIndexForNode does not
                    // find it.
                    NodesChanged?.Invoke(this, new TreeModelEventArgs(treePath, new[] { GetIndexForNode(change.Item1, treePath) }, new object[] { change.Item1 }));
                }
                else
                {
                    // Inserts and removals refresh the whole subtree under the parent path. A
                    // removed node's parent is looked up in the new tree, and if the parent was
                    // removed too, FindNode misses and the event goes to the root.
                    StructureChanged?.Invoke(this, new TreePathEventArgs(new TreePath(path)));
                }
            }

            }
            finally
            {
                serverContentReloadingMutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// Looks the node up among the current children of parentPath, so the index follows the
        /// order produced by the last mapping.
        /// </summary>
        private int GetIndexForNode(Node node, TreePath parentPath)
        {
            return GetChildren(parentPath).OfType<Node>().ToList().IndexOf(node);
        }

        /// <summary>
        /// Recursively follows FolderIdentifier links through FindNode, nearest ancestor first. The
        /// recursion ends with an empty tail at a root-level node (Guid.Empty) or at a folder
        /// identifier that no node in the tree carries.
        /// </summary>
        private IEnumerable<Node> FullParentPath(Node node)
        {
            var fn = (FolderContentTreeNode)node;
            if (fn.FolderIdentifier == Guid.Empty)
            {
                return new Node[] { };
            }

            var parent = FindNode(NodeObjects, fn.FolderIdentifier);
            if (parent == null)
            {
                return new Node[] { };
            }

            var result = new List<Node> { parent };
            result.AddRange(FullParentPath(parent));

            return result;
        }

        /// <summary>
        /// Depth-first search of the given nodes and, through ServerFolderTreeNode children, their
        /// descendants; returns the first IdentifiableTreeNode with the identifier, or null.
        /// </summary>
        private static Node FindNode(IEnumerable<Node> nodeObjects, Guid identifier)
        {
            foreach (var node in nodeObjects.OfType<IdentifiableTreeNode>())
            {
                if (node.Identifier == identifier)
                {
                    return node;
                }
                if (node is ServerFolderTreeNode folder)
                {
                    var found = FindNode(folder.ChildNodes, identifier);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Reconciles one level: each Map call appends to allNodes the nodes that now belong under
        /// parentIdentifier, in this call order, which becomes the child order. The Map methods are
        /// iterators, so allNodes is filled only because AddRange enumerates each one here, before
        /// the removed set is computed.
        /// </summary>
        private IEnumerable<Tuple<Node, TreeViewAction>> MapObjectsToFolders(Func<SharedFlowServerObject, bool> includeServerObjects, bool includeMenuConfig, bool includeApplicationPackageConfig, Guid parentIdentifier, List<Node> currentNodes)
        {
            var allNodes = new List<Node>();

            var changes = new List<Tuple<Node, TreeViewAction>>();

            changes.AddRange(MapApplicationPackageConfigurations(includeApplicationPackageConfig, parentIdentifier, currentNodes, allNodes));
            changes.AddRange(MapApplicationPackageFolders(includeServerObjects, includeMenuConfig, includeApplicationPackageConfig, parentIdentifier, currentNodes, allNodes));
            changes.AddRange(MapFolders(includeServerObjects, includeMenuConfig, includeApplicationPackageConfig, parentIdentifier, currentNodes, allNodes));
            changes.AddRange(MapServerObjects(includeServerObjects, parentIdentifier, currentNodes, allNodes));
            changes.AddRange(MapMenuConfigurations(includeMenuConfig, parentIdentifier, currentNodes, allNodes));

            Node[] removed;
            lock (currentNodes)
            {
                // Nodes that were present before but were not re-added by any Map call are
                // reported as removed.
                removed = currentNodes.Where(n => !allNodes.Contains(n)).ToArray();
            }
            changes.AddRange(removed.Select(n => new Tuple<Node, TreeViewAction>(n, TreeViewAction.Remove)));

            // The same list instance is refilled, so the caller's NodeObjects or a folder's
            // ChildNodes holds the new children.
            currentNodes.Clear();
            currentNodes.AddRange(allNodes);

            return changes;
        }
        
        /// <summary>
        /// A node is reused only when identifier, name and folder all match. A renamed menu gets a
        /// new node reported as Insert, while its old node is reported as Remove by
        /// MapObjectsToFolders. Menus in other folders are ignored at this level.
        /// </summary>
        private IEnumerable<Tuple<Node, TreeViewAction>> MapMenuConfigurations(bool includeMenuConfig, Guid parentIdentifier, List<Node> currentNodes, List<Node> newNodeSet)
        {
            if (includeMenuConfig)
            {
                foreach (var menuObject in session.MenuConfigurationSession.MenuConfigurations.Where(s => s.FolderIdentifier == parentIdentifier))
                {
                    var oldNode = currentNodes.OfType<ServerMenuTreeNode>().FirstOrDefault(x => x.Identifier == menuObject.Identifier && x.Text == menuObject.Name && x.FolderIdentifier == menuObject.FolderIdentifier);
                    var node = oldNode ?? new ServerMenuTreeNode(menuObject.FolderIdentifier, menuObject.Identifier, menuObject.Name ?? string.Empty);
                    newNodeSet.Add(node);

                    if (oldNode == null)
                    {
                        yield return new Tuple<Node, TreeViewAction>(node, TreeViewAction.Insert);
                    }
                }
            }
        }


        /// <summary>
        /// Matches by identifier and folder only, since the text is always PACKAGE_SETTING_NAME;
        /// nothing is yielded for a reused node, and a null configuration list yields nothing.
        /// </summary>
        private IEnumerable<Tuple<Node, TreeViewAction>> MapApplicationPackageConfigurations(bool includeApplicationPackageConfig, Guid parentIdentifier, List<Node> currentNodes, List<Node> newNodeSet)
        {
            if (includeApplicationPackageConfig && session.ApplicationPackageConfigurationSession.ApplicationPackageBasicConfigurations != null)
            {
                var folders = session.ApplicationPackageConfigurationSession.ApplicationPackageBasicConfigurations?.Where(s => s.FolderIdentifier == parentIdentifier);
                if (folders != null)
                {
                    foreach (var applicationPackageObject in folders)
                    {
                        var oldNode = currentNodes.OfType<ServerApplicationPackageTreeNode>().FirstOrDefault(x => x.Identifier == applicationPackageObject?.Identifier && x.FolderIdentifier == applicationPackageObject.FolderIdentifier);
                        var node = oldNode ?? new ServerApplicationPackageTreeNode(applicationPackageObject.FolderIdentifier, applicationPackageObject.Identifier, PACKAGE_SETTING_NAME);
                        newNodeSet.Add(node);

                        if (oldNode == null)
                        {
                            yield return new Tuple<Node, TreeViewAction>(node, TreeViewAction.Insert);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Matches by identifier alone and renames a reused node in place without reporting a
        /// change. Children are mapped before the folder is added, so their Insert and Remove pairs
        /// come before the folder's own Insert.
        /// </summary>
        private IEnumerable<Tuple<Node, TreeViewAction>> MapApplicationPackageFolders(Func<SharedFlowServerObject, bool> includeServerObjects, bool includeMenuConfig, bool showApplicationPackageConfigs, Guid parentIdentifier, List<Node> currentNodes, List<Node> newNodeSet)
        {
            // If the package session is null, folders stays null and this level adds no package
            // folders.
            var folders = session.ApplicationPackageConfigurationSession?.ApplicationPackageFolders.Where(f => f.ParentIdentifierOrEmptyGuid == parentIdentifier);
            if (folders != null)
            {
                foreach (var folder in folders)
                {
                    var oldNode = currentNodes.OfType<ServerApplicationPackageFolderTreeNode>().FirstOrDefault(x => x.Identifier == folder.Identifier);
                    if (oldNode != null)
                    {
                        oldNode.Text = folder.Name;
                    }

                    var serverAppPackFolderTreeNode = oldNode ?? new ServerApplicationPackageFolderTreeNode(folder.ParentIdentifierOrEmptyGuid, folder.Identifier, folder.Name, folder.ApplicationPackageIdentifier, folder.Locked);

                    var changes = MapObjectsToFolders(includeServerObjects, includeMenuConfig, showApplicationPackageConfigs, serverAppPackFolderTreeNode.Identifier, serverAppPackFolderTreeNode.ChildNodes);
                    foreach (var change in changes)
                    {
                        yield return change;
                    }

                    newNodeSet.Add(serverAppPackFolderTreeNode);

                    if (oldNode == null)
                    {
                        yield return new Tuple<Node, TreeViewAction>(serverAppPackFolderTreeNode, TreeViewAction.Insert);
                    }
                }
            }
        }

        /// <summary>
        /// Objects are filtered by folder and by the caller's predicate, then sorted by name. Reuse
        /// needs identifier, name, type and folder to match; otherwise a new node is created and
        /// the old one is reported as removed.
        /// </summary>
        private IEnumerable<Tuple<Node, TreeViewAction>> MapServerObjects(Func<SharedFlowServerObject, bool> includeServerObjects, Guid parentIdentifier, List<Node> currentNodes, List<Node> newNodeSet)
        {
            foreach (var serverObject in session.WorkflowAdminSession.ServerObjects.Where(s => s.MetaData.FolderIdentifier == parentIdentifier && includeServerObjects(s)).OrderBy(s => s.MetaData.Name))
            {
                var oldNode = currentNodes.OfType<ServerObjectTreeNode>().FirstOrDefault(x => x.Identifier == serverObject.Identifier && x.Text == serverObject.MetaData.Name && x.Type == serverObject.MetaData.Type && x.FolderIdentifier == serverObject.MetaData.FolderIdentifier);
                var node = oldNode ?? new ServerObjectTreeNode(serverObject.MetaData.Type, serverObject.MetaData.FolderIdentifier, serverObject.Identifier, serverObject.MetaData.Name);
                // Objects without a latest version get the default error value.
                var errors = session.WorkflowAdminSession.GetLatestVersionOrNull(serverObject.Identifier)?.Errors ?? default(ServerObjectVersionError);
                // Update the nodeInformation with Update
                var updated = node.Update(serverObject, session.FlowSession.Login, errors);
                newNodeSet.Add(node);
                
                // A new node is reported only as Insert, even if Update changed it; a reused node
                // is reported as UpdateNode only when Update returned true.
                if (oldNode == null)
                {
                    yield return new Tuple<Node, TreeViewAction>(node, TreeViewAction.Insert);
                }
                else if(updated)
                {
                    yield return new Tuple<Node, TreeViewAction>(oldNode, TreeViewAction.UpdateNode);
                }
            }
        }

        /// <summary>
        /// Builds nodes for plain and subscribed server folders under parentIdentifier. Folders
        /// that an application package folder points at are skipped, so they appear only as package
        /// folder nodes. Unsubscribed folders sort first, because false orders before true, then
        /// folders sort by name.
        /// </summary>
        private IEnumerable<Tuple<Node, TreeViewAction>> MapFolders(Func<SharedFlowServerObject, bool> includeServerObjects, bool includeMenuConfig, bool showApplicationPackageConfigs, Guid parentIdentifier, List<Node> currentNodes, List<Node> newNodeSet)
        {
            var appFolder = session.ApplicationPackageConfigurationSession.ApplicationPackageFolders;
            var folders = session.WorkflowAdminSession.ServerFolders.Where(f => f.ParentIdentifierOrEmptyGuid == parentIdentifier).OrderBy(n => n.IsSubscribed).ThenBy(n => n.Name).ToList();
            folders = folders.Where(x => !appFolder.Any(f => x.Identifier == f.FolderIdentifier)).ToList();

            foreach (var folder in folders)
            {
                ServerFolderTreeNode oldNode;
                ServerFolderTreeNode serverFolderTreeNode;
                if (folder.IsSubscribed)
                {
                    // A subscription counts as latest when the session lists no pending update for
                    // its folder.
                    var isLatestVersion = !session.WorkflowAdminSession.SubscriptionFolderIdentifiersWithUpdate.Contains(folder.Identifier);

                    // IsLatestVersion is part of the match, so when it flips the old node is not
                    // reused: a new node is inserted and the old one is reported as removed.
                    oldNode = currentNodes.OfType<SubscriptionTreeNode>().FirstOrDefault(x => x.Text == folder.Name && x.Identifier == folder.Identifier && x.IsLatestVersion == isLatestVersion);

                    serverFolderTreeNode = oldNode ?? new SubscriptionTreeNode(folder.ParentIdentifierOrEmptyGuid, folder.Identifier, folder.Name, isLatestVersion);
                }
                else
                {
                    // Plain folders match by identifier alone and are renamed in place without a
                    // change entry.
                    oldNode = currentNodes.OfType<ServerFolderTreeNode>().FirstOrDefault(x => x.Identifier == folder.Identifier);
                    if (oldNode != null)
                    {
                        oldNode.Text = folder.Name;
                    }

                    serverFolderTreeNode = oldNode ?? new ServerFolderTreeNode(folder.ParentIdentifierOrEmptyGuid, folder.Identifier, folder.Name);
                }

                // Recurses into the folder's own ChildNodes, so children already shown under a
                // reused folder are matched and kept.
                var changes = MapObjectsToFolders(includeServerObjects, includeMenuConfig, showApplicationPackageConfigs, serverFolderTreeNode.Identifier, serverFolderTreeNode.ChildNodes);

                foreach (var change in changes)
                {
                    yield return change;
                }

                newNodeSet.Add(serverFolderTreeNode);

                if (oldNode == null)
                {
                    yield return new Tuple<Node, TreeViewAction>(serverFolderTreeNode, TreeViewAction.Insert);
                }
            }
        }
        
        /// <summary>
        /// The empty path means the root; otherwise only a ServerFolderTreeNode has children, and
        /// any other last node yields null.
        /// </summary>
        public IEnumerable GetChildren(TreePath treePath)
        {
            return treePath.IsEmpty() ? NodeObjects : (treePath.LastNode as ServerFolderTreeNode)?.ChildNodes;
        }

        /// <summary>
        /// Server objects, menus and package settings are the only leaf types; any other node,
        /// folders included, stays expandable even when empty.
        /// </summary>
        public bool IsLeaf(TreePath treePath)
        {
            return treePath.LastNode is ServerObjectTreeNode || treePath.LastNode is ServerMenuTreeNode || treePath.LastNode is ServerApplicationPackageTreeNode;
        }

        /// <summary>
        /// Raised by ReloadServerContent for UpdateNode changes.
        /// </summary>
        public event EventHandler<TreeModelEventArgs> NodesChanged;

        /// <summary>
        /// Part of ITreeModel; the reload reports insertions through StructureChanged on the parent
        /// path instead.
        /// </summary>
        public event EventHandler<TreeModelEventArgs> NodesInserted;

        /// <summary>
        /// Part of ITreeModel; the reload reports removals through StructureChanged on the parent
        /// path instead.
        /// </summary>
        public event EventHandler<TreeModelEventArgs> NodesRemoved;

        public event EventHandler<TreePathEventArgs> StructureChanged;

        /// <summary>
        /// Drops the whole tree and asks the view to reload from the root, where GetChildren now
        /// returns the empty list.
        /// </summary>
        public void Unload()
        {
            NodeObjects.Clear();
            StructureChanged?.Invoke(this, new TreeModelEventArgs(TreePath.Empty, new object[] { }));
        }

        /// <summary>
        /// Flattens the tree and points each FolderContentTreeNode at the node whose Identifier
        /// equals its FolderIdentifier; root-level nodes, whose folder has no node, get null. Each
        /// lookup scans the flat list, so if identifiers repeat the first node in pre-order wins.
        /// </summary>
        private void SetParents()
        {
            var flatNodes = new List<Node>();
            AddNodesToFlatList(flatNodes, NodeObjects);

            foreach (var node in flatNodes)
            {
                if (node is FolderContentTreeNode folderContentNode)
                {
                    node.Parent = flatNodes.OfType<IdentifiableTreeNode>().FirstOrDefault(n => n.Identifier == folderContentNode.FolderIdentifier);
                }
            }
        }

        /// <summary>
        /// Pre-order walk in which a folder is added before its descendants; like FindNode, it
        /// follows only ServerFolderTreeNode children.
        /// </summary>
        private static void AddNodesToFlatList(ICollection<Node> flatNodes, IEnumerable<Node> nodes)
        {
            foreach (var node in nodes)
            {
                flatNodes.Add(node);
                if (node is ServerFolderTreeNode folderNode)
                {
                    AddNodesToFlatList(flatNodes, folderNode.ChildNodes);
                }
            }
        }
    }
}
