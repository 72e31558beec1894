/*
 * Picks the 32-pixel icon for each node of the server content tree from the type of object the
 * node carries. Workflow objects get one of three image sets, chosen by lock and subscription
 * state, and within a set one image per server object type. Folders and package folders switch
 * between open and closed images with the node's expansion. Subscriptions, menus and packages have
 * fixed images, and any other tag falls back to the base control's icon.
 */
using System.Drawing;

using Aga.Controls.Tree;

using ElbeRix.Flow.Designer.Model.Nodes;
using ElbeRix.Flow.Designer.Presenter.Helpers;

namespace ElbeRix.Flow.Designer.ServerContent
{
    public class ServerContentNodeStateIcon : Aga.Controls.Tree.NodeControls.NodeStateIcon
    {
        private readonly Image workflowFragment;
        private readonly Image workflowFragmentActive;
        private readonly Image workflowFragmentLocked;
        private readonly Image workflowMachine;
        private readonly Image workflowMachineActive;
        private readonly Image workflowMachineLocked;
        private readonly Image workflowUser;
        private readonly Image workflowUserActive;
        private readonly Image workflowUserLocked;
        private readonly Image folderOpenIcon;
        private readonly Image folderClosedIcon;
        private readonly Image menuIcon;
        private readonly Image applicationPackageIcon;
        private readonly Image folderApplicationPackageOpenIcon;
        private readonly Image folderApplicationPackageClosedIcon;
        private readonly Image subscription;

        /// <summary>
        /// All 16 images are loaded once here, so GetIcon only hands out these stored references.
        /// </summary>
        public ServerContentNodeStateIcon()
        {
            this.workflowFragment = ImageManager.GetImageBySize("workflow-fragment", 32);
            this.workflowFragmentActive = ImageManager.GetImageBySize("workflow-fragment-active", 32);
            this.workflowFragmentLocked = ImageManager.GetImageBySize("workflow-fragment-locked", 32);
            this.workflowMachine = ImageManager.GetImageBySize("workflow-machine", 32);
            this.workflowMachineActive = ImageManager.GetImageBySize("workflow-machine-active", 32);
            this.workflowMachineLocked = ImageManager.GetImageBySize("workflow-machine-locked", 32);
            this.workflowUser = ImageManager.GetImageBySize("workflow-user", 32);
            this.workflowUserActive = ImageManager.GetImageBySize("workflow-user-active", 32);
            this.workflowUserLocked = ImageManager.GetImageBySize("workflow-user-locked", 32);

            this.folderOpenIcon = ImageManager.GetImageBySize("folder-open", 32);
            this.folderClosedIcon = ImageManager.GetImageBySize("folder-closed", 32);
            this.menuIcon = ImageManager.GetImageBySize("admin-menu-config", 32);
            this.subscription = ImageManager.GetImageBySize("subscription-inactive", 32);
            this.applicationPackageIcon = ImageManager.GetImageBySize("icon-package-settings", 32);
            this.folderApplicationPackageOpenIcon = ImageManager.GetImageBySize("package-active", 32);
            this.folderApplicationPackageClosedIcon = ImageManager.GetImageBySize("package-create-not-active", 32);
        }

        protected override Image GetIcon(TreeNodeAdv node)
        {
            ServerObjectTreeNode flowNode = node.Tag as ServerObjectTreeNode;
            if (flowNode != null)
            {
                // Lock state is tested in order. A lock held by the current user picks the active
                // set. A lock held by anyone else, or a node that is subscribed or a descendant of
                // a subscribed node, picks the locked set. Only otherwise is the plain set used. A
                // node locked by the current user inside a subscription therefore still shows the
                // active image.
                if (flowNode.LockedByCurrentUser)
                {
                    return this.GetTypedImage(flowNode, this.workflowUserActive, this.workflowFragmentActive, this.workflowMachineActive);
                }
                else if (flowNode.LockedByUserOrNull != null || ServerContentTreeHelper.IsSubscribedOrChildOfSubscribed(node))
                {
                        return this.GetTypedImage(flowNode, this.workflowUserLocked, this.workflowFragmentLocked, this.workflowMachineLocked);

                }
                else
                {
                    return this.GetTypedImage(flowNode, this.workflowUser, this.workflowFragment, this.workflowMachine);
                }
            }
            else if (node.Tag is SubscriptionTreeNode)
            {
                return this.subscription;
            }
            else if (node.Tag is ServerApplicationPackageFolderTreeNode)
            {
                // Package folders are tested before plain folders, so a tag that matches both
                // types gets the package folder images. A node that cannot expand shows the closed
                // image even when marked expanded.
                if (!node.CanExpand || !node.IsExpanded)
                {
                    return this.folderApplicationPackageClosedIcon;
                }
                return this.folderApplicationPackageOpenIcon;
            }
            else if (node.Tag is ServerFolderTreeNode)
            {
                if (!node.CanExpand || !node.IsExpanded)
                {
                    return this.folderClosedIcon;
                }
                return this.folderOpenIcon;
            }
            else if (node.Tag is ServerMenuTreeNode)
            {
                return this.menuIcon;
            }
            else if (node.Tag is ServerApplicationPackageTreeNode)
            {
                return this.applicationPackageIcon;
            }
            // Tags not handled above, including a null tag, fall through to the base
            // NodeStateIcon's icon.
            return base.GetIcon(node);
        }

        /// <summary>
        /// Chooses among the three images of a set by the object's type: User, Fragment or Machine.
        /// Any other type throws NotImplementedException, which then propagates out of GetIcon.
        /// </summary>
        private Image GetTypedImage(ServerObjectTreeNode flowNode, Image userImage, Image fragmentImage, Image machineImage)
        {
            switch (flowNode.Type)
            {
                case Flow.Communication.DC.WorkflowAdministration.ServerObjectType.User:
                    return userImage;
                case Flow.Communication.DC.WorkflowAdministration.ServerObjectType.Fragment:
                    return fragmentImage;
                case Flow.Communication.DC.WorkflowAdministration.ServerObjectType.Machine:
                    return machineImage;
                default:
                    throw new System.NotImplementedException();
            }
        }
    }
}
