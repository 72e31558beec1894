using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Aga.Controls.Tree;
using Elberix.Flow.Studio.Common;
using ElbeRix.Flow.Communication.DC;
using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Flow.Communication.DC.ApplicationPackageConfiguration;
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;
using ElbeRix.Flow.Connector.Designer;
using ElbeRix.Flow.Designer.Presenter.Interfaces;

namespace ElbeRix.Flow.Designer.Interfaces
{
    /// <summary>
    /// Application package lookups. Synchronous checks are mixed with Task-returning role tree
    /// calls, which callers must await.
    /// </summary>
    public interface IApplicationPackageService
    {
        IApplicationPackageConfigurationPresenter ApplicationPackagePresenter { get; }

        Boolean IsApplicationPackage { get; }
       
        IProgressService ProgressService { get; }

        /// <summary>
        /// Each package has its own connector provider, looked up by package id.
        /// </summary>
        IConnectorProvider GetConnectorProvider(Guid applicationPackageId);

        /// <summary>
        /// Compares a tree node against a target node of the Aga tree.
        /// </summary>
        Boolean NodeIsAlreadyMemberApplicationPackageFolder(Node node, Node targetNode);

        /// <summary>
        /// This takes a folder id, not a package id, to locate the package.
        /// </summary>
        bool FlowServerObjectIsInApplicationPackage(Guid flowServerObjectId, Guid targetFolderId);

        /// <summary>
        /// Returns all roles from all domains that are in the application package with this target folder id
        /// </summary>        
        List<SharedRole> GetApplicationPackagesRolesForUser(SharedApplicationPackageUserDetails packageUserDetails);

        /// <summary>
        /// Returns the App package folder node with the current folder id from the task db
        /// </summary>
        /// <param name="folderId">Folder id for which to return the folder node</param>
        SharedApplicationPackageFolder GetCurrentAppPackageFolder(Guid folderId);

        /// <summary>
        /// Retrieves all SharedRoleTrees for the selected application package
        /// </summary>
        Task<List<SharedRoleTree>> GetRoleTreesForApplicationPackage(Guid applicationPackageId);

        /// <summary>
        /// Checks all dragged nodes together against the node at the drop position.
        /// </summary>
        Boolean CanMoveAppPackageOrItsChild(Node[] nodes, Node dropPositionNode);

        /// <summary>
        /// Decides by package id and item id whether an item lies outside the package menu.
        /// </summary>
        Boolean IsObjectExternalToPackageMenu(Guid applicationPackageId, Guid itemId);

        /// <summary>
        /// Retrieves all shared role trees for all App Packages that are accessible for the current user
        /// </summary>
        Task<List<SharedApplicationPackageRoleTrees>> GetApplicationPackageRoleTrees();
    }
}
