using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ElbeRix.Flow.Communication.DC;
using ElbeRix.Flow.Communication.DC.Extensions;
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;
using ElbeRix.Flow.Engine.Model.Machine;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Engine.Runtime.Data;

namespace ElbeRix.Flow.Client.Admin
{

    /// <summary>
    /// Loads the repository's objects and folders into the session and saves changes back.
    /// </summary>
    public partial class WorkflowAdminSession : IWorkflowAdminSession
    {
        private readonly FlowServerRepository repository;

        public WorkflowAdminSession(FlowServerRepository repository)
        {
            this.repository = repository;
        }

        public WorkflowAdminSession(FlowSession flowSession) : this(flowSession.FlowServerContact.Repository)
        {
            this.FlowSession = flowSession;
        }

        public FlowSession FlowSession { get; }

        /// <summary>
        /// The server runs the task with the connector instance of the task's name; a name the
        /// server does not know fails.
        /// </summary>
        public Task<TrinketDictionary> ExecuteConnectorTaskAsync(ConnectorTask connectorTask, TrinketDictionary arguments, ITreasurer treasurer)
        {
            Func<ConnectorTask, TrinketDictionary, ITreasurer, TrinketDictionary> connector;
            lock (this.repository.ConnectorInstances)
            {
                if (!this.repository.ConnectorInstances.TryGetValue(connectorTask.ConnectorInstanceName ?? "", out connector))
                {
                    throw new InvalidOperationException("Connector instance '" + connectorTask.ConnectorInstanceName + "' was not found on the server.");
                }
            }

            return Task.Run(() => connector(connectorTask, arguments, treasurer));
        }

        public List<SharedFlowServerObject> ServerObjects { get; private set; } = new List<SharedFlowServerObject>();

        public List<SharedFlowServerFolder> ServerFolders { get; private set; } = new List<SharedFlowServerFolder>();

        public List<Guid> SubscriptionFolderIdentifiersWithUpdate { get; } = new List<Guid>();

        public void ReloadServerObjects(bool silent)
        {
            this.ReloadOnlyServerObjects(silent);
            lock (this.repository.ServerFolders)
            {
                this.ServerFolders = this.repository.ServerFolders.ToList();
            }
        }

        public void ReloadOnlyServerObjects(bool silent)
        {
            // Deleted objects stay in the repository with their versions, but the server lists
            // only the others.
            lock (this.repository.ServerObjects)
            {
                this.ServerObjects = this.repository.ServerObjects.Where(o => !o.MetaData.Deleted).ToList();
            }
        }

        public SharedDesignerServerInfo GetServerInformation()
        {
            return this.repository.ServerInfo;
        }

        public string GetWorkflowName(Guid serverObjectIdentifier)
        {
            return this.GetServerObjectOrNull(serverObjectIdentifier)?.MetaData.Name ?? string.Empty;
        }

        /// <summary>
        /// The application name in the language (else its first text); the object's name when it has
        /// no application name.
        /// </summary>
        public string GetWorkflowDefaultTitle(Guid serverObjectIdentifier, string languageCode)
        {
            var metaData = this.GetServerObjectOrNull(serverObjectIdentifier)?.MetaData;
            if (metaData == null)
            {
                return string.Empty;
            }

            string applicationName;
            var title = metaData.ApplicationMetaData != null && metaData.ApplicationMetaData.TryGetValue("ApplicationName", out applicationName)
                ? applicationName.FromSimpleString().LanguageOrFirstOrEmptyValue(languageCode)
                : string.Empty;
            return string.IsNullOrEmpty(title) ? metaData.Name ?? string.Empty : title;
        }

        public string GetWorkflowImageString(Guid serverObjectIdentifier)
        {
            var metaData = this.GetServerObjectOrNull(serverObjectIdentifier)?.MetaData;
            string icon = null;
            return metaData?.ApplicationMetaData != null && metaData.ApplicationMetaData.TryGetValue("IconStringName", out icon) ? icon ?? string.Empty : string.Empty;
        }

        public SharedFlowServerObject GetServerObjectOrNull(Guid serverObjectIdentifier)
        {
            return this.ServerObjects.FirstOrDefault(o => o.Identifier == serverObjectIdentifier);
        }

        /// <summary>
        /// The loaded object that owns the version; when none does, the repository is asked.
        /// </summary>
        public SharedFlowServerObject GetServerObjectFromVersionIdentifier(Guid versionIdentifier, bool silent = true)
        {
            return this.ServerObjects.FirstOrDefault(o => o.Versions.Any(v => v.VersionIdentifier == versionIdentifier))
                ?? this.FromRepository(objects => objects.FirstOrDefault(o => o.Versions.Any(v => v.VersionIdentifier == versionIdentifier)));
        }

        public Guid GetApplicationPackageId(Guid versionIdentifier)
        {
            return this.GetServerObjectFromVersionIdentifier(versionIdentifier)?.ApplicationPackageId ?? Guid.Empty;
        }

        /// <summary>
        /// The version with the highest number, or null when the object is unknown or has none.
        /// </summary>
        public SharedFlowServerObjectVersion GetLatestVersionOrNull(Guid serverObjectIdentifier)
        {
            return this.GetServerObjectOrNull(serverObjectIdentifier)?.Versions.OrderByDescending(v => v.VersionNumber).FirstOrDefault();
        }

        public SharedFlowServerObjectVersion GetServerLoadedVersion(Guid versionIdentifier)
        {
            return this.GetLoadedServerVersionOrNull(versionIdentifier);
        }

        public SharedFlowServerObjectVersion GetLoadedServerVersionOrNull(Guid versionIdentifier)
        {
            return this.ServerObjects.SelectMany(o => o.Versions).FirstOrDefault(v => v.VersionIdentifier == versionIdentifier);
        }

        public SharedFlowServerObjectVersion GetServerVersion(Guid versionIdentifier, bool silent = true)
        {
            return this.GetServerObjectFromVersionIdentifier(versionIdentifier, silent)?.Versions.FirstOrDefault(v => v.VersionIdentifier == versionIdentifier);
        }

        /// <summary>
        /// The latest versions of the other objects that depend on any version of this object.
        /// </summary>
        public IEnumerable<SharedFlowServerObjectVersion> GetTopVersionDependingOnObject(Guid serverObjectIdentifier)
        {
            var versions = new HashSet<Guid>((this.GetServerObjectOrNull(serverObjectIdentifier)?.Versions ?? new List<SharedFlowServerObjectVersion>()).Select(v => v.VersionIdentifier));
            return this.ServerObjects
                .Where(o => o.Identifier != serverObjectIdentifier)
                .Select(o => this.GetLatestVersionOrNull(o.Identifier))
                .Where(v => v != null && v.VersionDependencies.Any(versions.Contains))
                .ToList();
        }

        /// <summary>
        /// The latest version of the depending object, when it depends on any version of this
        /// object; else null.
        /// </summary>
        public SharedFlowServerObjectVersion GetTopVersionDependingOnObject(Guid serverObjectIdentifier, Guid dependingObjectIdentifier)
        {
            return this.GetTopVersionDependingOnObject(serverObjectIdentifier).FirstOrDefault(v => v.ServerObjectIdentifier == dependingObjectIdentifier);
        }

        /// <summary>
        /// The objects whose latest version depends on the version.
        /// </summary>
        public IEnumerable<SharedFlowServerObject> GetServerObjectsDependingOnVersion(Guid versionIdentifier)
        {
            return this.ServerObjects.Where(o => this.GetLatestVersionOrNull(o.Identifier)?.VersionDependencies.Contains(versionIdentifier) == true).ToList();
        }

        public bool SaveServerObject(SharedFlowServerObject serverObject)
        {
            if (serverObject == null)
            {
                return false;
            }

            // The server keeps the versions it holds: a saved copy of a known object updates that
            // object's meta data, editor and schedule, not its versions.
            var stored = this.FromRepository(objects => objects.FirstOrDefault(o => o.Identifier == serverObject.Identifier));
            if (stored != null && !ReferenceEquals(stored, serverObject))
            {
                stored.MetaData = serverObject.MetaData;
                stored.CurrentEditor = serverObject.CurrentEditor;
                stored.Scheduled = serverObject.Scheduled;
                stored.ApplicationPackageId = serverObject.ApplicationPackageId;
                serverObject = stored;
            }

            FlowServerRepository.Upsert(this.repository.ServerObjects, serverObject, o => o.Identifier);
            FlowServerRepository.Upsert(this.ServerObjects, serverObject, o => o.Identifier);
            return true;
        }

        /// <summary>
        /// Stores the version's meta data on the version the repository holds; false when no object
        /// there owns it.
        /// </summary>
        public bool SaveVersionMetaData(SharedFlowServerObjectVersion version)
        {
            var owner = this.FromRepository(objects => objects.FirstOrDefault(o => o.Versions.Any(v => v.VersionIdentifier == version.VersionIdentifier)));
            if (owner == null)
            {
                return false;
            }

            owner.Versions.First(v => v.VersionIdentifier == version.VersionIdentifier).VersionMetaData = new Dictionary<string, string>(version.VersionMetaData ?? new Dictionary<string, string>());
            return true;
        }

        public bool SaveServerFolder(SharedFlowServerFolder folder)
        {
            if (folder == null)
            {
                return false;
            }

            FlowServerRepository.Upsert(this.repository.ServerFolders, folder, f => f.Identifier);
            FlowServerRepository.Upsert(this.ServerFolders, folder, f => f.Identifier);
            return true;
        }

        /// <summary>
        /// False when a folder with that identifier exists already.
        /// </summary>
        public bool CreateNewFolder(SharedFlowServerFolder folder)
        {
            lock (this.repository.ServerFolders)
            {
                if (folder == null || this.repository.ServerFolders.Any(f => f.Identifier == folder.Identifier))
                {
                    return false;
                }
            }

            return this.SaveServerFolder(folder);
        }

        private T FromRepository<T>(Func<List<SharedFlowServerObject>, T> query)
        {
            lock (this.repository.ServerObjects)
            {
                return query(this.repository.ServerObjects);
            }
        }
    }
}
