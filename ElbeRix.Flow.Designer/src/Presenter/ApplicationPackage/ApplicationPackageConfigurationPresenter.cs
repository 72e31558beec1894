/*
 * Gives the designer an application-package layer over an AdminSession: each read or save is
 * forwarded to the session's application-package, workflow or menu sub-session, mostly wrapped in
 * Task.Run so callers await it instead of blocking on the call. The session is not created here;
 * ProvideSession stores it and SessionEnded clears it, so calls made before ProvideSession or
 * after SessionEnded see a null AdminSession. Locking and unlocking set a package's lock status
 * and then invalidate the workflow cache for the latest version of each listed tree node.
 * CanMoveMenuFromApplicationPackage combines menu, folder and server object lookups to decide
 * whether a menu may leave its package.
 */
using ElbeRix.Flow.Client.Admin;
using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Flow.Communication.DC.ApplicationPackageConfiguration;
using ElbeRix.Flow.Communication.DC.MenuConfiguration;
using ElbeRix.Flow.Communication.DC.Portal.Models;
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;
using ElbeRix.Flow.Connector.Designer;
using ElbeRix.Flow.Designer.Model;
using ElbeRix.Flow.Designer.Presenter.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace ElbeRix.Flow.Designer.Presenter.ApplicationPackage
{
    /// <summary>
    /// Implements both the session-dependent contract and the presenter interface;
    /// ApplicationPackagePropertyPresenter derives from it to add property validation.
    /// </summary>
    public class ApplicationPackageConfigurationPresenter : ISessionDependentObject, IApplicationPackageConfigurationPresenter
    {
        /// <summary>
        /// Set only by ProvideSession and reset to null by SessionEnded; members using ?. then
        /// return null, while the others need it to be set.
        /// </summary>
        public AdminSession AdminSession { get; private set; }

        public const string DEFAULT_APPLICATION_PACKAGE_NAME = "Package Settings";

        /// <summary>
        /// Virtual so a subclass can supply another provider; by default it reads the workflow
        /// admin session's connector provider on every access, nothing is cached here.
        /// </summary>
        public virtual IConnectorProvider EnvironmentConnectorProvider
        {
            get
            {
                return AdminSession.WorkflowAdminSession.ConnectorProvider;
            }
        }

        /// <summary>
        /// Read from the flow server contact of the current session on each call, so it needs
        /// AdminSession to be set.
        /// </summary>
        public IEnumerable<string> GetLanguageCodes()
        {
            return AdminSession.FlowSession.FlowServerContact.LanguageCodes;
        }

        /// <summary>
        /// The four Save methods taking an identifier and a list share one shape: the list is
        /// passed unchanged to the session on a thread-pool thread and the session's nullable bool
        /// is returned as is, so null is a third outcome besides true and false.
        /// </summary>
        public Task<bool?> SaveApplicationPackageRoleGroups(Guid applicationPackageIdentifier, List<SharedRoleTree> roleGroups)
        {
            return Task.Run(() =>
            {
                return AdminSession.ApplicationPackageConfigurationSession.SaveApplicationPackageRoleGroups(applicationPackageIdentifier, roleGroups);
            });
        }

        public Task<bool?> SaveApplicationPackageProperties(Guid applicationPackageIdentifier, List<SharedCustomProperty> properties)
        {
            return Task.Run(() =>
            {
                return AdminSession.ApplicationPackageConfigurationSession.SaveApplicationPackageProperties(applicationPackageIdentifier, properties);
            });
        }

        public Task<bool?> SaveApplicationPackagePortalTabs(Guid applicationPackageIdentifier, List<Guid> portalTabsCodes)
        {
            return Task.Run(() =>
            {
                return AdminSession.ApplicationPackageConfigurationSession.SaveApplicationPackagePortalTabs(applicationPackageIdentifier, portalTabsCodes);
            });
        }

        public Task<bool?> SaveApplicationPackageConnectors(Guid applicationPackageIdentifier, List<SharedApplicationPackageConnector> connectors)
        {
            return Task.Run(() =>
            {
                return AdminSession.ApplicationPackageConfigurationSession.SaveApplicationPackageConnectors(applicationPackageIdentifier, connectors);
            });
        }

        /// <summary>
        /// Renames a package in two saves: first the server folder whose Identifier equals the
        /// package's FolderIdentifier, then the package's basic configuration. Returns null on
        /// success or a message naming the step that failed; a missing folder stops before any
        /// save, but when only the second save fails the folder rename has already been saved.
        /// </summary>
        public Task<string> SaveApplicationPackageName(SharedApplicationPackageBasic applicationPackageBasic, string applicationPackageName)
        {
            return Task.Run(() =>
            {
                var sharedFlowServerFolder = AdminSession.WorkflowAdminSession.ServerFolders.FirstOrDefault(f => f.Identifier == applicationPackageBasic.FolderIdentifier);
                if (sharedFlowServerFolder == null)
                {
                    return "Unable to find application package folder";
                }
                sharedFlowServerFolder.Name = applicationPackageName;
                bool saveServerFolder = AdminSession.WorkflowAdminSession.SaveServerFolder(sharedFlowServerFolder);
                if (!saveServerFolder)
                {
                    return "Unable to save application package folder";
                }
                // The new name is assigned to the passed object before SaveConfiguration so that
                // the configuration save carries it.
                applicationPackageBasic.Name = applicationPackageName;
                bool saveConfiguration = AdminSession.ApplicationPackageConfigurationSession.SaveConfiguration(applicationPackageBasic);
                if (!saveConfiguration)
                {
                    return "Unable to save application package name";
                }
                else
                {
                    return null;
                }
            });
        }

        public Task<bool> SaveApplicationPackageBasicConfiguration(SharedApplicationPackageBasic applicationPackageBasic)
        {
            return Task.Run(() =>
            {
                return AdminSession.ApplicationPackageConfigurationSession.SaveConfiguration(applicationPackageBasic);
            });
        }

        /// <summary>
        /// Defined entirely through GetBasicApplicationPackageFromSessionOrNull, so it answers
        /// false instead of failing when no session is set.
        /// </summary>
        public bool ApplicationPackageExistInSession(Guid applicationPackageId)
        {
            return GetBasicApplicationPackageFromSessionOrNull(applicationPackageId) != null;
        }

        /// <summary>
        /// Returns null when there is no session, no package sub-session or no loaded basic list,
        /// so it may be called before ProvideSession; with duplicate identifiers the first match
        /// wins.
        /// </summary>
        public SharedApplicationPackageBasic GetBasicApplicationPackageFromSessionOrNull(Guid applicationPackageId)
        {
            if (AdminSession == null || AdminSession.ApplicationPackageConfigurationSession == null || AdminSession.ApplicationPackageConfigurationSession.ApplicationPackageBasicConfigurations == null)
            {
                return null;
            }

            return AdminSession.ApplicationPackageConfigurationSession.ApplicationPackageBasicConfigurations.FirstOrDefault(x => x.Identifier == applicationPackageId);
        }

        /// <summary>
        /// The ?. chain makes the task's result null when no session or package sub-session is set,
        /// rather than faulting the task.
        /// </summary>
        public Task<SharedApplicationPackageConfiguration> GetApplicationPackageConfiguration(Guid applicationPackageId)
        {
            return Task.Run(() =>
            {
                return AdminSession?.ApplicationPackageConfigurationSession?.GetApplicationPackageConfiguration(applicationPackageId);
            });
        }

        public Task<IEnumerable<TabBaseViewModel>> GetPortalTabs()
        {
            return Task.Run(() =>
            {
                return AdminSession?.ApplicationPackageConfigurationSession?.GetPortalTabs(false);
            });
        }

        /// <summary>
        /// The folder identifier and the stream action are passed through to the session's
        /// ExportPackage; its nullable result is returned unchanged, or null without a session.
        /// </summary>
        public Task<bool?> ExportPackage(Guid applicationPackageFolderId, Action<Stream> applicationPackageStream)
        {
            return Task.Run(() =>
            {
                return AdminSession?.ApplicationPackageConfigurationSession?.ExportPackage(applicationPackageFolderId, applicationPackageStream);
            });
        }

        /// <summary>
        /// createNewPackage is forwarded to the session's import; a null result also comes back
        /// when the session or its package sub-session is missing.
        /// </summary>
        public Task<bool?> ImportPackage(Action<Stream> streamAction, bool createNewPackage)
        {
            return Task.Run(() =>
            {
                return AdminSession?.ApplicationPackageConfigurationSession?.ImportPackage(streamAction, createNewPackage);
            });
        }

        public Task<SharedApplicationPackageUserDetails> GetApplicationPackageUserDetails(string userLogin)
        {
            return Task.Run(() =>
            {
                return AdminSession?.ApplicationPackageConfigurationSession.GetApplicationPackageUserDetails(userLogin);
            });
        }
        public Task<bool?> SaveApplicationPackageUserDetails(SharedApplicationPackageUserDetails packageUserDetails)
        {
            return Task.Run(() =>
            {
                return AdminSession?.ApplicationPackageConfigurationSession.SaveApplicationPackageUserDetails(packageUserDetails);
            });
        }

        public Task<IEnumerable<SharedApplicationPackageRoleTrees>> GetApplicationPackagesRoleTrees()
        {
            return Task.Run(() =>
            {
                return AdminSession?.ApplicationPackageConfigurationSession.GetApplicationPackageRoleTrees();
            });
        }

        public Task<SharedApplicationPackageConfiguration> GetApplicationPackageByFolderId(Guid targetFolderId)
        {
            return Task.Run(() =>
            {
                return AdminSession.ApplicationPackageConfigurationSession.GetApplicationPackageByFolderId(targetFolderId);
            });
        }

        public Task<SharedApplicationPackageBasic> GetApplicationPackageBasicByFolderId(Guid targetFolderId)
        {
            return Task.Run(() =>
            {
                // The package is found by matching its folder identifier in the loaded basic configurations.
                return AdminSession.ApplicationPackageConfigurationSession.ApplicationPackageBasicConfigurations.FirstOrDefault(x => x.FolderIdentifier == targetFolderId);
            });
        }

        /// <summary>
        /// Awaits the inner task, so the returned task completes with the session's nullable
        /// result, or null when no session is set.
        /// </summary>
        public async Task<bool?> SaveApplicationPackageFolder(SharedApplicationPackageFolder appPackFolder)
        {
            return await Task.Run(() =>
            {
                return AdminSession?.ApplicationPackageConfigurationSession?.SaveApplicationPackageFolder(appPackFolder);
            });
        }

        /// <summary>
        /// Answers false when the menu cannot be loaded. Otherwise it collects the server objects
        /// behind the menu's root-level workflow items and answers false only if the menu's folder
        /// is an application package folder and at least one of those objects lies in that same
        /// folder; items nested below the root are not examined.
        /// </summary>
        public async Task<bool> CanMoveMenuFromApplicationPackage(Guid menuIdentifier)
        {
            SharedFlowMenuConfiguration menu = await Task.Run(() =>
            {
                return AdminSession.MenuConfigurationSession.GetMenuConfiguration(menuIdentifier);
            });

            if (menu != null)
            {
                List<SharedFlowServerObject> flowServerObjects = new List<SharedFlowServerObject>();
                // Only root items that carry a workflow item are taken; GetServerObjectOrNull may
                // add null entries, which the ?. checks below pass over.
                foreach (SharedFlowMenuWorkflowItem workflowItem in (from x in menu.RootItems where x.WorkflowItemOrNull != null
    select x.WorkflowItemOrNull))
                {
                    flowServerObjects.Add(AdminSession.WorkflowAdminSession.GetServerObjectOrNull(workflowItem.ServerObjectIdentifier));
                }

                // Example: the menu is in folder F, F is a package folder and one root workflow's
                // metadata also names F, so the move is refused; if F is not a package folder, or
                // no workflow lies in F, the result is true.
                var applicationPackageWithMenu = 
                    AdminSession.ApplicationPackageConfigurationSession.ApplicationPackageFolders
                        .FirstOrDefault(f => f.FolderIdentifier == menu.FolderIdentifier);

                if(applicationPackageWithMenu != null && flowServerObjects.Any(fso => fso?.MetaData?.FolderIdentifier == menu.FolderIdentifier))
                {
                    // Don't allow a move to a folder that contains its workflow items
                    return false;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// For each identifier, looks up the latest workflow version and invalidates the cached
        /// workflow for that version; identifiers without a version are skipped and an empty list
        /// does nothing.
        /// </summary>
        private void ClearWorkflowVersions(List<Guid> identfiableTreeNodeGuids)
        {
            foreach (var flowServerObjectId in identfiableTreeNodeGuids)
            {
                var version = AdminSession.WorkflowAdminSession.GetLatestVersionOrNull(flowServerObjectId);
                if (version != null)
                {
                    AdminSession.WorkflowAdminSession.InvalidateWorkflowCache(version.VersionIdentifier);
                }
            }
        }

        /// <summary>
        /// Synchronous lookup that returns null when there is no session or workflow sub-session.
        /// </summary>
        public SharedFlowServerObject GetServerObjectOrNull(Guid flowServerObjectId)
        {
            return AdminSession?.WorkflowAdminSession?.GetServerObjectOrNull(flowServerObjectId);
        }

        /// <summary>
        /// Runs the workflow session's update on a thread-pool thread; needs AdminSession to be
        /// set.
        /// </summary>
        public async Task UpdateFlowServerObjectAndWorkflowHeader(Guid applicationPackageId, SharedFlowServerObject fso)
        {
            await Task.Run(() =>
            {
                AdminSession.WorkflowAdminSession.UpdateFlowServerObjectAndWorkflowHeader(applicationPackageId, fso);
            });
        }

        #region ISessionDependentObject implementation

        /// <summary>
        /// Replaces any earlier session reference; nothing is loaded at this point.
        /// </summary>
        public void ProvideSession(AdminSession adminSession)
        {
            this.AdminSession = adminSession;
        }

        /// <summary>
        /// Drops the session whether or not the end is hard; later calls through ?. return null.
        /// </summary>
        public void SessionEnded(bool hard)
        {
            AdminSession = null;
        }

        /// <summary>
        /// Always reports success, since the only state this presenter keeps is the session
        /// reference.
        /// </summary>
        public bool TryUnloadSessionDependencies()
        {
            return true;
        }

        #endregion ISessionDependentObject implementation

        /// <summary>
        /// Registers this instance, subclasses included, with SessionHandler.Current as a
        /// session-dependent object; AdminSession stays null until ProvideSession is called.
        /// </summary>
        public ApplicationPackageConfigurationPresenter()
        {
            SessionHandler.Current.RegisterSessionDependentObject(this);
        }

        /// <summary>
        /// Locks only when Key equals ConfirmKey; otherwise returns false without calling the
        /// server. The request carries LockStatus true and MasterKey false, a null server result
        /// counts as false, and workflow caches are invalidated only after a successful lock.
        /// </summary>
        public Task<bool> UserLockPackage(DesignerLockPackageRequest designerUserLockPackage)
        {
            return Task.Run(() =>
            {
                bool result = false;
                if (designerUserLockPackage.Key.Equals(designerUserLockPackage.ConfirmKey))
                {
                    SharedApplicationPackageLockDetails sharedApplicationPackageLockDetails = new SharedApplicationPackageLockDetails();
                    sharedApplicationPackageLockDetails.LockStatus = true;
                    sharedApplicationPackageLockDetails.MasterKey = false;
                    sharedApplicationPackageLockDetails.Key = designerUserLockPackage.Key;
                    bool? rst = AdminSession.ApplicationPackageConfigurationSession.SetApplicationPackageLockStatus(designerUserLockPackage.ApplicationPackageId, sharedApplicationPackageLockDetails);
                    if (rst.HasValue)
                    {
                        result = rst.Value;
                    }

                    if (result)
                    {
                        ClearWorkflowVersions(designerUserLockPackage.IdentifiableTreeNodeGuids);
                    }
                }

                return result;
            });
        }
        /// <summary>
        /// Shared by the user and master unlock paths: sends the prepared lock details, treats a
        /// null result as false, and invalidates the workflow caches for the listed nodes whatever
        /// the result was.
        /// </summary>
        private Task<bool> UnlockPackage(Guid applicationPackageId, SharedApplicationPackageLockDetails sharedApplicationPackageLockDetails, List<Guid> identifiableTreeNodeGuids)
        {
            return Task.Run(() =>
            {
                bool result = false;
                bool? rst = AdminSession.ApplicationPackageConfigurationSession.SetApplicationPackageLockStatus(applicationPackageId, sharedApplicationPackageLockDetails);
                if (rst.HasValue)
                {
                    result = rst.Value;
                }

                ClearWorkflowVersions(identifiableTreeNodeGuids);
                return result;
            });
        }

        /// <summary>
        /// Builds an unlock request with LockStatus false and MasterKey false carrying the caller's
        /// key; the details are built on the calling thread and only the server call and cache
        /// clearing run in the task.
        /// </summary>
        public Task<bool> UserUnlockPackage(DesignerLockStatusApplicationPackage designerUserUnLockPackage)
        {
            SharedApplicationPackageLockDetails sharedApplicationPackageLockDetails = new SharedApplicationPackageLockDetails();
            sharedApplicationPackageLockDetails.LockStatus = false;
            sharedApplicationPackageLockDetails.MasterKey = false;
            sharedApplicationPackageLockDetails.Key = designerUserUnLockPackage.Key;
            return UnlockPackage(designerUserUnLockPackage.ApplicationPackageId, sharedApplicationPackageLockDetails, designerUserUnLockPackage.IdentifiableTreeNodeGuids);
        }

        /// <summary>
        /// Same as UserUnlockPackage except that MasterKey is set to true.
        /// </summary>
        public Task<bool> MasterUnlockPackage(DesignerLockStatusApplicationPackage designerMasterUnlockPackage)
        {
            SharedApplicationPackageLockDetails sharedApplicationPackageLockDetails = new SharedApplicationPackageLockDetails();
            sharedApplicationPackageLockDetails.LockStatus = false;
            sharedApplicationPackageLockDetails.MasterKey = true;
            sharedApplicationPackageLockDetails.Key = designerMasterUnlockPackage.Key;
            return UnlockPackage(designerMasterUnlockPackage.ApplicationPackageId, sharedApplicationPackageLockDetails, designerMasterUnlockPackage.IdentifiableTreeNodeGuids);
        }
    }
}
