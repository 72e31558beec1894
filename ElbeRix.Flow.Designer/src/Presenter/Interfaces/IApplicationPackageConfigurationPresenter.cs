/*
 * Contract for the application-package presenter used by designer views: session access, package
 * reads and saves, import and export, locking, and server object updates.
 * ApplicationPackageConfigurationPresenter implements it, mostly by forwarding to AdminSession
 * sub-sessions inside tasks, so most members are awaited and many return nullable results where
 * null means no answer.
 */
using ElbeRix.Flow.Client.Admin;
using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Flow.Communication.DC.ApplicationPackageConfiguration;
using ElbeRix.Flow.Communication.DC.Portal.Models;
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;
using ElbeRix.Flow.Connector.Designer;
using ElbeRix.Flow.Designer.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace ElbeRix.Flow.Designer.Presenter.Interfaces
{
    public interface IApplicationPackageConfigurationPresenter
    {
        /// <summary>
        /// In the shown implementation this is null until ProvideSession supplies a session and
        /// again after SessionEnded.
        /// </summary>
        AdminSession AdminSession { get; }

        IConnectorProvider EnvironmentConnectorProvider { get; }
        Task<bool> CanMoveMenuFromApplicationPackage(Guid identifier);
        Task<bool?> ExportPackage(Guid applicationPackageFolderId, Action<Stream> applicationPackageStream);
        Task<SharedApplicationPackageBasic> GetApplicationPackageBasicByFolderId(Guid targetFolderId);
        Task<SharedApplicationPackageConfiguration> GetApplicationPackageByFolderId(Guid targetFolderId);
        Task<SharedApplicationPackageConfiguration> GetApplicationPackageConfiguration(Guid id);
        Task<IEnumerable<SharedApplicationPackageRoleTrees>> GetApplicationPackagesRoleTrees();
        Task<SharedApplicationPackageUserDetails> GetApplicationPackageUserDetails(string userLogin);
        /// <summary>
        /// In the shown implementation ApplicationPackageExistInSession is true exactly when
        /// GetBasicApplicationPackageFromSessionOrNull returns an object for the same identifier.
        /// </summary>
        bool ApplicationPackageExistInSession(Guid applicationPackageId);
        SharedApplicationPackageBasic GetBasicApplicationPackageFromSessionOrNull(Guid applicationPackageId);
        IEnumerable<string> GetLanguageCodes();
        Task<IEnumerable<TabBaseViewModel>> GetPortalTabs();
        Task<bool?> ImportPackage(Action<Stream> streamAction, bool createNewPackage);
        /// <summary>
        /// ProvideSession, SessionEnded and TryUnloadSessionDependencies repeat the
        /// session-dependent contract so callers holding only this interface can drive the session
        /// lifecycle.
        /// </summary>
        void ProvideSession(AdminSession adminSession);
        Task<bool> SaveApplicationPackageBasicConfiguration(SharedApplicationPackageBasic applicationPackageBasic);
        Task<bool?> SaveApplicationPackageConnectors(Guid applicationPackageIdentifier, List<SharedApplicationPackageConnector> connectors);
        /// <summary>
        /// In the shown implementation the result is null on success or a message naming the failed
        /// step.
        /// </summary>
        Task<string> SaveApplicationPackageName(SharedApplicationPackageBasic applicationPackageBasic, string applicationPackageName);
        Task<bool?> SaveApplicationPackagePortalTabs(Guid applicationPackageIdentifier, List<Guid> portalTabsCodes);
        Task<bool?> SaveApplicationPackageProperties(Guid applicationPackageIdentifier, List<SharedCustomProperty> properties);
        Task<bool?> SaveApplicationPackageRoleGroups(Guid applicationPackageIdentifier, List<SharedRoleTree> roleGroups);
        Task<bool?> SaveApplicationPackageUserDetails(SharedApplicationPackageUserDetails packageUserDetails);
        Task<bool?> SaveApplicationPackageFolder(SharedApplicationPackageFolder appPackFolder);
        void SessionEnded(bool hard);
        /// <summary>
        /// In the shown implementation a null server answer becomes false, and locking happens only
        /// when Key equals ConfirmKey.
        /// </summary>
        Task<bool> UserLockPackage(DesignerLockPackageRequest designerUserLockPackage);
        Task<bool> UserUnlockPackage(DesignerLockStatusApplicationPackage designerUserUnLockPackage);
        Task<bool> MasterUnlockPackage(DesignerLockStatusApplicationPackage designerMasterUnlockPackage);
        bool TryUnloadSessionDependencies();

        SharedFlowServerObject GetServerObjectOrNull(Guid flowServerObjectId);
        Task UpdateFlowServerObjectAndWorkflowHeader(Guid applicationPackageId, SharedFlowServerObject fso);
    }
}
