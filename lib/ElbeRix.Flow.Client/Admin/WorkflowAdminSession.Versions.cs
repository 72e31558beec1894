/*
 * Manages workflow versions kept in a shared repository: their content, creation, commit,
 * publishing and removal, plus folder removal and user lists. Objects and versions are found
 * through FromRepository, and content lives separately in repository.VersionData, keyed by version
 * identifier. Reads of content go through workflowCache, and every write to VersionData here is
 * followed by InvalidateWorkflowCache, so the next read fetches the new content. A version counts
 * as being edited while IsEditable holds. Committing and publishing refuse edited versions or act
 * only on committed ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;

namespace ElbeRix.Flow.Client.Admin
{
    /// <summary>
    /// Versions: their content, creating, committing and publishing them, as the repository does.
    /// </summary>
    public partial class WorkflowAdminSession
    {
        public List<SharedFlowServerObjectVersion> GetAllVersions(Guid serverObjectIdentifier, bool silent)
        {
            // An unknown object yields an empty list rather than null, and a known one yields a
            // copy, so callers may change the list without touching the repository.
            return this.FromRepository(objects => objects.FirstOrDefault(o => o.Identifier == serverObjectIdentifier))?.Versions.ToList()
                ?? new List<SharedFlowServerObjectVersion>();
        }

        public IEnumerable<SharedFlowServerObjectVersion> GetServerVersions(IEnumerable<Guid> versionIdentifiers)
        {
            // Each identifier is looked up separately and in the given order; ToList runs all
            // lookups now instead of on later enumeration.
            return versionIdentifiers.Select(v => this.GetServerVersion(v)).ToList();
        }

        public SharedFlowServerObjectVersion GetServerVersionFromObject(SharedFlowServerObject serverObject, Guid versionIdentifier, bool silent = true)
        {
            // The version already carried by the object is preferred; only when the object is null
            // or lacks it is the server asked.
            return serverObject?.Versions.FirstOrDefault(v => v.VersionIdentifier == versionIdentifier)
                ?? this.GetServerVersion(versionIdentifier, silent);
        }

        public SharedDesignerWorkflowHeader GetSharedDesignerWorkflowHeader(Guid versionIdentifier)
        {
            var serverObject = this.GetServerObjectFromVersionIdentifier(versionIdentifier);
            return serverObject == null ? null : new SharedDesignerWorkflowHeader { Identity = serverObject.Identifier, Version = versionIdentifier };
        }

        public string GetWorkflowData(SharedFlowServerObjectVersion version, bool silentFailure = false)
        {
            // This overload always allows the cache and returns null for a null version instead of
            // looking anything up.
            return version == null ? null : this.GetWorkflowData(version.VersionIdentifier, true, silentFailure);
        }

        /// <summary>
        /// The version's content; read from the repository unless the cache may be used and holds
        /// it. Null when the version has none.
        /// </summary>
        public string GetWorkflowData(Guid versionIdentifier, bool useCache, bool silentFailure)
        {
            string data;
            // The cache lock is released before the repository is read, so the two locks are never
            // held together.
            lock (this.workflowCache)
            {
                if (useCache && this.workflowCache.TryGetValue(versionIdentifier, out data))
                {
                    return data;
                }
            }

            lock (this.repository.VersionData)
            {
                this.repository.VersionData.TryGetValue(versionIdentifier, out data);
            }

            lock (this.workflowCache)
            {
                // Null content is not cached, so a version without content is looked up in the
                // repository on every call. Content read with useCache false is still cached for
                // later callers.
                if (data != null)
                {
                    this.workflowCache[versionIdentifier] = data;
                }
            }

            return data;
        }

        /// <summary>
        /// The content of the object's latest version, or null.
        /// </summary>
        public string GetLatestWorkflowData(Guid serverObjectIdentifier)
        {
            // A null result from GetLatestVersionOrNull passes through the version overload, which
            // turns it into null content.
            return this.GetWorkflowData(this.GetLatestVersionOrNull(serverObjectIdentifier));
        }

        /// <summary>
        /// Stores the content and dependencies of a version; null when no object owns the version.
        /// </summary>
        public bool? SaveServerObjectDataToVersion(SharedFlowServerVersionData versionData, bool silentFailure)
        {
            var version = this.RepositoryVersion(versionData.VersionIdentifier);
            if (version == null)
            {
                return null;
            }

            // Missing dependencies become an empty list, while direct dependencies stay null when
            // none are given.
            version.VersionDependencies = versionData.VersionDependencies?.ToList() ?? new List<Guid>();
            version.DirectDependenciesOrNull = versionData.DirectDependenciesOrNull?.ToList();
            version.Errors = versionData.Errors;
            lock (this.repository.VersionData)
            {
                this.repository.VersionData[versionData.VersionIdentifier] = versionData.Data;
            }

            // Without this step the cache would keep serving the content stored before this save.
            this.InvalidateWorkflowCache(versionData.VersionIdentifier);
            return true;
        }

        /// <summary>
        /// Checks the version in with the message; null when the version is unknown or not being
        /// edited.
        /// </summary>
        public SharedFlowServerObjectVersion CommitCurrentVersion(Guid versionIdentifier, string message)
        {
            var version = this.RepositoryVersion(versionIdentifier);
            // A version that is already committed cannot be committed a second time, and such a
            // call yields null.
            if (version == null || !IsEditable(version.State))
            {
                return null;
            }

            version.State = ServerObjectVersionState.Committed;
            version.CommittMessageOrNull = message;
            version.CheckInTime = DateTime.UtcNow;
            // When there is no flow session, the check-in user is left null.
            version.CheckInUser = this.FlowSession?.Login;
            return version;
        }

        /// <summary>
        /// Adds a version (numbered after the highest) to the object, taking the predecessor's
        /// content. Without force, a version already being edited is handed back instead.
        /// </summary>
        public SharedFlowServerObjectVersion CreateNewObjectVersion(SharedFlowServerObject serverObject, Guid versionIdentifier, Guid predecessorVersionIdentifier, bool force)
        {
            var owner = this.FromRepository(objects => objects.FirstOrDefault(o => o.Identifier == serverObject.Identifier));
            if (owner == null)
            {
                return null;
            }

            var editing = owner.Versions.FirstOrDefault(v => IsEditable(v.State));
            // With force, a new version is added even when one is already being edited.
            if (editing != null && !force)
            {
                return editing;
            }

            // Numbers follow the highest present rather than the count: with versions 1, 2 and 4
            // the new one gets 5. An object without versions gets number 1 and the initial editing
            // state. An empty identifier is replaced by a new one.
            var version = new SharedFlowServerObjectVersion
            {
                ServerObjectIdentifier = owner.Identifier,
                VersionIdentifier = versionIdentifier == Guid.Empty ? Guid.NewGuid() : versionIdentifier,
                VersionNumber = owner.Versions.Any() ? owner.Versions.Max(v => v.VersionNumber) + 1 : 1,
                State = owner.Versions.Any() ? ServerObjectVersionState.InEditing : ServerObjectVersionState.InitialObjectInEditing,
                SourceVersionIdentityOrEmpty = predecessorVersionIdentifier,
                CheckInTime = DateTime.UtcNow,
                CheckInUser = this.FlowSession?.Login,
            };
            // The predecessor is searched only in this object. An empty or unknown identifier
            // leaves the new version without copied dependencies, metadata or content.
            var predecessor = owner.Versions.FirstOrDefault(v => v.VersionIdentifier == predecessorVersionIdentifier);
            if (predecessor != null)
            {
                version.VersionDependencies = predecessor.VersionDependencies.ToList();
                // The metadata is copied into a new dictionary, so editing the new version's
                // metadata leaves the predecessor's unchanged.
                version.VersionMetaData = new Dictionary<string, string>(predecessor.VersionMetaData ?? new Dictionary<string, string>());
                lock (this.repository.VersionData)
                {
                    string data;
                    if (this.repository.VersionData.TryGetValue(predecessorVersionIdentifier, out data))
                    {
                        this.repository.VersionData[version.VersionIdentifier] = data;
                    }
                }
            }

            // Inserting at the front keeps the newest version first in the list.
            owner.Versions.Insert(0, version);
            owner.TotalVersionCount = owner.Versions.Count;
            return version;
        }

        /// <summary>
        /// Saves a new object with a first version holding the template.
        /// </summary>
        public bool CreateServerObjectWithTemplate(SharedFlowServerObject serverObject, string template)
        {
            if (!this.SaveServerObject(serverObject))
            {
                return false;
            }

            // Force is passed so the version is created regardless of any version already being
            // edited; both identifiers are empty, giving a fresh identifier and no predecessor.
            var version = this.CreateNewObjectVersion(serverObject, Guid.Empty, Guid.Empty, true);
            // The result is true only when the template was stored, and it stays false when the
            // save returned null.
            return version != null && this.SaveServerObjectDataToVersion(new SharedFlowServerVersionData { VersionIdentifier = version.VersionIdentifier, Data = template }, false) == true;
        }

        /// <summary>
        /// Makes the committed version the object's published, active one.
        /// </summary>
        public bool Publish(SharedFlowServerObjectVersion version, SharedDesignerWorkflowHeader header, string workflowData, string connectorTaskData)
        {
            var owner = this.FromRepository(objects => objects.FirstOrDefault(o => o.Versions.Any(v => v.VersionIdentifier == version.VersionIdentifier)));
            // The state checked here is the one on the version passed in, while the stored version
            // is the one changed below.
            if (owner == null || IsEditable(version.State))
            {
                return false;
            }

            // Clearing every flag first leaves exactly one active version in the object after
            // publishing.
            foreach (var other in owner.Versions)
            {
                other.IsActiveVersion = false;
            }

            var published = owner.Versions.First(v => v.VersionIdentifier == version.VersionIdentifier);
            published.IsActiveVersion = true;
            published.State = ServerObjectVersionState.CommittedAndPublished;
            // Null workflow data keeps the stored content; the cache is still invalidated below.
            if (workflowData != null)
            {
                lock (this.repository.VersionData)
                {
                    this.repository.VersionData[published.VersionIdentifier] = workflowData;
                }
            }

            this.InvalidateWorkflowCache(published.VersionIdentifier);
            return true;
        }

        /// <summary>
        /// Removes an empty folder; false when it still holds folders or objects, null when it is
        /// unknown.
        /// </summary>
        public bool? RemoveFolderObject(SharedFlowServerFolder folder)
        {
            lock (this.repository.ServerFolders)
            {
                // The folder's existence, its subfolders and its removal are all checked under the
                // same lock.
                if (this.repository.ServerFolders.All(f => f.Identifier != folder.Identifier))
                {
                    return null;
                }

                // Objects marked deleted do not block removal; only subfolders or live objects in
                // the folder do.
                if (this.repository.ServerFolders.Any(f => f.ParentIdentifierOrEmptyGuid == folder.Identifier)
                    || this.FromRepository(objects => objects.Any(o => o.MetaData.FolderIdentifier == folder.Identifier && !o.MetaData.Deleted)))
                {
                    return false;
                }

                this.repository.ServerFolders.RemoveAll(f => f.Identifier == folder.Identifier);
            }

            // The session's own folder list is updated as well, so it matches the repository.
            this.ServerFolders.RemoveAll(f => f.Identifier == folder.Identifier);
            return true;
        }

        /// <summary>
        /// Removes a package folder: its package entry goes, and the workflow folder behind it when
        /// that is empty.
        /// </summary>
        public bool? RemoveFolderObject(ElbeRix.Flow.Communication.DC.ApplicationPackageConfiguration.SharedApplicationPackageFolder folder)
        {
            bool removed;
            lock (this.repository.ApplicationPackageFolders)
            {
                removed = this.repository.ApplicationPackageFolders.RemoveAll(f => f.Identifier == folder.Identifier) > 0;
            }

            var workflowFolder = this.ServerFolders.FirstOrDefault(f => f.Identifier == folder.FolderIdentifier);
            var folderRemoved = workflowFolder == null ? (bool?)null : this.RemoveFolderObject(workflowFolder);
            // A removed package entry gives true whatever happened to the workflow folder.
            // Otherwise the workflow folder's result is returned: null when there is no such
            // folder, and false when it still holds content.
            return removed ? true : folderRemoved;
        }

        public void UpdateServerObjects(List<SharedFlowServerObject> serverObjects)
        {
            foreach (var serverObject in serverObjects)
            {
                // Objects are saved one by one in list order, and each save result is ignored.
                this.SaveServerObject(serverObject);
            }
        }

        public IEnumerable<SharedUserProfile> GetPublicUsers()
        {
            lock (this.repository.PublicUsers)
            {
                // The list is copied under the lock, so callers enumerate a snapshot rather than
                // the shared list.
                return this.repository.PublicUsers.ToList();
            }
        }

        public IEnumerable<SharedUserProfile> GetMachineUsers()
        {
            lock (this.repository.MachineUsers)
            {
                return this.repository.MachineUsers.ToList();
            }
        }

        private static bool IsEditable(ServerObjectVersionState state)
        {
            return state == ServerObjectVersionState.InEditing || state == ServerObjectVersionState.InitialObjectInEditing;
        }

        private SharedFlowServerObjectVersion RepositoryVersion(Guid versionIdentifier)
        {
            // Versions of every object are searched, and the first match is returned, or null when
            // none matches.
            return this.FromRepository(objects => objects.SelectMany(o => o.Versions).FirstOrDefault(v => v.VersionIdentifier == versionIdentifier));
        }
    }
}
