/*
 * Builds role trees for the designer from environment roles and application package roles, and
 * fills a user's roles and groups with package data. Environment roles come through a presenter
 * that exists only after ProvideSession, so methods that need them must run after a session is
 * given. Package roles come through an application package service created in the constructor and
 * are added only when that service reports package mode. Roles are grouped into named domains, one
 * for the environment and one per package, which GetTreeModel turns into checkable tree nodes. The
 * instance registers itself with the session handler on creation and unregisters on Dispose.
 */
using ElbeRix.Flow.Client.Admin;
using ElbeRix.Flow.Communication.DC;
using ElbeRix.Flow.Communication.DC.ApplicationPackageConfiguration;
using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;
using ElbeRix.Flow.Designer.Interfaces;
using ElbeRix.Flow.Designer.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using TreeNode = ElbeRix.Flow.Designer.Model.TreeNode;

namespace ElbeRix.Flow.Designer.Services
{
    public class RolesService : IDisposable, ISessionDependentObject, IRolesService
    {
        private readonly Elberix.Flow.Studio.Common.IProgressService progressService;
        private readonly Presenter.Interfaces.IApplicationPackageConfigurationPresenter applicationPackagePresenter;

        /// <summary>
        /// Creates the package service with the local feature flags and registers for session
        /// callbacks; Presenter stays null until ProvideSession runs.
        /// </summary>
        public RolesService(Elberix.Flow.Studio.Common.IProgressService progressService,
            Presenter.Interfaces.IApplicationPackageConfigurationPresenter applicationPackagePresenter)
        {
            this.progressService = progressService;
            this.applicationPackagePresenter = applicationPackagePresenter;
            ApplicationPackageService = new ApplicationPackageService(progressService, applicationPackagePresenter, ElbeRix.Coding.FeatureFlags.FeatureSet.Local.GetFeatureFlags());
            SessionHandler.Current.RegisterSessionDependentObject(this);
        }

        public IApplicationPackageService ApplicationPackageService { get; set; }

        /// <summary>
        /// Set by ProvideSession; GetSharedRoleDomains and GetSharedRoleTreesByApplicationPackage
        /// read environment roles through it.
        /// </summary>
        public Presenter.BasicAdminPresenter Presenter { get; set; }

        /// <summary>
        /// Filled by AppendPackageUserDetails on every call, even outside package mode.
        /// </summary>
        public ElbeRix.Flow.Communication.DC.ApplicationPackageConfiguration.SharedApplicationPackageUserDetails PackageUserDetails { get; private set; }

        /// <summary>
        /// Returns a delegate that decides whether a node inherits children by walking up the tree:
        /// a domain node gives false, a role tree gives its InheritChildren value when set, and any
        /// other node defers to its parent. Example: a role under a tree with InheritChildren true
        /// gives true.
        /// </summary>
        public Func<TreeNode, bool> GetInheritChildrenFromRoleTreeFunction()
        {
            // Declared before assignment so the anonymous method can call itself through the
            // captured variable.
            Func<TreeNode, bool> inheritChildren = null;
            inheritChildren = delegate (TreeNode n)
            {
                return !(n.Model is SharedRoleDomain) ? (n.Model as SharedRoleTree)?.InheritChildren ?? inheritChildren(n.Parent as TreeNode) : false;
            };

            return inheritChildren;
        }

        /// <summary>
        /// One root node per domain. The label takes the first available of domain Name, tree
        /// DisplayName or role DisplayName, and a node is checked only when it is a role whose Path
        /// matches a given role.
        /// </summary>
        public TreeModel GetTreeModel(List<SharedRoleDomain> sharedRoleDomains, IEnumerable<SharedRole> checkedOrUserRoles)
        {
            return new TreeModel(sharedRoleDomains.Select(r => new TreeNode(r, c => (c.Model as SharedRoleDomain)?.Name ?? (c.Model as SharedRoleTree)?.DisplayName ?? (c.Model as SharedRole)?.DisplayName
                    , c=> ExpandedChildren(c), c => (c.Model is SharedRole && checkedOrUserRoles.Any(cr => cr.Path == (c.Model as SharedRole)?.Path)) ? CheckState.Checked : CheckState.Unchecked
            )));
        }

        /// <summary>
        /// Child source by node type: a domain gives its role trees, a tree gives its roles, and a
        /// role gives its children.
        /// </summary>
        private static IEnumerable<object> ExpandedChildren(TreeNode c)
        {
            if (c.Model is SharedRoleDomain)
            {
                return (c.Model as SharedRoleDomain)?.RoleTrees;
            }
            if (c.Model is SharedRoleTree)
            {
                return (c.Model as SharedRoleTree).Roles;
            }
            return (c.Model as SharedRole)?.Children as IEnumerable<object>;
        }

        /// <summary>
        /// Guid.Empty means environment roles only; any other identifier gives that package's roles
        /// only, with no environment domain.
        /// </summary>
        public async Task<List<SharedRoleDomain>> GetSharedRoleDomainsForMenu(Guid applicationPackageId)
        {
            if (applicationPackageId == Guid.Empty)
            {
                return await GetSharedRoleDomains(true, false);
            }
            return await GetSharedRoleDomains(false, true, new List<Guid> { applicationPackageId });
        }

        /// <summary>
        /// Builds domains in order: the "Environment" domain first when requested, then one domain
        /// per package. A null includedPackages keeps every package, while an empty list keeps
        /// none.
        /// </summary>
        public async Task<List<SharedRoleDomain>> GetSharedRoleDomains(bool includeEnvironmentRoles, bool includePackageRoles, List<Guid> includedPackages = null)
        {
            List<SharedRoleDomain> sharedRoleDomains = new List<SharedRoleDomain>();

            if (includeEnvironmentRoles)
            {
                var environmentRoleTrees = await Presenter.GetEnvironmentRoleTrees();
                sharedRoleDomains.Add(new SharedRoleDomain() { RoleTrees = environmentRoleTrees.ToList(), Name = "Environment" });
            }

            if (ApplicationPackageService.IsApplicationPackage && includePackageRoles)
            {
                var allApplicationPackageRoleTrees = await ApplicationPackageService.GetApplicationPackageRoleTrees();

                foreach (var applicationRoles in allApplicationPackageRoleTrees)
                {
                    // Packages with no role trees get no domain.
                    if (applicationRoles.SharedRoleTrees != null && applicationRoles.SharedRoleTrees.Count > 0)
                    {
                        if (includedPackages == null || includedPackages.Contains(applicationRoles.ApplicationPackageId))
                        {
                            sharedRoleDomains.Add(new SharedRoleDomain() { Name = applicationRoles.ApplicationPackageName, RoleTrees = applicationRoles.SharedRoleTrees });
                        }
                    }
                }
            }

            return sharedRoleDomains;
        }

        /// <summary>
        /// Fetches the user's package details under a progress display, then appends package roles
        /// and group names to the given lists only in package mode; a null list is left alone.
        /// </summary>
        public async Task AppendPackageUserDetails(List<SharedRole> rolesForUser, List<string> groups, string login)
        {
            PackageUserDetails = await progressService.ExecuteWithProgress(applicationPackagePresenter.GetApplicationPackageUserDetails(login));

            if (ApplicationPackageService.IsApplicationPackage)
            {
                if (rolesForUser != null)
                {
                    foreach (var sharedRole in ApplicationPackageService.GetApplicationPackagesRolesForUser(PackageUserDetails))
                    {
                        rolesForUser.Add(sharedRole);
                    }
                }

                if (groups != null)
                {
                    AddApplicationPackageGroups(groups, PackageUserDetails);
                }
            }
        }

        /// <summary>
        /// Outside package mode, or for Guid.Empty, returns environment role trees instead of a
        /// package's.
        /// </summary>
        public async Task<List<SharedRoleTree>> GetSharedRoleTreesByApplicationPackage(Guid applicationPackageId)
        {
            if (!ApplicationPackageService.IsApplicationPackage || applicationPackageId == Guid.Empty)
            {
                return (await Presenter.GetEnvironmentRoleTrees()).ToList();
            }

            return await ApplicationPackageService.GetRoleTreesForApplicationPackage(applicationPackageId);
        }

        /// <summary>
        /// When the server object sits in an application package folder, only that package's roles
        /// are offered; otherwise, including when the object or its metadata is not found, only
        /// environment roles are.
        /// </summary>
        public async Task<List<SharedRoleDomain>> GetSharedRoleDomainsForFlowServerObject(Guid flowServerObjectId)
        {
            var includeEnvironmentRoles = true;
            var includedPackagesList = new List<Guid>();

            if (ApplicationPackageService.IsApplicationPackage)
            {
                var serverObject = applicationPackagePresenter?.GetServerObjectOrNull(flowServerObjectId);
                if (serverObject is not null && serverObject.MetaData is not null)
                {
                    var appPackageFolder = ApplicationPackageService.GetCurrentAppPackageFolder(serverObject.MetaData!.FolderIdentifier);

                    if (appPackageFolder is not null)
                    {
                        var appPackage = await applicationPackagePresenter.GetApplicationPackageByFolderId(appPackageFolder!.Identifier);
                        includedPackagesList.Add(appPackage.Identifier);
                        includeEnvironmentRoles = false;
                    }
                }
            }

            // The two flags are always opposite, so exactly one kind of role source is used.
            return await GetSharedRoleDomains(includeEnvironmentRoles, !includeEnvironmentRoles, includedPackagesList);
        }

        /// <summary>
        /// Gives the service its session; a new session replaces the presenter.
        /// </summary>
        public void ProvideSession(AdminSession adminSession)
        {
            Presenter = new Presenter.BasicAdminPresenter(adminSession);
        }

        public void SessionEnded(bool hard)
        {
        }

        /// <summary>
        /// Always reports that unloading succeeded, since the service keeps nothing that must be
        /// released.
        /// </summary>
        public bool TryUnloadSessionDependencies()
        {
            return true;
        }

        private void AddParentNodeForEnvironmentRoles(List<SharedRoleTree> sharedRoleTreesToFill)
        {
            var parent = new SharedRoleTree()
            {
                DisplayName = "Environment",
            };

            foreach (var r in sharedRoleTreesToFill)
            {
                var sharedRoles = new List<SharedRole>();

                sharedRoles.Add(new SharedRole()
                {
                    DisplayName = r.DisplayName,
                    Children = r.Roles,
                });

                if (parent.Roles == null)
                {
                    parent.Roles = new List<SharedRole>();
                }

                parent.Roles.AddRange(sharedRoles);
            }

            sharedRoleTreesToFill.Clear();
            sharedRoleTreesToFill.Add(parent);
        }

        /// <summary>
        /// Group names are the display names of the user's package role trees, with duplicates
        /// removed within this batch but not against names already in the list.
        /// </summary>
        private void AddApplicationPackageGroups(List<string> groups, SharedApplicationPackageUserDetails packageUserDetails)
        {
            var applicationRoles = packageUserDetails?.ApplicationPackagesRoleGroups ?? new List<SharedApplicationPackageRoleTrees>();

            groups.AddRange(applicationRoles?.SelectMany(r => r.SharedRoleTrees?.Select(p => p.DisplayName) ?? Enumerable.Empty<string>()).Distinct());
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Unregisters from the session handler, and disposes the package service only when it is
        /// the concrete ApplicationPackageService.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing) return;

            SessionHandler.Current.UnregisterSessionDependentObject(this);
            if (ApplicationPackageService is ApplicationPackageService appPackageService)
            {
                appPackageService.Dispose();
            }
        }
    }
}
