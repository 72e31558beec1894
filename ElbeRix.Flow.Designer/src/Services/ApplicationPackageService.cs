/*
 * Answers application-package questions for the designer: which role trees and roles belong to a
 * package, whether tree nodes may be dragged into or out of package folders, which package or
 * folder a server object belongs to, and which connector provider applies. Role data comes from
 * the presenter's async calls, each wrapped in the progress service. Object and folder lookups
 * read the presenter's admin session, while the update method uses the WorkflowAdminSession
 * property, which ProvideSession sets and SessionEnded clears. The instance registers with the
 * current session handler when constructed and unregisters only in Dispose, so Dispose must run to
 * stop session notifications.
 */
using Aga.Controls.Tree;
using Elberix.Flow.Studio.Common;
using ElbeRix.Coding.FeatureFlags;
using ElbeRix.Flow.Client.Admin;
using ElbeRix.Flow.Client.Admin.Providers;
using ElbeRix.Flow.Communication.DC;
using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Flow.Communication.DC.ApplicationPackageConfiguration;
using ElbeRix.Flow.Communication.DC.Extensions;
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;
using ElbeRix.Flow.Connector.Designer;
using ElbeRix.Flow.Designer.Interfaces;
using ElbeRix.Flow.Designer.Model;
using ElbeRix.Flow.Designer.Model.Nodes;
using ElbeRix.Flow.Designer.Presenter.Extensions;
using ElbeRix.Flow.Designer.Presenter.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ElbeRix.Flow.Designer.Services
{
    public class ApplicationPackageService : IApplicationPackageService, ISessionDependentObject, IDisposable
    {
        /// <summary>
        /// Registration happens here, so the session handler holds this instance from construction
        /// until Dispose.
        /// </summary>
        public ApplicationPackageService(IProgressService progressService, IApplicationPackageConfigurationPresenter applicationPackageConfigurationPresenter, HashSet<FlowFeature> flowFeatures)
        {
            ProgressService = progressService;
            ApplicationPackagePresenter = applicationPackageConfigurationPresenter;
            FlowFeatures = flowFeatures;

            SessionHandler.Current.RegisterSessionDependentObject(this);
        }

        public IProgressService ProgressService { get; private set; }
        public IApplicationPackageConfigurationPresenter ApplicationPackagePresenter { get; private set; }
        /// <summary>
        /// Null until ProvideSession runs and again after SessionEnded, and
        /// UpdateApplicationPackageIdForFsoOrWorkflowHeader uses it without a null check.
        /// </summary>
        public IWorkflowAdminSession WorkflowAdminSession { get; private set; }
        public HashSet<FlowFeature> FlowFeatures { get; private set; }

        public virtual bool IsApplicationPackage
        {
            get
            {
                // Package behaviour is switched by this feature flag, which is read from the set
                // given to the constructor.
                return FlowFeatures.Contains(FlowFeature.ApplicationPackage);
            }
        }

        /// <summary>
        /// Fetches the role trees of all packages and keeps the first entry whose package id
        /// matches. An unknown id gives an empty list rather than null, and a match returns that
        /// entry's own list.
        /// </summary>
        public async Task<List<SharedRoleTree>> GetRoleTreesForApplicationPackage(Guid applicationPackageId)
        {
            var appPackageRoleTrees = await ProgressService.ExecuteWithProgress(ApplicationPackagePresenter.GetApplicationPackagesRoleTrees());

            var appPackageRoleTree = appPackageRoleTrees.FirstOrDefault(r => r.ApplicationPackageId == applicationPackageId);

            if (appPackageRoleTree == null)
            {
                return new List<SharedRoleTree>();
            }
            return appPackageRoleTree.SharedRoleTrees;
        }

        /// <summary>
        /// Null details give an empty result, and trees whose Roles is null are skipped. Each
        /// tree's roles are tagged with their package id and flattened before being appended, so
        /// the result concatenates roles across every package in input order.
        /// </summary>
        public List<SharedRole> GetApplicationPackagesRolesForUser(SharedApplicationPackageUserDetails packageUserDetails)
        {
            var appPackagesRoleTrees = packageUserDetails?.ApplicationPackagesRoleGroups ?? new List<SharedApplicationPackageRoleTrees>();

            var roles = new List<SharedRole>();
            foreach (var appPackagesRoleTree in appPackagesRoleTrees)
            {
                foreach (var roleTree in appPackagesRoleTree.SharedRoleTrees)
                {
                    if (roleTree.Roles != null)
                    {
                        roles.AddRange(roleTree.Roles.ToSharedApplicationPackageRoles(appPackagesRoleTree.ApplicationPackageId).GetFlattenRoles());
                    }
                }
            }
            return roles;
        }

        /// <summary>
        /// Walks from the node up through Parent, including the node itself, and stops at the first
        /// package folder that passes the lock filter; a null node gives false.
        /// </summary>
        private bool NodeOrParentIsApplicationPackage(Node node, bool locked)
        {
            while (node != null)
            {
                if (SingleNodeIsApplicationPackage(node, locked))
                {
                    return true;
                }

                node = node.Parent;
            }
            return false;
        }

        /// <summary>
        /// Refuses the drop when a dragged node or any descendant is a locked package folder, a
        /// dragged node is package settings, the target or an ancestor is a locked package, an
        /// unlocked package folder is dragged into any package, or a dragged node sits under a
        /// locked package. Example: dragging an unlocked package folder onto a plain folder whose
        /// parent is an unlocked package is refused by the check at the fourth condition.
        /// </summary>
        public bool CanMoveAppPackageOrItsChild(Node[] nodes, Node dropPositionNode)
        {
            // The array must hold at least one element, because the first one is read before
            // anything else.
            var node = nodes[0];
            var queue = new Queue<Node>();

            foreach (var n in nodes)
            {
                queue.Enqueue(n);
            }
            queue.Enqueue(node);

            // Set when the walk meets any package folder. Locked ones have already returned false,
            // so by the later checks a true value means an unlocked package folder is among the
            // dragged nodes or their descendants.
            var lockedParentWithUnlockedChild = false;

            // Breadth-first walk over the dragged nodes and all their descendants reached through
            // Nodes.
            while (queue.Count() > 0)
            {
                var item = queue.Dequeue();

                if (SingleNodeIsApplicationPackage(item, true))
                {
                    return false;
                }
                if (SingleNodeIsApplicationPackage(item, false))
                {
                    lockedParentWithUnlockedChild = true;
                }

                foreach (var n in item.Nodes)
                {
                    queue.Enqueue(n);
                }
            }

            if (NodeIsApplicationPackage(dropPositionNode))
            {
                if (nodes.Any(n => n.IsApplicationPackageSettings()))
                {
                    return false;
                }
            }

            if (nodes.Any(n => n.IsApplicationPackageSettings()))
            {
                return false;
            }

            // An unlocked package folder may not be nested inside another package, whether the
            // target is the package itself or something below it.
            if (NodeOrParentIsApplicationPackage(dropPositionNode, false) && lockedParentWithUnlockedChild)
            {
                return false;
            }

            // Nothing may be dropped into a locked package or anywhere below one.
            if (NodeOrParentIsApplicationPackage(dropPositionNode, true))
            {
                return false;
            }

            // Every dragged node's ancestors are checked for a locked package.
            if (nodes.Any(n => NodeOrParentIsApplicationPackage(n, true)))
            {
                return false;
            }

            return true;
        }

        private bool NodeIsApplicationPackage(Node node)
        {
            if (node is ServerApplicationPackageFolderTreeNode)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// With locked true only locked package folders match; with locked false every package
        /// folder matches, whatever its lock state.
        /// </summary>
        private bool SingleNodeIsApplicationPackage(Node node, bool locked)
        {
            if (node is ServerApplicationPackageFolderTreeNode n)
            {

                if ((n.Locked && locked) || !locked)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True only when both nodes are package folders with non-empty identifiers and the same
        /// FolderIdentifier; for example, a package folder compared with a target that shares its
        /// folder id returns true.
        /// </summary>
        public bool NodeIsAlreadyMemberApplicationPackageFolder(Node node, Node targetNode)
        {
            if (targetNode is ServerApplicationPackageFolderTreeNode targ)
            {
                if (targ.Identifier == Guid.Empty)
                    return false;

                if (node is ServerApplicationPackageFolderTreeNode sourceNode)
                {
                    if (sourceNode.Identifier == Guid.Empty)
                        return false;

                    return sourceNode.FolderIdentifier == targ.FolderIdentifier;
                }

            }

            return false;
        }

        public bool FlowServerObjectIsInApplicationPackage(Guid flowServerObjectId, Guid targetFolderId)
        {
            // SingleOrDefault throws if two server objects share the identifier; null sessions or
            // lists fall through to null through the conditional operators.
            var fso = ApplicationPackagePresenter.AdminSession.WorkflowAdminSession?.ServerObjects?.Where(fso => fso.Identifier == flowServerObjectId)?.SingleOrDefault();
            var folder = ApplicationPackagePresenter.AdminSession.ApplicationPackageConfigurationSession.ApplicationPackageFolders.FirstOrDefault(f => f.FolderIdentifier == targetFolderId);

            // A missing object or an unknown folder id both give false.
            if (folder == null || fso == null)
                return false;

            return fso.MetaData.FolderIdentifier == folder.FolderIdentifier;
        }

        public SharedApplicationPackageFolder GetCurrentAppPackageFolder(Guid folderId)
        {
            // Gives null when no folder has the id and throws when more than one does.
            return ApplicationPackagePresenter.AdminSession.ApplicationPackageConfigurationSession.ApplicationPackageFolders.Where(f => f.FolderIdentifier == folderId).SingleOrDefault();
        }

        /// <summary>
        /// The steps run in order: read the object off the UI thread, write the package id to the
        /// object and its workflow header, then reload server objects so the session shows the
        /// change. Each step runs under the progress service, and a missing object is passed on as
        /// null.
        /// </summary>
        public async Task UpdateApplicationPackageIdForFsoOrWorkflowHeader(Guid applicationPackageId, Guid fsoId)
        {
            var fso = await ProgressService.ExecuteWithProgress(Task.Run(() => WorkflowAdminSession.GetServerObjectOrNull(fsoId)));

            await ProgressService.ExecuteWithProgress(ApplicationPackagePresenter.UpdateFlowServerObjectAndWorkflowHeader(applicationPackageId, fso));
            await ProgressService.ExecuteWithProgress(Task.Run(() => { WorkflowAdminSession.ReloadServerObjects(true); }));
        }

        private SharedFlowServerFolder GetFolderById(Guid folderId)
        {
            return WorkflowAdminSession?.ServerFolders?.Where(f => f.Identifier == folderId)?.SingleOrDefault();
        }

        public async Task<List<SharedApplicationPackageRoleTrees>> GetApplicationPackageRoleTrees()
        {
            var trees = await ProgressService.ExecuteWithProgress(ApplicationPackagePresenter.GetApplicationPackagesRoleTrees());

            // A null result and an empty result are both turned into a fresh empty list, so
            // callers never receive null.
            if (trees == null)
            {
                return new List<SharedApplicationPackageRoleTrees>();
            }

            var result = trees.ToList();

            if (!result.Any())
            {
                return new List<SharedApplicationPackageRoleTrees>();
            }

            return result;
        }

        /// <summary>
        /// Returns true unless the object is found and already carries the menu's package id, so an
        /// unknown object id counts as external.
        /// </summary>
        public bool IsObjectExternalToPackageMenu(Guid menuApplicationPackageId, Guid objectId)
        {
            var includeInPackage = true;
            var fso = ApplicationPackagePresenter.AdminSession.WorkflowAdminSession?.ServerObjects?.Where(fso => fso.Identifier == objectId)?.SingleOrDefault();
            if (fso != null)
            {
                if (fso.ApplicationPackageId.Equals(menuApplicationPackageId))
                {
                    includeInPackage = false;
                }
            }

            return includeInPackage;
        }

        public void ProvideSession(AdminSession adminSession)
        {
            // Only the workflow session is kept; the other lookups go through the presenter's
            // admin session.
            this.WorkflowAdminSession = adminSession.WorkflowAdminSession;
        }

        public void SessionEnded(bool hard)
        {
            this.WorkflowAdminSession = null;
        }

        public bool TryUnloadSessionDependencies()
        {
            // Nothing here needs releasing, so the session handler may always unload it.
            return true;
        }

        public IConnectorProvider GetConnectorProvider(Guid applicationPackageId)
        {
            // With the feature on and a non-empty id, connectors come from the package
            // configuration session scoped to that package. Otherwise the workflow session's
            // provider is used.
            if (IsApplicationPackage && applicationPackageId != Guid.Empty)
            {
                return new ApplicationPackageSessionConnectorProvider(ApplicationPackagePresenter.AdminSession.ApplicationPackageConfigurationSession, applicationPackageId);
            }
            return ApplicationPackagePresenter.AdminSession.WorkflowAdminSession.ConnectorProvider;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Dispose(false) does nothing; the instance is unregistered only when Dispose() is
            // called.
            if (!disposing)
            {
                return;
            }

            SessionHandler.Current.UnregisterSessionDependentObject(this);
        }
    }
}
