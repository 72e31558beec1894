/*
 * Builds the context menu for the server content tree as three sections: top, middle and bottom.
 * It starts from the selected tree node's Tag and the selection list. CheckNodeInLockedPackage
 * first sets three lock flags, which then decide which entries are created. Top and middle entries
 * are mostly always added and disable themselves through Enabled. Bottom entries are added only
 * when already enabled or when conditions hold. Feature flags gate package creation and package
 * locking.
 */
using System.Collections.Generic;
using Aga.Controls.Tree;
using ElbeRix.Coding.FeatureFlags;
using ElbeRix.Flow.Designer.Model.Nodes;
using ElbeRix.Flow.Designer.Presenter.Helpers;
using ElbeRix.Flow.Designer.Presenter.Interfaces;

namespace ElbeRix.Flow.Designer.ViewModels
{
    public class ServerObjectViewModelFactory : IServerObjectViewModelFactory
    {
        public List<List<IToolStripMenuItem>> GetToolStripMenuSectionsForNode(List<Node> nodes, TreeNodeAdv selectedNode, IServerContentView serverContentView, HashSet<FlowFeature> features)
        {
            // Null when nothing is selected or the Tag is not a Node; every entry below then gets
            // a null target.
            var node = selectedNode?.Tag as Node;
            var bottomSection = new List<IToolStripMenuItem>();
            var middleSection = new List<IToolStripMenuItem>();
            var topSection = new List<IToolStripMenuItem>();
            var nodeIsSingleSelection = nodes.Count == 1;
            var nodeIsLockablePackage = node is ServerApplicationPackageFolderTreeNode;
            // Example: a workflow inside a locked package folder gives isLocked false,
            // isChildOfPackage true and isParentPackageLocked true.
            CheckNodeInLockedPackage(node, out bool isLocked, out bool isChildOfPackage,
                out bool isParentPackageLocked, nodeIsLockablePackage);
            // The New submenu is offered with no selection or outside subscriptions, and is absent
            // under a subscribed node.
            if (selectedNode is null || !ServerContentTreeHelper.IsSubscribedOrChildOfSubscribed(selectedNode))
            {
                var newChildItems = new List<IToolStripMenuItem>();
                var newItem = new NewMenuItem(serverContentView, node as IdentifiableTreeNode);
                newChildItems.Add(newItem);
                var newWorkflowItem = new NewWorkflowItem(serverContentView, node as IdentifiableTreeNode);
                newChildItems.Add(newWorkflowItem);
                var newFolderItem = new NewFolderItem(serverContentView, node as IdentifiableTreeNode);
                newChildItems.Add(newFolderItem);
                // New Package is offered only when the feature is on and the target is neither a
                // package folder nor inside one.
                if (features.Contains(FlowFeature.ApplicationPackages) &&
                    !nodeIsLockablePackage && !isChildOfPackage)
                {
                    var newPackageItem = new NewPackageItem(serverContentView, node as IdentifiableTreeNode);
                    newChildItems.Add(newPackageItem);
                }
                var newMenuItems = new NewItemMenu(serverContentView, node as IdentifiableTreeNode, newChildItems, isParentPackageLocked);
                // The submenu is built either way but added only when the target is not a locked
                // package and not an application package node.
                if (!isLocked && !(node is ServerApplicationPackageTreeNode))
                {
                    topSection.Add(newMenuItems);
                }
            }

            // Subscribe is always present; its own Enabled rejects package folders and their
            // contents.
            var subscribeItem = new SubscribeItem(serverContentView, node as IdentifiableTreeNode, isChildOfPackage);
            topSection.Add(subscribeItem);
            if (!(node is ServerApplicationPackageTreeNode))
            {
                // Rename is blocked by a lock on the node itself or on its enclosing package.
                topSection.Add(new RenameMenuItem(serverContentView, node as IdentifiableTreeNode, nodes, selectedNode, isLocked || isParentPackageLocked));
                topSection.Add(new DuplicateMenuItem(serverContentView, node as IdentifiableTreeNode, nodes, selectedNode, isParentPackageLocked));
                topSection.Add(new DeleteMenuItem(serverContentView, node as IdentifiableTreeNode, nodes, isParentPackageLocked));
            }

            // A node that is not a ServerObjectTreeNode arrives here as null; WebLink and Schedule
            // test for that in Enabled.
            middleSection.Add(new WebLinkMenuItem(serverContentView, node as ServerObjectTreeNode, nodes, isParentPackageLocked));
            middleSection.Add(new MobileDeepLinkMenuItem(serverContentView, node as ServerObjectTreeNode, nodes, isParentPackageLocked));
            middleSection.Add(new ScheduleItem(serverContentView, node as ServerObjectTreeNode, nodes, isParentPackageLocked));

            var publishItem = new PublishItem(serverContentView, node as IdentifiableTreeNode, nodes);
            // A lock on the node or its package drops Publish entirely instead of greying it out.
            if (publishItem.Enabled && !isLocked && !isParentPackageLocked)
            {
                bottomSection.Add(publishItem);
            }

            var exportItem = new ExportItem(serverContentView, node as IdentifiableTreeNode, nodes, selectedNode);
            if (exportItem.Enabled)
            {
                bottomSection.Add(exportItem);
            }

            var importItem = new ImportItem(serverContentView, node as IdentifiableTreeNode, isChildOfPackage);
            if (importItem.Enabled && !isLocked)
            {
                bottomSection.Add(importItem);
            }

            bottomSection.Add(new RefreshItem(serverContentView, node as IdentifiableTreeNode));

            // Remap appears only for one selected server object that the current user has locked.
            if (nodeIsSingleSelection)
            {
                var isRemappableItem = node as ServerObjectTreeNode;
                if (isRemappableItem is object && (node as ServerObjectTreeNode).LockedByCurrentUser)
                {
                    bottomSection.Add(new RemapItem(serverContentView, isRemappableItem, selectedNode));
                }
            }

            //lock and unlock folder
            var isLockablePackage = features.Contains(FlowFeature.ApplicationPackageLocking);
            // Exactly one of Lock or Unlock is added for a single selected package folder, chosen
            // by its current Locked state.
            if (node is ServerApplicationPackageFolderTreeNode folderNode && nodeIsSingleSelection && isLockablePackage)
            {
                if (folderNode.Locked)
                {
                    bottomSection.Add(new UnLockItem(serverContentView, folderNode));
                }
                else
                {
                    bottomSection.Add(new LockItem(serverContentView, folderNode));
                }
            }

            // The section order here is the order the caller receives: top, middle, then bottom.
            return new List<List<IToolStripMenuItem>>
            {
                topSection,
                middleSection,
                bottomSection
            };
        }

        /// <summary>
        /// Works out lock state for a node. isLocked comes only from the node itself when it is a
        /// package folder; the parent flags come from the nearest enclosing package folder.
        /// </summary>
        public void CheckNodeInLockedPackage(Node node,out bool isLocked, out bool isChildOfPackage, out bool isParentPackageLocked, bool isPackage)
        {
            ServerApplicationPackageFolderTreeNode parentNode = null;
            // Package folders skip the search, so a package folder always reports isChildOfPackage
            // false. A null node leaves parentNode null.
            if (!isPackage && node is object)
            {
                // Walks up the Parent chain and stops at the first package folder, so with nested
                // folders only the nearest counts.
                for (var current = node.Parent; current != null; current = current.Parent)
                {
                    parentNode = current as ServerApplicationPackageFolderTreeNode;
                    if (parentNode != null)
                    {
                        break;
                    }
                }
            }

            if (isPackage && node is ServerApplicationPackageFolderTreeNode packageFolderNode)
            {
                isLocked = packageFolderNode.Locked;
            }
            else
                isLocked = false;
            isChildOfPackage = parentNode is not null;
            // The && keeps parentNode from being read when no package folder was found.
            isParentPackageLocked = isChildOfPackage && parentNode.Locked;
        }
    }
}
