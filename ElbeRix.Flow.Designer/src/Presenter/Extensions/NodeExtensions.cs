/*
 * Classifies tree nodes in the server content tree by their role in application packages and
 * decides whether a selection may be exported. Model nodes are checked by their type and parent
 * chain, while TreeNodeAdv nodes are checked through the model object in their Tag.
 * IsExportEnabled combines these checks with the subscription check from ServerContentTreeHelper.
 */
namespace ElbeRix.Flow.Designer.Presenter.Extensions
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Aga.Controls.Tree;

    using ElbeRix.Flow.Designer.Model.Nodes;
    using ElbeRix.Flow.Designer.Presenter.Helpers;

    #endregion

    public static class NodeExtensions
    {
        #region Public Methods and Operators

        private static bool IsApplicationPackageFolderNode(this Node node)
        {
            return node is ServerApplicationPackageFolderTreeNode;
        }

        private static bool IsApplicationPackageFolderNodeChild(this Node node)
        {
            // Recurses up the parent chain and returns true when any ancestor is a package folder,
            // so a folder node itself only counts if it sits inside another folder.
            return node?.Parent != null && (node.Parent.IsApplicationPackageFolderNode() || node.Parent.IsApplicationPackageFolderNodeChild());
        }

        public static Guid ApplicationPackageIdOrEmpty(this Node node)
        {
            if (node == null)
            {
                return Guid.Empty;
            }

            // Returns the identifier of the nearest package folder at or above the node, and
            // Guid.Empty once a null parent is reached. For example, a node two levels under a
            // folder with identifier X returns X.
            return (node as ServerApplicationPackageFolderTreeNode)?.ApplicationPackageIdentifier ?? node.Parent.ApplicationPackageIdOrEmpty();
        }

        public static ServerApplicationPackageFolderTreeNode SingleSelectedApplicationPackageFolderOrNull(this List<Node> selectedNodes)
        {
            // A null list is treated as empty, so the result is null rather than an exception.
            selectedNodes = selectedNodes ?? new List<Node>();
            if (selectedNodes.Count != 1)
           {
                return null;
           }

            return selectedNodes[0] as ServerApplicationPackageFolderTreeNode;
        }

        public static bool IsApplicationPackageSettings(this Node node)
        {
            return node is ServerApplicationPackageTreeNode;
        }

        public static bool IsApplicationPackageFolderOrPackageSettings(this TreeNodeAdv node)
        {
            if (node.Tag is ServerApplicationPackageTreeNode || node.Tag is ServerApplicationPackageFolderTreeNode)
            {
                return true;
            }

            return false;
        }

        public static bool IsApplicationPackagePackageSetting(this TreeNodeAdv node)
        {
            if (node.Tag is ServerApplicationPackageTreeNode)
            {
                return true;
            }

            return false;
        }

        public static bool IsExportEnabled(this TreeNodeAdv advNode, List<Node> selectedNodes, bool allowDrop)
        {
            if (!selectedNodes.Any())
            {
                return false;
            }

            if (!allowDrop)
            {
                return false;
            }

            // Anything inside a subscription is not exportable, whatever else is selected.
            if (advNode.IsSubscribedOrChildOfSubscribed())
            {
                return false;
            }

            if (selectedNodes.Count > 1)
            {
                // A folder may be exported on its own but not as part of a multiple selection.
                if (selectedNodes.Any(n => n.IsApplicationPackageFolderNode()))
                {
                    return false;
                }
            }

            // Nodes inside a package folder are rejected even when they are selected on their own.
            if (selectedNodes.Any(n => n.IsApplicationPackageFolderNodeChild()))
            {
                return false;
            }

            return true;
        }

        #endregion
    }
}
