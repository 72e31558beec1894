/*
 * Declares what a workflow administration session offers. This covers the server objects, folders
 * and versions it has loaded, and reading and saving their workflow data and metadata. It also
 * covers versioning steps such as commit, revert, share, publish and unpublish, along with
 * schedule configuration, machine flows and connector tasks. Two members return Task and run
 * asynchronously; the rest return plain results. The list properties hand out List<T>, so a caller
 * holding one can add or remove entries directly.
 */
using System;
using System.Collections.Generic;
using ElbeRix.Flow.Communication.DC;
using System.Threading.Tasks;
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;
using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Flow.Connector.Designer;
using ElbeRix.Flow.Engine.Model.Machine;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Engine.Runtime.Data;

namespace ElbeRix.Flow.Client.Admin
{

    /// <summary>
    /// The repository's objects, versions and folders as this session has loaded them.
    /// </summary>
    public interface IWorkflowAdminSession
    {
        FlowSession FlowSession { get; }

        /// <summary>
        /// Runs a connector task on the server with the given arguments and returns the
        /// connector's named results.
        /// </summary>
        Task<TrinketDictionary> ExecuteConnectorTaskAsync(ConnectorTask connectorTask, TrinketDictionary arguments, ITreasurer treasurer);

        List<SharedFlowServerObject> ServerObjects { get; }

        List<SharedFlowServerFolder> ServerFolders { get; }

        List<Guid> SubscriptionFolderIdentifiersWithUpdate { get; }

        void ReloadServerObjects(bool silent);

        void ReloadOnlyServerObjects(bool silent);

        SharedDesignerServerInfo GetServerInformation();

        SharedDesignerServerInfo GetDesignerServerInfo(bool silent);

        string GetWorkflowName(Guid serverObjectIdentifier);

        string GetWorkflowDefaultTitle(Guid serverObjectIdentifier, string languageCode);

        string GetWorkflowDefaultDescriptionOrEmpty(Guid serverObjectIdentifier, string languageCode, string descriptionKey);

        string GetWorkflowImageString(Guid serverObjectIdentifier);

        SharedFlowServerObject GetServerObjectOrNull(Guid serverObjectIdentifier);

        /// <summary>
        /// silent defaults to true here, in GetServerVersion and in GetServerVersionFromObject, so
        /// callers that omit it get the silent form.
        /// </summary>
        SharedFlowServerObject GetServerObjectFromVersionIdentifier(Guid versionIdentifier, bool silent = true);

        /// <summary>
        /// The application package holding the workflow of the version; Guid.Empty when the version
        /// is unknown.
        /// </summary>
        Guid GetApplicationPackageId(Guid versionIdentifier);

        SharedFlowServerObjectVersion GetLatestVersionOrNull(Guid serverObjectIdentifier);

        SharedFlowServerObjectVersion GetServerLoadedVersion(Guid versionIdentifier);

        SharedFlowServerObjectVersion GetLoadedServerVersionOrNull(Guid versionIdentifier);

        SharedFlowServerObjectVersion GetServerVersion(Guid versionIdentifier, bool silent = true);

        /// <summary>
        /// The overload that also takes dependingObjectIdentifier returns a single version instead
        /// of a sequence.
        /// </summary>
        IEnumerable<SharedFlowServerObjectVersion> GetTopVersionDependingOnObject(Guid serverObjectIdentifier);

        SharedFlowServerObjectVersion GetTopVersionDependingOnObject(Guid serverObjectIdentifier, Guid dependingObjectIdentifier);

        IEnumerable<SharedFlowServerObject> GetServerObjectsDependingOnVersion(Guid versionIdentifier);

        bool? RevertCurrentVersion(Guid versionIdentifier);

        bool Unpublish(SharedFlowServerObjectVersion version);

        /// <summary>
        /// This form has no silentFailure parameter, while SaveServerObjectDataToVersion takes it
        /// explicitly.
        /// </summary>
        bool? SilentSaveServerObjectDataToVersion(SharedFlowServerVersionData versionData);

        bool ShareVersion(Guid serverObjectIdentifier, Guid versionIdentifier, string comment, byte[] content);

        bool SaveServerObject(SharedFlowServerObject serverObject);

        bool SaveVersionMetaData(SharedFlowServerObjectVersion version);

        bool SaveServerFolder(SharedFlowServerFolder folder);

        bool CreateNewFolder(SharedFlowServerFolder folder);

        IConnectorProvider ConnectorProvider { get; }

        void InvalidateWorkflowCache(Guid versionIdentifier);

        void UpdateFlowServerObjectAndWorkflowHeader(Guid applicationPackageIdentifier, SharedFlowServerObject serverObject);

        bool? RemoveFolderObject(SharedFlowServerFolder folder);

        /// <summary>
        /// This overload takes an application package folder instead of a repository folder. Its
        /// type is written with the full namespace because that namespace is not imported in this
        /// file.
        /// </summary>
        bool? RemoveFolderObject(ElbeRix.Flow.Communication.DC.ApplicationPackageConfiguration.SharedApplicationPackageFolder folder);

        void UpdateServerObjects(List<SharedFlowServerObject> serverObjects);

        IEnumerable<SharedUserProfile> GetPublicUsers();

        IEnumerable<SharedUserProfile> GetMachineUsers();

        List<SharedFlowServerObjectVersion> GetAllVersions(Guid serverObjectIdentifier, bool silent);

        IEnumerable<SharedFlowServerObjectVersion> GetServerVersions(IEnumerable<Guid> versionIdentifiers);

        SharedFlowServerObjectVersion GetServerVersionFromObject(SharedFlowServerObject serverObject, Guid versionIdentifier, bool silent = true);

        SharedDesignerWorkflowHeader GetSharedDesignerWorkflowHeader(Guid versionIdentifier);

        /// <summary>
        /// For this overload silentFailure is optional; the overload taking an identifier requires
        /// both useCache and silentFailure.
        /// </summary>
        string GetWorkflowData(SharedFlowServerObjectVersion version, bool silentFailure = false);

        string GetWorkflowData(Guid versionIdentifier, bool useCache, bool silentFailure);

        string GetLatestWorkflowData(Guid serverObjectIdentifier);

        SharedFlowServerObjectScheduleConfiguration GetScheduleConfiguration(Guid serverObjectIdentifier);

        bool SaveScheduleConfiguration(SharedFlowServerObjectScheduleConfiguration configuration);

        Task RunMachineFlowAsync(Guid serverObjectIdentifier, string machineUser);

        bool? SaveServerObjectDataToVersion(SharedFlowServerVersionData versionData, bool silentFailure);

        SharedFlowServerObjectVersion CommitCurrentVersion(Guid versionIdentifier, string message);

        /// <summary>
        /// Takes the new version's identifier, its predecessor's identifier and a force flag, and
        /// returns the created version object.
        /// </summary>
        SharedFlowServerObjectVersion CreateNewObjectVersion(SharedFlowServerObject serverObject, Guid versionIdentifier, Guid predecessorVersionIdentifier, bool force);

        bool CreateServerObjectWithTemplate(SharedFlowServerObject serverObject, string template);

        /// <summary>
        /// The header is passed as an object, while the workflow data and connector task data are
        /// passed as strings, all in one call.
        /// </summary>
        bool Publish(SharedFlowServerObjectVersion version, SharedDesignerWorkflowHeader header, string workflowData, string connectorTaskData);
    }
}
