/*
 * Role lookups for the designer, mostly asynchronous. It returns role domains for a menu or a
 * server object, or filtered by environment and package roles and optionally limited to given
 * packages. It also returns role trees per application package and appends package user details
 * for a login and its groups to a role list. It carries an application package service and an
 * admin presenter, and supplies a predicate on tree nodes for inheriting children.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ElbeRix.Flow.Communication.DC;
using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Flow.Designer.Interfaces;
using ElbeRix.Flow.Designer.Model;
using ElbeRix.Flow.Designer.Presenter;

namespace ElbeRix.Flow.Designer.Services
{
    public interface IRolesService
    {
        IApplicationPackageService ApplicationPackageService { get; set; }
        BasicAdminPresenter Presenter { get; set; }
        Func<TreeNode, bool> GetInheritChildrenFromRoleTreeFunction();
        Task<List<SharedRoleDomain>> GetSharedRoleDomainsForMenu(Guid applicationPackageId);
        Task<List<SharedRoleDomain>> GetSharedRoleDomains(bool includeEnvironmentRoles, bool includePackageRoles,              
            List<Guid> includedPackages = null);
        Task AppendPackageUserDetails(
            List<SharedRole> rolesForUser, List<string> groups, string login);      
        Task<List<SharedRoleTree>> GetSharedRoleTreesByApplicationPackage(Guid applicationPackageId);
        Task<List<SharedRoleDomain>> GetSharedRoleDomainsForFlowServerObject(Guid flowServerObjectId);
    }
}
