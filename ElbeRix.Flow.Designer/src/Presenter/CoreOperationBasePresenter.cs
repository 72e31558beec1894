#region Using

using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Aga.Controls.Tree;
using ElbeRix.Flow.Client;
using ElbeRix.Flow.Client.Admin;
using ElbeRix.Flow.Communication.DC;
using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Flow.Communication.DC.ApplicationPackageConfiguration;
using ElbeRix.Flow.Communication.DC.Extensions;
using ElbeRix.Flow.Communication.DC.MenuConfiguration;
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;
using ElbeRix.Flow.Communication.DC.WorkflowSubscription;
using ElbeRix.Flow.Designer.Model;
using ElbeRix.Flow.Designer.Model.Nodes;
using ElbeRix.Flow.Designer.Presenter.ApplicationPackage;
using ElbeRix.Flow.Designer.Presenter.Extensions;
using ElbeRix.Flow.Designer.Presenter.Helpers;
using ElbeRix.Flow.Designer.Presenter.Interfaces;
using ElbeRix.Framework;
using ElbeRix.Framework.DotNet;
using ElbeRix.Framework.Util;

#endregion

namespace ElbeRix.Flow.Designer.Presenter
{
    /// <summary>
    /// Abstract base for designer presenters; a subclass must implement PerformOpenObjectVersion,
    /// which the import path calls after it commits a version that should be opened in the editor.
    /// </summary>
    public abstract class CoreOperationBasePresenter : ICoreOperationBasePresenter
    {
        /// <summary>
        /// Every member goes through the stored session, so it must not be null for any call to
        /// work.
        /// </summary>
        protected CoreOperationBasePresenter(AdminSession session)
        {
            AdminSession = session;
        }

        public AdminSession AdminSession { get; }

        /// <summary>
        /// Called only from EndUploadImportedObject, after a successful commit and reload, with the
        /// new object and version identifiers, the object's name, the version number and a task
        /// that is already loading the version's data in the background.
        /// </summary>
        protected abstract void PerformOpenObjectVersion(Guid objectIdentifier, Guid versionIdentifier, string name,
            int versionNumber, Task<string> dataLoadTask);

        /// <summary>
        /// Each read builds a new presenter instance, so no state is kept between reads.
        /// </summary>
        private ApplicationPackageConfigurationPresenter ApplicationPackagePresenter => new ApplicationPackageConfigurationPresenter();

        public FlowClientContext ClientContext => AdminSession.FlowSession.FlowClient.ClientContext;

        /// <summary>
        /// Hook invoked after version data is saved successfully by
        /// SaveVersionContentAsync(versionData) and SaveVersionContent; the base does nothing.
        /// </summary>
        public virtual void RemoveFileIfExists(SharedFlowServerVersionData versionData)
        {
        }

        /// <summary>
        /// Gives Guid.Empty when the session has no latest version for the object, so callers test
        /// for Guid.Empty rather than null.
        /// </summary>
        public Guid GetLatestVersionIdentifier(Guid serverObjectIdentifier)
        {
            return AdminSession.WorkflowAdminSession.GetLatestVersionOrNull(serverObjectIdentifier)?.VersionIdentifier ?? Guid.Empty;
        }

        public SharedFlowServerObjectVersion GetLatestVersionOrNull(Guid serverObjectIdentifier)
        {
            return AdminSession.WorkflowAdminSession.GetLatestVersionOrNull(serverObjectIdentifier);
        }

        /// <summary>
        /// A version counts as published only in the CommittedAndPublished state; an unknown
        /// version identifier yields false without touching the version lookup.
        /// </summary>
        public Task<bool> IsPublishedWorkflowAsync(Guid versionIdentifier)
        {
            return Task.Run(() =>
            {
                var serverObject = AdminSession.WorkflowAdminSession.GetServerObjectFromVersionIdentifier(versionIdentifier, false);

                if (serverObject == null)
                {
                    return false;
                }

                // The owning object's identifier is needed because GetVersionObject looks the
                // version up through its object in the cached list.
                var version = GetVersionObject(serverObject.Identifier, versionIdentifier);

                if (version.State == ServerObjectVersionState.CommittedAndPublished)
                {
                    return true;
                }

                return false;
            });
        }

        public Task<Guid> GetObjectIdentifierAsync(Guid versionIdentifier)
        {
            return Task.Run(() => GetObjectIdentifier(versionIdentifier));
        }

        /// <summary>
        /// Dependencies are expanded by one level only; see GetAllVersionDependencies for how
        /// inputs and their direct dependencies are merged.
        /// </summary>
        public Task<DependencyCollection> GetVersionDependenciesAndPrerequisitesAsync(
            IEnumerable<Guid> versionDependencies)
        {
            return Task.Run(() =>
                new DependencyCollection
                {
                    Dependencies = GetAllVersionDependencies(versionDependencies).ToList()
                }
            );
        }

        /// <summary>
        /// For each top-level version that depends on the object, finds the cached object whose
        /// Versions list contains it; versions with no owner in the cache are dropped. The query is
        /// lazy and runs against the cache each time it is enumerated.
        /// </summary>
        public IEnumerable<Guid> GetSuperiorObjectIdentifiers(Guid identifier)
        {
            return
                AdminSession.WorkflowAdminSession.GetTopVersionDependingOnObject(identifier)
                    .Select(v => AdminSession.WorkflowAdminSession.ServerObjects.FirstOrDefault(x => x.Versions.Contains(v)))
                    .Where(so => so != null)
                    .Select(so => so.Identifier);
        }

        public Task<IEnumerable<KeyValuePair<T, Guid>>> GetAllVersionDependenciesAsync<T>(
            IEnumerable<KeyValuePair<T, Guid>> versionDependencies)
        {
            return Task.Run(() => GetAllVersionDependencies(versionDependencies));
        }

        public Task<IEnumerable<Guid>> GetAllVersionDependenciesAsync(IEnumerable<Guid> versionDependencies)
        {
            return Task.Run(() => GetAllVersionDependencies(versionDependencies));
        }

        /// <summary>
        /// Each Guid is paired with a fresh object as key; since every new object() differs by
        /// reference, the generic overload cannot merge pairs, so the values are extracted and
        /// Distinct is applied here to remove repeated Guids. Example: inputs A and B, both
        /// depending on C, give A, B, C.
        /// </summary>
        public IEnumerable<Guid> GetAllVersionDependencies(IEnumerable<Guid> versionDependencies)
        {
            return
                GetAllVersionDependencies(versionDependencies.Select(g => new KeyValuePair<object, Guid>(new object(), g)))
                    .Select(kvp => kvp.Value).Distinct();
        }

        /// <summary>
        /// Returns the inputs plus the direct VersionDependencies of each input, one level deep
        /// only: if A depends on B and B on C, input A yields A and B but not C. Each found
        /// dependency carries the key of the input that pulled it in, so callers can tell which
        /// item brought which version. Versions the session cannot find are kept as inputs but add
        /// nothing.
        /// </summary>
        private IEnumerable<KeyValuePair<T, Guid>> GetAllVersionDependencies<T>(
            IEnumerable<KeyValuePair<T, Guid>> versionDependencies)
        {
            var allDependencies = new List<KeyValuePair<T, Guid>>();
            foreach (var versionDependency in versionDependencies)
            {
                var version = AdminSession.WorkflowAdminSession.GetServerVersion(versionDependency.Value, false);
                if (version != null)
                {
                    allDependencies.AddRange(version.VersionDependencies.Select(
                        dep => new KeyValuePair<T, Guid>(versionDependency.Key, dep)));
                }
            }

            // Union already drops repeated pairs; pairs are equal only when both key and Guid
            // match, so the same Guid reached from two keys appears twice.
            return
                versionDependencies.Union(allDependencies)
                    .Distinct()
                    .ToList();
        }

        /// <summary>
        /// Same one-level expansion, but only versions already loaded in the session cache
        /// contribute their dependencies; unloaded ones stay in the result without expansion, and
        /// duplicates are removed.
        /// </summary>
        public List<Guid> GetAllLoadedVersionDependencies(List<Guid> versionDependencies)
        {
            var allDependencies = new List<Guid>();
            foreach (var versionDependency in versionDependencies)
            {
                var version = AdminSession.WorkflowAdminSession.GetLoadedServerVersionOrNull(versionDependency);
                if (version != null)
                {
                    allDependencies.AddRange(version.VersionDependencies);
                }
            }

            return
                versionDependencies.Union(allDependencies)
                    .Distinct()
                    .ToList();
        }

        /// <summary>
        /// Optionally commits every dependency still InEditing before saving and committing the
        /// given version, with a reload only after the final commit. The dependency commits use the
        /// same message.
        /// </summary>
        public async Task<bool> CommitDataAndCurrentVersionAsync(
            Guid versionIdentifier,
            string data,
            string message,
            List<Guid> versionDependencies,
            SharedFlowServerVersionPrerequisites prerequisites,
            bool commitDependencies,
            ServerObjectVersionError errors,
            List<Guid> transitiveDependencies)
        {
            return await Task.Run(() =>
                {
                    // Stops at the first dependency whose commit fails and returns false;
                    // dependencies committed before that stay committed and the main version is
                    // not saved.
                    if (commitDependencies)
                    {
                        foreach (var versionIdentifierDependency in versionDependencies)
                        {
                            var dependentVersion = AdminSession.WorkflowAdminSession.GetServerVersion(versionIdentifierDependency);
                            // Versions that are unknown or already committed are passed over, so
                            // only InEditing dependencies are committed here.
                            if ((dependentVersion != null) && (dependentVersion.State == ServerObjectVersionState.InEditing))
                            {
                                if (!CommitCurrentVersion(dependentVersion.VersionIdentifier, message,
                                    false))
                                {
                                    return false;
                                }
                            }
                        } // perform version dependency commit
                    } // Commit dependencies

                    SharedFlowServerVersionData versionData = new SharedFlowServerVersionData();
                    versionData.Data = data;
                    versionData.VersionIdentifier = versionIdentifier;
                    versionData.VersionDependencies = versionDependencies;
                    // The list passed as transitiveDependencies is stored as
                    // DirectDependenciesOrNull on the saved data.
                    versionData.DirectDependenciesOrNull = transitiveDependencies;
                    versionData.Errors = errors;

                    // Saving and committing happen together; a failed save skips the commit, and a
                    // successful commit reloads the server objects.
                    return CommitDataAndCurrentVersion(versionData, message, true);
                }
            );
        }

        /// <summary>
        /// Copies the node's object as a new server object built from its highest-numbered
        /// committed version, with "(2)" appended to the name, and opens the copy. First throws
        /// when the node resolves to no object or the object has no committed version.
        /// </summary>
        public Task<bool> DuplicateNode(Node node, Func<string, Guid, Task<string>> environmentRemap)
        {
            return Task.Run(async () =>
                {
                    var obj = GetServerObjectsFromNodes(new List<Node> { node }).First();
                    // Versions in InitialObjectInEditing or InEditing are skipped, so the copy is
                    // always built from committed data.
                    var version = obj.Versions.OrderByDescending(x => x.VersionNumber)
                        .First(x =>
                            x.State != ServerObjectVersionState.InitialObjectInEditing &&
                            x.State != ServerObjectVersionState.InEditing);

                    var data = GetVersionData(version.VersionIdentifier);
                    var export = CreateExportInformation(obj, version, data);

                    export.Name += "(2)";

                    // The duplicated flag makes the commit message read "Duplicated version."
                    // instead of "Imported version.".
                    return await ImportSingleServerObjectVersion(export, node, true, environmentRemap);
                }
            );
        }

        public Task<bool> CommitCurrentVersionAsync(Guid versionIdentifier, string message)
        {
            return Task.Run(() => CommitCurrentVersion(versionIdentifier, message, true));
        }

        public Task<bool> CommitCurrentVersionAsync(Guid versionIdentifier, string message, bool reloadServerObjects)
        {
            return Task.Run(() => CommitCurrentVersion(versionIdentifier, message, reloadServerObjects));
        }

        public Task ReloadOnlyServerObjects()
        {
            return Task.Run(() =>
            {
                AdminSession.WorkflowAdminSession.ReloadOnlyServerObjects(false);
            });
        }

        /// <summary>
        /// Downloads the newest distributed version behind the link and installs it as a new
        /// subscription folder tree, then hands publishAction a map from each non-fragment object's
        /// identifier to its imported version identifier. The result is true only when the download
        /// reports success.
        /// </summary>
        public Task<bool> AddFromSubscriptionLinkAsync(string link, Node targetNodeOrNull, Func<Dictionary<Guid, Guid>, Task> publishAction)
        {
            return Task.Run(delegate
            {
                // The callback is a synchronous Action, so the async steps inside it are blocked
                // on with GetAwaiter().GetResult() while running on a pool thread.
                return DownloadSubscriptionPackage(link, delegate (Stream stream, SharedDistributedVersion distVersion)
                {
                    // The archive is opened with leaveOpen true, so the stream's lifetime stays
                    // with the download session.
                    using var archive = new ZipArchive(stream, ZipArchiveMode.Read, true);

                    List<ExportFolderInformation> folders = UnpackFolders(archive);
                    // The root is the folder entry with no parent; First throws when the package
                    // has none.
                    var root = folders.First(f => f.ParentIdentifier == Guid.Empty);

                    // Storing the link on the root folder is what later lets
                    // UpdateSubscriptionToLatestVersionAsync find where to download updates from.
                    root.SubscriptionLinkOrNull = link;

                    // The folder tree is only created when the root is not already on the server;
                    // subscribing again to the same package reuses the existing folders.
                    if (AdminSession.WorkflowAdminSession.ServerFolders.All(f => f.Identifier != root.Identifier))
                    {
                        SaveFolderStructure(folders, targetNodeOrNull);
                    }

                    var objects = UnpackServerObjects(archive);

                    // All objects go directly into the root folder, whatever subfolder layout the
                    // package carries.
                    CreateOrUpdateSubscribedServerObjects(objects, root.Identifier, distVersion).GetAwaiter().GetResult();

                    // Reloading before publishAction makes the newly committed versions visible in
                    // the cached lists the publish step reads.
                    AdminSession.WorkflowAdminSession.ReloadServerObjects(false);

                    var objectMappings = objects.Where(o => o.Value.Type != ServerObjectType.Fragment)
                        .ToDictionary(k => k.Key, v => v.Value.VersionIdentifier);

                    publishAction(objectMappings).GetAwaiter().GetResult();
                });
            });
        }

        /// <summary>
        /// Reads the subscription link stored on the node's folder and runs the update; First
        /// throws when the folder is not in the cached list. Task.Run unwraps the inner
        /// Task&lt;bool&gt;, so the result is the update's own bool.
        /// </summary>
        public Task<bool> UpdateSubscriptionToLatestVersionAsync(SubscriptionTreeNode subscriptionNode, Func<Task> publishAction)
        {
            return Task.Run(delegate
            {
                var folder = AdminSession.WorkflowAdminSession.ServerFolders.First(f => f.Identifier == subscriptionNode.Identifier);
                return UpdateFromSubscriptionLinkAsync(folder.SubscriptionLinkOrNull, subscriptionNode, publishAction);
            });
        }

        /// <summary>
        /// Imports the newest distributed version into an existing subscription folder: objects are
        /// created or given the new version, the folder loses its pending-update mark, the cache is
        /// reloaded, and finishedAction runs.
        /// </summary>
        public Task<bool> UpdateFromSubscriptionLinkAsync(string link, SubscriptionTreeNode targetNode, Func<Task> finishedAction)
        {
            return Task.Run(delegate
            {
                return DownloadSubscriptionPackage(link, delegate (Stream stream, SharedDistributedVersion distVersion)
                {
                    using var archive = new ZipArchive(stream, ZipArchiveMode.Read, true);

                    var folder = AdminSession.WorkflowAdminSession.ServerFolders.First(f => f.Identifier == targetNode.Identifier);
                    var objects = UnpackServerObjects(archive);

                    CreateOrUpdateSubscribedServerObjects(objects, folder.Identifier, distVersion).GetAwaiter().GetResult();

                    // Clearing the mark keeps the folder from being reported as having an update
                    // once the new versions are in.
                    if (AdminSession.WorkflowAdminSession.SubscriptionFolderIdentifiersWithUpdate.Contains(targetNode.Identifier))
                    {
                        AdminSession.WorkflowAdminSession.SubscriptionFolderIdentifiersWithUpdate.Remove(targetNode.Identifier);
                    }

                    AdminSession.WorkflowAdminSession.ReloadServerObjects(false);

                    finishedAction().GetAwaiter().GetResult();
                });
            });
        }

        /// <summary>
        /// Imports a package file: application package folders, then folders, then objects, then
        /// menus. Returns false when any object fails to upload; folders and objects saved before
        /// the failure stay on the server.
        /// </summary>
        public async Task<bool> ImportPackageAsync(string filename, Node targetNodeOrNull, 
            Func<List<IdentifierMapping>, ExportInformation, Guid, SharedFlowServerVersionData> remappingFunc,
            Func<string[], Task<IEnumerable<string>>> environmentRemap)
        {
            return await Task.Run(async () =>
                {
                    // FileShare.None keeps other writers and readers off the file while the
                    // archive is being read.
                    using (var fs = File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.None))
                    using (var archive = new ZipArchive(fs, ZipArchiveMode.Read, true))
                    {
                        var folders = UnpackFolders(archive);

                        var applicationPackageFolders = UnpackApplicationPackageFolders(archive);
                        // Folders are saved before objects because SaveFolderStructure may give
                        // folders new identifiers, and objects then look up their parent through
                        // the same, already updated folder entries.
                        SaveApplicationPackageFolderStructur(applicationPackageFolders, targetNodeOrNull);
                        SaveFolderStructure(folders, targetNodeOrNull);

                        var objects = UnpackServerObjects(archive);

                        // environmentRemap gets every object's workflow data in archive order and
                        // must return as many strings in the same order, since results are matched
                        // back by index.
                        var edited = (await environmentRemap(objects.Select(o => o.Value.WorkflowData).ToArray())).ToList();
                        objects.Each((o, i) => o.Value.WorkflowData = edited[i]);

                        // Returns the old-to-new object and version identifier mappings, or null
                        // as soon as one object fails.
                        var identifierMappings = SaveServerObjects(objects, folders, targetNodeOrNull, remappingFunc);
                        if (identifierMappings == null)
                        {
                            return false;
                        }

                        // Menus are saved last so their workflow references can be rewritten with
                        // the identifier mappings of the objects just imported.
                        var menus = UnpackServerMenus(archive);
                        SaveServerMenus(menus, folders, targetNodeOrNull, identifierMappings);

                        return true;
                    }
                }
            );
        }

        /// <summary>
        /// Objects are handled one after another, each awaited before the next starts.
        /// </summary>
        private async Task CreateOrUpdateSubscribedServerObjects(
            IEnumerable<KeyValuePair<Guid, ExportInformation>> serverObjects,
            Guid folderIdentifier, SharedDistributedVersion version)
        {
            foreach (var exportObject in serverObjects)
            {
                await CreateOrUpdateSubscribedServerObject(exportObject.Key, exportObject.Value, folderIdentifier, version);
            }
        }

        /// <summary>
        /// Reuses the local object with the package's identifier or creates it in the folder, then
        /// adds the package's version only if the object does not already have it. Running the same
        /// package twice therefore adds nothing the second time.
        /// </summary>
        private Task CreateOrUpdateSubscribedServerObject(Guid identifier, ExportInformation exportInformation, Guid folderIdentifier, SharedDistributedVersion version)
        {
            return Task.Run(() =>
                {
                    var existingObject = AdminSession.WorkflowAdminSession.ServerObjects.FirstOrDefault(o => o.Identifier == identifier);
                    // An existing object needs no save, so its presence counts as success; only a
                    // newly built object depends on SaveServerObject.
                    var saveSuccessful = existingObject != null;

                    if (!saveSuccessful)
                    {
                        existingObject = new SharedFlowServerObject
                        {
                            Identifier = identifier,
                            Versions = new List<SharedFlowServerObjectVersion>(),
                            MetaData = CreateMetadataForExportInformation(exportInformation, folderIdentifier)
                        };

                        saveSuccessful = AdminSession.WorkflowAdminSession.SaveServerObject(existingObject);
                    }

                    // A failed save of a new object throws instead of returning, which aborts the
                    // whole download callback.
                    if (!saveSuccessful)
                    {
                        throw new ProgrammerSanityException("Fail");
                    }

                    var versionGuid = exportInformation.VersionIdentifier;
                    var existingVersions = AdminSession.WorkflowAdminSession.GetAllVersions(identifier, false);

                    // The version keeps the identifier it has on the distributing server, which is
                    // how repeated updates recognise versions they already have.
                    if (existingVersions.All(v => v.VersionIdentifier != versionGuid))
                    {
                        // The new version follows the highest-numbered local version; with no
                        // local versions the predecessor is Guid.Empty.
                        var predecessorVersionGuid = existingVersions.OrderByDescending(v => v.VersionNumber)
                            .FirstOrDefault()?.VersionIdentifier ?? Guid.Empty;

                        var resultNewObjectVersion =
                            AdminSession.WorkflowAdminSession.CreateNewObjectVersion(existingObject, versionGuid, predecessorVersionGuid, false);

                        AdminSession.WorkflowAdminSession.SaveServerObjectDataToVersion(
                            new SharedFlowServerVersionData
                            {
                                VersionDependencies = exportInformation.VersionDependencies,
                                DirectDependenciesOrNull = exportInformation.DirectDependenciesOrNull,
                                VersionIdentifier = versionGuid,
                                Data = exportInformation.WorkflowData
                            }, false);

                        var message = version.Comment;

                        // The commit message is the comment of the distributed version, so local
                        // history shows the publisher's comment.
                        AdminSession.WorkflowAdminSession.CommitCurrentVersion(versionGuid, message);
                    }
                }
            );
        }

        /// <summary>
        /// Downloads the newest distributed version, by When, for the link and passes its stream,
        /// together with that version's description, to packageAction. The link must contain
        /// /Subscribe/ for the server URL to be found, and First throws when nothing has been
        /// distributed yet.
        /// </summary>
        private bool DownloadSubscriptionPackage(string url,
            Action<Stream, SharedDistributedVersion> packageAction)
        {
            var serverString = GetServerUrlFromSubscriptionUrlOrNull(url);
            var versions = GetDistributedVersionsForSubscriptionUrl(url, false);
            var session = AdminSession.GetWorkflowSubscriptionSession(serverString.ToString());

            var latestVersion = versions.OrderByDescending(v => v.When).First();
            var versionId = latestVersion.VersionIdentifier;

            var downloadResult = session.GetDistributionUpdate(versionId, s => packageAction(s, latestVersion));

            // A null or false download result is reported as false; true means the session reports
            // the update as retrieved.
            if (downloadResult == null || !downloadResult.Value)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Guid.Empty stands for an unknown version, because Guid cannot be null.
        /// </summary>
        private Guid GetObjectIdentifier(Guid versionIdentifier)
        {
            var serverObject = AdminSession.WorkflowAdminSession.GetServerObjectFromVersionIdentifier(versionIdentifier, false);

            if (serverObject == null)
            {
                return Guid.Empty;
            }

            return serverObject.Identifier;
        }

        /// <summary>
        /// Saves the data into the version and commits it only if the save succeeded, so a failed
        /// save never leaves a committed version holding stale data.
        /// </summary>
        private bool CommitDataAndCurrentVersion(SharedFlowServerVersionData versionData,
            string message,
            bool reloadAfter)
        {
            var result = AdminSession.WorkflowAdminSession.SaveServerObjectDataToVersion(versionData, false);

            if ((result == null) || !result.Value)
                // Save data failed!
            {
                return false;
            }

            return CommitCurrentVersion(versionData.VersionIdentifier, message, reloadAfter);
        }

        /// <summary>
        /// Returns whether the session gave back a refreshed version; when reloadAfter is set the
        /// cache is reloaded even if the commit failed.
        /// </summary>
        private bool CommitCurrentVersion(Guid versionIdentifier, string message, bool reloadAfter)
        {
            var resultRefreshedVersion =
                AdminSession.WorkflowAdminSession.CommitCurrentVersion(versionIdentifier, message);

            if (reloadAfter)
            {
                AdminSession.WorkflowAdminSession.ReloadServerObjects(false);
            }

            return (resultRefreshedVersion != null);
        }

        /// <summary>
        /// Each menu is placed in the imported folder that lists its identifier as a child,
        /// otherwise in the folder derived from the target node. The folder identifiers seen here
        /// are the ones SaveFolderStructure may already have replaced.
        /// </summary>
        private void SaveServerMenus(
            List<ExportMenuInformation> menus,
            List<ExportFolderInformation> folders,
            Node targetNodeOrNull,
            List<IdentifierMapping> serverObjectMappings)
        {
            var fallback = GetTargetIdentifierFromNode(targetNodeOrNull);
            foreach (var exportMenuInformation in menus)
            {
                var parentExportFolder =
                    folders.FirstOrDefault(f => f.ChildObjects.Contains(exportMenuInformation.Menu.Identifier));
                var parentId = parentExportFolder?.Identifier ?? fallback;
                UploadMenuConfigurationWithNewIdentifiers(parentId, targetNodeOrNull.ApplicationPackageIdOrEmpty(), exportMenuInformation.Menu,
                    serverObjectMappings);
            }
        }

        /// <summary>
        /// Imports objects in two phases. First each object and its first version are created and
        /// an old-to-new mapping is recorded, for example old object O1 with version V1 becoming N1
        /// with W1. After one reload, remappingFunc builds each version's data with the complete
        /// mapping list, so references between imported objects can be rewritten, and the data is
        /// saved and committed without opening.
        /// </summary>
        private List<IdentifierMapping> SaveServerObjects(
            List<KeyValuePair<Guid, ExportInformation>> objects,
            List<ExportFolderInformation> folders,
            Node targetNodeOrNull,
            Func<List<IdentifierMapping>, ExportInformation, Guid, SharedFlowServerVersionData> remappingFunc)
        {
            var fallback = GetTargetIdentifierFromNode(targetNodeOrNull);
            var uploadedObjects = new List<Tuple<ExportInformation, Tuple<Guid, Guid>>>();
            var identifierMappings = new List<IdentifierMapping>();

            foreach (var exportInformation in objects)
            {
                // ChildObjects still hold the package's old object identifiers, which match the
                // keys here even after the folders themselves got new identifiers.
                var parentExportFolder =
                    folders.FirstOrDefault(f => f.ChildObjects.Contains(exportInformation.Key));
                var parentId = parentExportFolder?.Identifier ?? fallback;
                var identifiers = StartUploadImportedObject(exportInformation.Value, parentId,
                    targetNodeOrNull.ApplicationPackageIdOrEmpty());
                // Failure returns null at once; objects created earlier in the loop remain on the
                // server.
                if (identifiers == null)
                {
                    return null;
                }
                uploadedObjects.Add(new Tuple<ExportInformation, Tuple<Guid, Guid>>(exportInformation.Value, identifiers));
                identifierMappings.Add(new IdentifierMapping
                {
                    OldObject = exportInformation.Key,
                    OldVersion = exportInformation.Value.VersionIdentifier,
                    NewObject = identifiers.Item1,
                    NewVersion = identifiers.Item2
                });
            }

            // A single reload after all creations makes every new version visible to the session
            // before its data is saved.
            AdminSession.WorkflowAdminSession.ReloadServerObjects(false);

            foreach (var uploadedObject in uploadedObjects)
            {
                var versionData = remappingFunc(identifierMappings, uploadedObject.Item1, uploadedObject.Item2.Item2);
                if (!EndUploadImportedObject(uploadedObject.Item2, versionData, false, false).GetAwaiter().GetResult())
                {
                    return null;
                }
            }

            return identifierMappings;
        }

        /// <summary>
        /// Saves content only into a version that is still InEditing; an unknown or committed
        /// version yields Guid.Empty. On success returns the version identifier and reloads the
        /// server objects.
        /// </summary>
        public Task<Guid> SaveVersionContentAsync(Guid objectIdentifier, Guid versionIdentifier, string data,
            IEnumerable<Guid> versionDependencies, List<Guid> directDependencies, SharedFlowServerVersionPrerequisites prerequisites)
        {
            return Task.Run(() =>
                {
                    var version = GetVersionObject(objectIdentifier, versionIdentifier);

                    if ((version == null) || (version.State != ServerObjectVersionState.InEditing))
                    {
                        return Guid.Empty;
                    }

                    var versionData = CreateVersionDataObject(data, versionDependencies, version, versionIdentifier, directDependencies);

                    return SaveVersionContent(versionData);
                }
            );
        }

        /// <summary>
        /// Same as the overload above, but saves into any state the version is in, as long as it
        /// exists.
        /// </summary>
        public Task<Guid> SaveVersionContentAsync(Guid objectIdentifier, Guid versionIdentifier, string data, 
            IEnumerable<Guid> versionDependencies, List<Guid> directDependencies, bool isApplicationPackageInvolved)
        {
            return Task.Run(() =>
                {
                    var version = GetVersionObject(objectIdentifier, versionIdentifier);

                    if (version == null)
                    {
                        return Guid.Empty;
                    }

                    var versionData = CreateVersionDataObject(data, versionDependencies, version, versionIdentifier, directDependencies);

                    return SaveVersionContent(versionData);
                }
            );
        }

        /// <summary>
        /// The version's current Errors are read from the session and carried into the new data.
        /// VersionIdentifier comes from the version object, while the error lookup uses the
        /// identifier argument.
        /// </summary>
        private SharedFlowServerVersionData CreateVersionDataObject(string data, IEnumerable<Guid> versionDependencies,
            SharedFlowServerObjectVersion version, Guid versionIdentifier, List<Guid> directDependencies)
        {
            var versionData = new SharedFlowServerVersionData
            {
                Data = data,
                VersionDependencies = versionDependencies.ToList(),
                VersionIdentifier = version.VersionIdentifier,
                DirectDependenciesOrNull = directDependencies,
                Errors = AdminSession.WorkflowAdminSession.GetServerVersion(versionIdentifier).Errors,
            };

            return versionData;
        }

        /// <summary>
        /// Saves ready-made version data; on success it runs the file cleanup hook and then reloads
        /// through ReloadOnlyServerObjects, whereas SaveVersionContent uses ReloadServerObjects.
        /// </summary>
        public Task<Guid> SaveVersionContentAsync(SharedFlowServerVersionData versionData)
        {
            return Task.Run(() =>
                {
                    var result = AdminSession.WorkflowAdminSession.SaveServerObjectDataToVersion(versionData, false);

                    if (result != null && result.Value)
                    // Save data successful
                    {
                        RemoveFileIfExists(versionData);
                        AdminSession.WorkflowAdminSession.ReloadOnlyServerObjects(false);
                        return versionData.VersionIdentifier;
                    }

                    return Guid.Empty;
                }
            );
        }

        /// <summary>
        /// Shared by both SaveVersionContentAsync overloads that build the data themselves; returns
        /// Guid.Empty when the save fails or reports null.
        /// </summary>
        private Guid SaveVersionContent(SharedFlowServerVersionData versionData)
        {
            var result = AdminSession.WorkflowAdminSession.SaveServerObjectDataToVersion(versionData, false);

            if (result != null && result.Value)
            // Save data successful
            {
                RemoveFileIfExists(versionData);
                AdminSession.WorkflowAdminSession.ReloadServerObjects(false);
                return versionData.VersionIdentifier;
            }

            return Guid.Empty;
        }

        /// <summary>
        /// Decides whether a version may be used by the current object: false when the version
        /// cannot be resolved, belongs to the current object itself, or has a direct dependency
        /// that cannot be resolved or belongs to the current object. Dependencies are checked one
        /// level deep only.
        /// </summary>
        public Task<bool> AcceptableVersionAsync(Guid currentObjectIdentifier, Guid versionIdentifier,
            bool silentFailure)
        {
            return Task.Run(() =>
            {
                var serverObject = AdminSession.WorkflowAdminSession.GetServerObjectFromVersionIdentifier(versionIdentifier,
                    silentFailure);
                var version = serverObject?.Versions.FirstOrDefault(v => v.VersionIdentifier == versionIdentifier);

                if (version == null)
                {
                    return false;
                }

                if (serverObject.Identifier == currentObjectIdentifier)
                {
                    return false;
                }

                foreach (var versionDependency in version.VersionDependencies)
                {
                    var serverObjectDependency = AdminSession.WorkflowAdminSession.GetServerObjectFromVersionIdentifier(versionDependency,
                        silentFailure);

                    if (serverObjectDependency == null || serverObjectDependency.Identifier == currentObjectIdentifier)
                    {
                        return false;
                    }
                }

                return true;
            });
        }

        /// <summary>
        /// Recreates exported folders on the server in two passes. The first gives a folder a new
        /// Guid when its identifier already exists, and points its children at that Guid; for
        /// example an existing folder F becomes G and a child with parent F gets parent G. The
        /// second pass creates every folder, placing those without a parent under the folder
        /// derived from the target node.
        /// </summary>
        private void SaveFolderStructure(List<ExportFolderInformation> folders, Node targetNodeOrNull)
        {
            var fallbackIdentifier = GetTargetIdentifierFromNode(targetNodeOrNull);

            foreach (var exportFolderInformation in folders)
            {
                Guid folderGuid;

                if (AdminSession.WorkflowAdminSession.ServerFolders.Any(f => f.Identifier == exportFolderInformation.Identifier))
                {
                    folderGuid = Guid.NewGuid();
                    // Children are re-pointed before the folder's own identifier is replaced,
                    // because the match is made on the old identifier.
                    foreach (var folderInformation in folders.Where(f => f.ParentIdentifier == exportFolderInformation.Identifier))
                    {
                        folderInformation.ParentIdentifier = folderGuid;
                    }
                }
                else
                {
                    folderGuid = exportFolderInformation.Identifier;
                }

                // The entries are changed in place, so later users of the same list, such as
                // SaveServerObjects, see the new identifiers.
                exportFolderInformation.Identifier = folderGuid;
            }

            foreach (var importedFolder in folders)
            {
                var newFolder = new SharedFlowServerFolder(importedFolder.Identifier, importedFolder.DisplayName,
                    importedFolder.ParentIdentifier == Guid.Empty ? fallbackIdentifier : importedFolder.ParentIdentifier,
                    importedFolder.SubscriptionLinkOrNull);

                AdminSession.WorkflowAdminSession.CreateNewFolder(newFolder);
            }
        }

        /// <summary>
        /// Same two-pass scheme for application package folders, checked against the application
        /// package session's folders. The saved folder is built from FolderIdentifier together with
        /// the lock flag, package identifier and hashed key carried in the export.
        /// </summary>
        private void SaveApplicationPackageFolderStructur(List<ExportApplicationPackageFolderInformation> folders, Node targetNodeOrNull)
        {
            var fallbackIdentifier = GetTargetIdentifierFromNode(targetNodeOrNull);

            foreach (var exportFolderInformation in folders)
            {
                Guid folderGuid;

                if (AdminSession.ApplicationPackageConfigurationSession.ApplicationPackageFolders.Any(f => f.Identifier == exportFolderInformation.Identifier))
                {
                    folderGuid = Guid.NewGuid();
                    foreach (var folderInformation in folders.Where(f => f.ParentIdentifier == exportFolderInformation.Identifier))
                    {
                        folderInformation.ParentIdentifier = folderGuid;
                    }
                }
                else
                {
                    folderGuid = exportFolderInformation.Identifier;
                }

                exportFolderInformation.Identifier = folderGuid;
            }

            foreach (var importedFolder in folders)
            {
                var newFolder = new SharedApplicationPackageFolder(importedFolder.FolderIdentifier, importedFolder.DisplayName,
                    importedFolder.ParentIdentifier == Guid.Empty ? fallbackIdentifier : importedFolder.ParentIdentifier,
                    importedFolder.Locked, importedFolder.ApplicationPackageIdentifier, importedFolder.HashedKey);

                AdminSession.ApplicationPackageConfigurationSession.SaveApplicationPackageFolder(newFolder);
            }
        }

        /// <summary>
        /// Finds the folder that imports should land in. For object, menu and application package
        /// nodes this is their containing folder, when the item is in the cached lists; for folder
        /// nodes it is the node's own folder. A null or unmatched node gives Guid.Empty.
        /// </summary>
        private Guid GetTargetIdentifierFromNode(Node targetNodeOrNull)
        {
            if (targetNodeOrNull == null)
            {
                return Guid.Empty;
            }
            // Object nodes are checked first, then menus, packages, package folders and plain
            // folders; the first matching type decides.
            if ((targetNodeOrNull is ServerObjectTreeNode treeObject) &&
                AdminSession.WorkflowAdminSession.ServerObjects.Any(
                    x => x.Identifier == treeObject.Identifier))
            {
                return AdminSession.WorkflowAdminSession.ServerObjects.First(
                        x => x.Identifier == treeObject.Identifier)
                    .MetaData.FolderIdentifier;
            }
            if ((targetNodeOrNull is ServerMenuTreeNode treeMenu) &&
                AdminSession.MenuConfigurationSession.MenuConfigurations.Any(
                    x => x.Identifier == treeMenu.Identifier))
            {
                return AdminSession.MenuConfigurationSession.MenuConfigurations.First(
                        x => x.Identifier == treeMenu.Identifier)
                    .FolderIdentifier;
            }
            if ((targetNodeOrNull is ServerApplicationPackageTreeNode treeApplicationPackage) &&
                AdminSession.ApplicationPackageConfigurationSession.ApplicationPackageBasicConfigurations.Any(
                    x => x.Identifier == treeApplicationPackage.Identifier))
            {
                return AdminSession.ApplicationPackageConfigurationSession.ApplicationPackageBasicConfigurations.First(
                        x => x.Identifier == treeApplicationPackage.Identifier)
                    .FolderIdentifier;
            }
            if (targetNodeOrNull is ServerApplicationPackageFolderTreeNode treeApplicationPackageFolder)
            {
                return treeApplicationPackageFolder.FolderIdentifier;
            }
            if (targetNodeOrNull is ServerFolderTreeNode treeFolder)
            {
                return treeFolder.Identifier;
            }

            return Guid.Empty;
        }

        /// <summary>
        /// Reads every .folder entry; the names serve only to select entries.
        /// </summary>
        private static List<ExportFolderInformation> UnpackFolders(ZipArchive archive)
        {
            return UnpackExport<ExportFolderInformation>(archive, ".folder").Select(x => x.Value)
                .ToList();
        }

        private static List<ExportApplicationPackageFolderInformation> UnpackApplicationPackageFolders(ZipArchive archive)
        {
            return UnpackExport<ExportApplicationPackageFolderInformation>(archive, ".appfolder").Select(x => x.Value)
                .ToList();
        }

        /// <summary>
        /// The entry name without ".flow" is parsed as the object's Guid, matching the
        /// "{id:N}.flow" names the exporters write; Guid.Parse throws on any other name.
        /// </summary>
        private static List<KeyValuePair<Guid, ExportInformation>> UnpackServerObjects(ZipArchive archive)
        {
            return UnpackExport<ExportInformation>(archive, ".flow")
                .Select(x => new KeyValuePair<Guid, ExportInformation>(Guid.Parse(x.Key), x.Value)).ToList();
        }

        private static List<ExportMenuInformation> UnpackServerMenus(ZipArchive archive)
        {
            return UnpackExport<ExportMenuInformation>(archive, ".mflow").Select(x => x.Value)
                .ToList();
        }

        /// <summary>
        /// Deserializes every entry whose name ends with the extension, ignoring case, and pairs it
        /// with the name minus that extension. One serializer is built per call and reused for all
        /// entries of type T.
        /// </summary>
        private static List<KeyValuePair<string, T>> UnpackExport<T>(ZipArchive archive, string extension)
        {
            var result = new List<KeyValuePair<string, T>>();
            var sr = new XmlSerializer(typeof(T));

            foreach (var entry in archive.Entries.Where(x => x.Name.EndsWith(extension, StringComparison.InvariantCultureIgnoreCase)))
            {
                using (var stream = entry.Open())
                {
                    var export = (T)sr.Deserialize(stream);
                    result.Add(new KeyValuePair<string, T>(entry.Name.Replace(extension, string.Empty), export));

                    stream.Close();
                }
            }

            return result;
        }

        /// <summary>
        /// Publishes a committed version of an existing object, with data supplied by the caller.
        /// Fails when the object or version is unknown or the version is still InEditing; reloads
        /// the cache only when the publish succeeded and the caller asked for it.
        /// </summary>
        public Task<bool> PublishAsync(SharedDesignerWorkflowHeader designerWorkflowHeader, string workflowData, string connectorTaskData, bool reloadServerObjects)
        {
            return Task.Run(() =>
                {
                    var version = AdminSession.WorkflowAdminSession.ServerObjects.FirstOrDefault(obj => obj.Identifier == designerWorkflowHeader.Identity);
                    if (version == null)
                    {
                        return false;
                    }
                    
                    var serverObjectVersion = GetVersionObject(designerWorkflowHeader.Identity, designerWorkflowHeader.Version);

                    if ((serverObjectVersion == null) || (serverObjectVersion.State == ServerObjectVersionState.InEditing))
                    // Object or version does not exist or is not committed
                    {
                        return false;
                    }

                    var success = AdminSession.WorkflowAdminSession.Publish(serverObjectVersion,
                        designerWorkflowHeader, workflowData, connectorTaskData);
                    if (success && reloadServerObjects)
                    // Refresh server objects because versions have changed
                    {
                        AdminSession.WorkflowAdminSession.ReloadServerObjects(false);
                    }

                    return success;
                }
            );
        }

        /// <summary>
        ///     Returns true if the given version can be published (can be performed by a data object token).
        /// </summary>
        /// <param name="versionIdentifier">the version to test.</param>
        /// <returns>True if the version can be published by a DO token, false if this is not allowed.</returns>
        public Task<bool> CanBePublishedAsync(Guid objectIdentifier, Guid versionIdentifier)
        {
            return Task.Run(() =>
                {
                    // GetVersionObject yields null when the object is not in the cached list or
                    // the session finds no such version.
                    var version = GetVersionObject(objectIdentifier, versionIdentifier);

                    if (version == null)
                    {
                        return false;
                    }

                    // can be published if committed but not published yet...
                    return version.IsCommitted() && (!version.IsActiveVersion);
                }
            );
        }

        /// <summary>
        ///     Returns true if the given version can be shared.
        /// </summary>
        /// <param name="versionIdentifier">the version to test.</param>
        /// <returns>True if the version is committed and active, otherwise false.</returns>
        public bool CanShareVersionAsync(Guid objectIdentifier, Guid versionIdentifier)
        {
            // The mirror of CanBePublishedAsync: sharing needs the version to be committed and
            // already active.
            var version = GetVersionObject(objectIdentifier, versionIdentifier);

            if (version == null)
            {
                return false;
            }

            return version.IsCommitted() && (version.IsActiveVersion);
        }

        /// <summary>
        /// An object not in the cached list is reported as not a fragment.
        /// </summary>
        public bool IsFragment(Guid objectIdentifier)
        {
            var so  = AdminSession.WorkflowAdminSession.ServerObjects.FirstOrDefault(x => x.Identifier == objectIdentifier);

            if (so == null)
            {
                return false;
            }

            return so.MetaData.Type == ServerObjectType.Fragment;
        }

        /// <summary>
        /// Resolves the object through the version identifier; an unknown version matches no type.
        /// </summary>
        public bool IsWorkflowType(Guid versionIdentifier, ServerObjectType type)
        {
            var so = AdminSession.WorkflowAdminSession.GetServerObjectFromVersionIdentifier(versionIdentifier, false);

            if (so == null)
            {
                return false;
            }

            return so.MetaData.Type == type;
        }

        public Task<string> GetVersionDataAsync(Guid versionIdentifier)
        {
            return Task.Run(() => GetVersionData(versionIdentifier, false));
        }

        protected string GetVersionData(Guid versionIdentifier)
        {
            return GetVersionData(versionIdentifier, false);
        }

        /// <summary>
        /// silentFailure is passed on to the data fetch; the version lookup itself has no such
        /// flag.
        /// </summary>
        protected string GetVersionData(Guid versionIdentifier, bool silentFailure)
        {
            var version = AdminSession.WorkflowAdminSession.GetServerVersion(versionIdentifier);

            return AdminSession.WorkflowAdminSession.GetWorkflowData(version, silentFailure);
        }

        public Task<SharedDesignerWorkflowHeader> GetSharedDesignerWorkflowHeaderAsync(Guid versionIdentifier)
        {
            return Task.Run(() => GetSharedDesignerWorkflowHeader(versionIdentifier));
        }

        public SharedDesignerWorkflowHeader GetSharedDesignerWorkflowHeader(Guid versionIdentifier)
        {
            return AdminSession.WorkflowAdminSession.GetSharedDesignerWorkflowHeader(versionIdentifier);
        }

        public string GetDisplayName(Guid objectIdentifier)
        {
            return AdminSession.WorkflowAdminSession.ServerObjects.FirstOrDefault(x => x.Identifier == objectIdentifier)?.MetaData.Name;
        }

        /// <summary>
        /// Returns the object name followed by the check-in user of its latest version in
        /// parentheses, such as "Orders (user)", the bare name when there is no version, and a
        /// fixed text when the object is unknown.
        /// </summary>
        public string GetDisplayNameWithLockedByInfo(Guid objectIdentifier)
        {
            var name = AdminSession.WorkflowAdminSession.ServerObjects.FirstOrDefault(x => x.Identifier == objectIdentifier);
            if (name == null)
            {
                return "Unknwon server object";
            }

            var objectName = name.MetaData.Name;
            var latestVersion = AdminSession.WorkflowAdminSession.GetLatestVersionOrNull(objectIdentifier);

            if( latestVersion == null )
            {
                return objectName;
            }

            return objectName + " (" + latestVersion.CheckInUser + ")";
        }

        /// <summary>
        /// Writes the caller's data, not data fetched from the server, together with the object's
        /// and version's metadata. First throws when the object is not cached.
        /// </summary>
        public async Task<bool> ExportServerObjectVersionToFileAsync(string fileName, Guid objectIdentifier, Guid versionIdentifier, string data)
        {
            return await Task.Run(() =>
                {
                    var serverObject =
                        AdminSession.WorkflowAdminSession.ServerObjects.First(x => x.Identifier == objectIdentifier);

                    var version = AdminSession.WorkflowAdminSession.GetServerVersionFromObject(serverObject,
                        versionIdentifier, false);

                    return WriteToFile(fileName, data, serverObject, version);
                }
            );
        }

        /// <summary>
        /// Exports the highest-numbered committed version; returns false when the object has no
        /// committed version, so nothing is written.
        /// </summary>
        public Task<bool> ExportLatestServerObjectVersionToFileAsync(string fileName, ServerObjectTreeNode node)
        {
            return Task.Run(() =>
            {
                var serverObject =
                    AdminSession.WorkflowAdminSession.ServerObjects.First(x => x.Identifier == node.Identifier);

                var version = serverObject.Versions.OrderByDescending(x => x.VersionNumber)
                    .FirstOrDefault(x =>
                        x.State != ServerObjectVersionState.InitialObjectInEditing &&
                        x.State != ServerObjectVersionState.InEditing);

                if( version == null  )
                {
                    return false;
                }

                var data = GetVersionData(version.VersionIdentifier);

                return WriteToFile(fileName, data, serverObject, version);
            });
        }

        /// <summary>
        /// Builds a package: one .flow entry per object, selected directly or found in selected
        /// folders at any depth, holding its newest committed version; one .mflow per menu; and the
        /// .folder tree of each selected folder. Objects without a committed version are left out.
        /// </summary>
        public Task<bool> ExportServerNodesToPackageAsync(string fileName, List<Node> nodes)
        {
            return Task.Run(() =>
            {
                using (var fs = File.Open(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    using var archive = new ZipArchive(fs, ZipArchiveMode.Create, true);
                    foreach (var serverObject in GetServerObjectsFromNodes(nodes))
                    {
                        var version = serverObject.Versions.OrderByDescending(x => x.VersionNumber)
                            .FirstOrDefault(x =>
                                x.State != ServerObjectVersionState.InitialObjectInEditing &&
                                x.State != ServerObjectVersionState.InEditing);

                        if (version != null)
                        {
                            // Entries are named by the object identifier in "N" format, which is
                            // what UnpackServerObjects parses back.
                            using (var writer = new StreamWriter(archive.CreateEntry($"{serverObject.Identifier:N}.flow").Open()))
                            {
                                var data = GetVersionData(version.VersionIdentifier);
                                XmlSerializerFactory<ExportInformation>.Serialize(writer, CreateExportInformation(serverObject, version, data));
                                writer.Close();
                            }
                        }
                    }

                    foreach (var serverMenu in GetServerMenusFromNodes(nodes))
                    {
                        using (var writer = new StreamWriter(archive.CreateEntry($"{serverMenu.Identifier:N}.mflow").Open()))
                        {
                            XmlSerializerFactory<ExportMenuInformation>.Serialize(writer, new ExportMenuInformation { Menu = serverMenu });
                            writer.Close();
                        }
                    }

                    foreach (var treeFolder in nodes.OfType<ServerFolderTreeNode>())
                    {
                        var folder = AdminSession.WorkflowAdminSession.ServerFolders.FirstOrDefault(x =>
                            x.Identifier == treeFolder.Identifier);
                        // The selected folder is written as a root without a parent, so an import
                        // places it under whatever target is chosen.
                        AddFolderStructureToArchive(archive, folder, true);
                    }

                    archive.Dispose();
                    return true;
                }
            });
        }

        /// <summary>
        /// Writes the given versions into a package on the caller's stream, which is left open.
        /// With a subscription link, a root folder with a fresh identifier and the first version's
        /// object name is written, listing all resolved objects as its children.
        /// </summary>
        public Task<bool> ExportVersionsToPackageAsync(Stream fs, IEnumerable<Guid> versions, string subscriptionLinkOrNull)
        {
            return Task.Run(() =>
            {
                using var archive = new ZipArchive(fs, ZipArchiveMode.Create, true);

                var firstSo = AdminSession.WorkflowAdminSession.GetServerObjectFromVersionIdentifier(versions.First(), false);

                // ToDictionary throws when the same version identifier appears twice; versions
                // that resolve to no object map to null and are skipped below.
                var serverObjects = versions.ToDictionary(x => x,
                        x => AdminSession.WorkflowAdminSession.GetServerObjectFromVersionIdentifier(x, false));

                if (!string.IsNullOrEmpty(subscriptionLinkOrNull))
                {
                    var rootFolder = new SharedFlowServerFolder(Guid.NewGuid(), firstSo.MetaData.Name, Guid.Empty,
                            subscriptionLinkOrNull);

                    // OfType drops the null entries, so only resolved objects are listed as
                    // children.
                    AddRootDistributionFolderToArchive(archive, rootFolder,
                        serverObjects.Values.OfType<SharedFlowServerObject>().Select(x => x.Identifier).ToList());
                }

                foreach (var version in versions)
                {
                    var serverObject = serverObjects[version];

                    if (serverObject != null)
                    {
                        using (var writer = new StreamWriter(archive.CreateEntry($"{serverObject.Identifier:N}.flow").Open()))
                        {
                            XmlSerializerFactory<ExportInformation>.Serialize(writer, CreateExportInformation(serverObject,
                                AdminSession.WorkflowAdminSession.GetServerVersion(version),
                                GetVersionData(version)));
                            writer.Close();
                        }
                    }
                }

                return true;
            });
        }

        /// <summary>
        /// Version identifiers the session cannot resolve come back as null and are ignored.
        /// </summary>
        public Task<bool> ContainsUncommittedVersionsAsync(List<Guid> versionIdentifiers)
        {
            return Task.Run(() =>
                AdminSession.WorkflowAdminSession.GetServerVersions(versionIdentifiers)
                    .Any(
                        y =>
                            y != null && y.State == ServerObjectVersionState.InEditing)
            );
        }

        /// <summary>
        /// Only the InEditing state counts; an object whose only version is InitialObjectInEditing
        /// is not reported here.
        /// </summary>
        public bool ContainsUncommittedVersions(List<Node> nodes)
        {
            var objects = GetServerObjectsFromNodes(nodes);

            return objects.Any(x => x.Versions.Any(y => y.State == ServerObjectVersionState.InEditing));
        }

        /// <summary>
        /// Collects the server object identifiers that menu items refer to, both direct workflow
        /// items and the workflow identities of inbox sieves, without repeats.
        /// </summary>
        public IEnumerable<Guid> GetMenuObjectDependencies(IEnumerable<SharedFlowMenuConfiguration> serverMenus)
        {
            var result = new List<Guid>();

            foreach (var menu in serverMenus)
            {
                var menuItems = AdminSession.MenuConfigurationSession.GetAllItems(menu.Identifier).ToList();

                result.AddRange(menuItems.Where(x => x.WorkflowItemOrNull != null).Select(x => x.WorkflowItemOrNull.ServerObjectIdentifier));
                result.AddRange(menuItems
                    .Where(x => x.InboxConfigurationOrNull != null)
                    .SelectMany(x => x.InboxConfigurationOrNull.Sieves.Select(z => z.WorkflowIdentity)));
            }

            return result.Distinct();
        }

        /// <summary>
        /// Combines menus for selected menu nodes with every menu in selected folders and their
        /// subfolders. A menu node not in the cached list contributes null.
        /// </summary>
        public List<SharedFlowMenuConfiguration> GetServerMenusFromNodes(List<Node> nodes)
        {
            var serverMenus = nodes.OfType<ServerMenuTreeNode>().Select(treeObject =>
                    AdminSession.MenuConfigurationSession.MenuConfigurations.FirstOrDefault(x =>
                        x.Identifier == treeObject.Identifier))
                .ToList();

            foreach (var treeFolder in nodes.OfType<ServerFolderTreeNode>())
            {
                serverMenus.AddRange(SearchInFolders(AdminSession.WorkflowAdminSession.ServerFolders.FirstOrDefault(x =>
                        x.Identifier == treeFolder.Identifier),
                    folderIdentifier =>
                        AdminSession.MenuConfigurationSession.MenuConfigurations.Where(o =>
                            o.FolderIdentifier == folderIdentifier)));
            }

            return serverMenus.Distinct().ToList();
        }

        /// <summary>
        /// Combines objects for selected object nodes with every object in selected folders at any
        /// depth; Distinct removes an object selected both directly and through its folder.
        /// </summary>
        public List<SharedFlowServerObject> GetServerObjectsFromNodes(List<Node> nodes)
        {
            var serverObjects = nodes.OfType<ServerObjectTreeNode>().Select(treeObject =>
                    AdminSession.WorkflowAdminSession.ServerObjects.FirstOrDefault(x =>
                        x.Identifier == treeObject.Identifier))
                .ToList();

            foreach (var treeFolder in nodes.OfType<ServerFolderTreeNode>())
            {
                serverObjects.AddRange(SearchInFolders(AdminSession.WorkflowAdminSession.ServerFolders.FirstOrDefault(x =>
                        x.Identifier == treeFolder.Identifier),
                    folderIdentifier =>
                        AdminSession.WorkflowAdminSession.ServerObjects.Where(o =>
                            o.MetaData.FolderIdentifier == folderIdentifier)));
            }

            return serverObjects.Distinct().ToList();
        }

        /// <summary>
        /// Package configurations are searched through the workflow server folders, using each
        /// configuration's FolderIdentifier.
        /// </summary>
        public List<SharedApplicationPackageBasic> GetServerApplicationPackagesFromNodes(List<Node> nodes)
        {
            var serverObjects = nodes.OfType<ServerApplicationPackageTreeNode>().Select(treeObject =>
                    AdminSession.ApplicationPackageConfigurationSession.ApplicationPackageBasicConfigurations.FirstOrDefault(x =>
                        x.Identifier == treeObject.Identifier))
                .ToList();

            foreach (var treeFolder in nodes.OfType<ServerFolderTreeNode>())
            {
                serverObjects.AddRange(SearchInFolders(AdminSession.WorkflowAdminSession.ServerFolders.FirstOrDefault(x =>
                        x.Identifier == treeFolder.Identifier),
                    folderIdentifier =>
                        AdminSession.ApplicationPackageConfigurationSession.ApplicationPackageBasicConfigurations.Where(o =>
                            o.FolderIdentifier == folderIdentifier)));
            }

            return serverObjects.Distinct().ToList();
        }

        /// <summary>
        /// Lazily yields, for each non-fragment object whose latest version is not both published
        /// and active, the object and that version's identifier. A latest version still InEditing
        /// is yielded with Guid.Empty, since it has nothing committed to publish.
        /// </summary>
        public IEnumerable<Tuple<Guid, Guid>> GetPublishableObjectVersionIdentifiers(List<Node> nodes)
        {
            var serverObjects = GetServerObjectsFromNodes(nodes);
            foreach (var serverObject in serverObjects.Distinct())
            {
                if (serverObject.MetaData.Type != ServerObjectType.Fragment)
                {
                    var version = AdminSession.WorkflowAdminSession.GetLatestVersionOrNull(serverObject.Identifier);

                    if (version != null)
                    {
                        if ((version.State != ServerObjectVersionState.CommittedAndPublished) || (!version.IsActiveVersion))
                        // Object or version does not exist or is not committed
                        {
                            if (version.State == ServerObjectVersionState.InEditing)
                            {
                                yield return new Tuple<Guid, Guid>(serverObject.Identifier, Guid.Empty);
                            }
                            else
                            {
                                yield return new Tuple<Guid, Guid>(serverObject.Identifier, version.VersionIdentifier);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns one identifier per object, its newest committed version; objects with none are
        /// left out.
        /// </summary>
        public List<Guid> GetExportableObjectVersionIdentifiers(List<Node> nodes)
        {
            var serverObjects = GetServerObjectsFromNodes(nodes);

            var result = new List<Guid>();

            foreach (var serverObject in serverObjects.Distinct())
            {
                var version = serverObject.Versions.OrderByDescending(x => x.VersionNumber)
                    .FirstOrDefault(x =>
                        x.State != ServerObjectVersionState.InitialObjectInEditing &&
                        x.State != ServerObjectVersionState.InEditing);

                if (version != null)
                {
                    result.Add(version.VersionIdentifier);
                }
            }

            return result;
        }

        /// <summary>
        /// Imports a single menu file under a new identifier into the folder derived from the
        /// target. mapRoles receives the new identifier because the upload overwrites the menu's
        /// Identifier before that call. An empty mapping list leaves workflow references in the
        /// menu unchanged.
        /// </summary>
        public Task<bool> ImportSingleServerMenuAsync(string fileName, Node targetNodeOrNull, Func<Guid, Guid, Task> mapRoles)
        {
            return Task.Run(async () =>
                {
                    ExportMenuInformation export;

                    using (var reader = new StringReader(File.ReadAllText(fileName)))
                    {
                        export = XmlSerializerFactory<ExportMenuInformation>.Deserialize(reader);
                    }

                    if (export == null)
                    {
                        return false;
                    }

                    var applicationPackageId = targetNodeOrNull.ApplicationPackageIdOrEmpty();
                    var result = UploadMenuConfigurationWithNewIdentifiers(GetTargetIdentifierFromNode(targetNodeOrNull), applicationPackageId, export.Menu,
                        new List<IdentifierMapping>());
                    await mapRoles(export.Menu.Identifier, applicationPackageId);
                    return result;
                }
            );
        }

        /// <summary>
        /// Imports one exported object as a new object with a first version, optionally remaps its
        /// workflow data for the target package, then saves, commits, reloads and opens it.
        /// </summary>
        protected async Task<bool> ImportSingleServerObjectVersion(ExportInformation exportObject, Node targetNodeOrNull,
            bool duplicated, Func<string, Guid, Task<string>> environmentRemap)
        {
            var applicationPackageId = targetNodeOrNull.ApplicationPackageIdOrEmpty();
            var targetNodeId = GetTargetIdentifierFromNode(targetNodeOrNull);
            var uploadedObject = StartUploadImportedObject(exportObject, targetNodeId, applicationPackageId);

            if (uploadedObject == null)
            {
                return false;
            }

            if (environmentRemap != null)
            {
                // The remap runs after the object exists and before the data is saved, so the
                // saved data is already the remapped one.
                exportObject.WorkflowData = await environmentRemap(exportObject.WorkflowData, applicationPackageId);
            }

            var versionData = new SharedFlowServerVersionData
            {
                Data = exportObject.WorkflowData,
                VersionDependencies = exportObject.VersionDependencies,
                DirectDependenciesOrNull = exportObject.DirectDependenciesOrNull,
                VersionIdentifier = uploadedObject.Item2,
                Errors = AdminSession.WorkflowAdminSession.GetServerVersion(uploadedObject.Item2) != null ? 
                         AdminSession.WorkflowAdminSession.GetServerVersion(uploadedObject.Item2).Errors :
                         ServerObjectVersionError.ImportNewRequired
            };

            return await EndUploadImportedObject(uploadedObject, versionData, true, duplicated);
        }

        /// <summary>
        /// Accepts either a Flow5 workflow file, converted using the server's first language code
        /// and the file name without extension, or an XML-serialized export.
        /// </summary>
        public Task<bool> ImportSingleServerObjectVersionAsync(string fileName, Node targetNodeOrNull, Func<string, Guid, Task<string>> environmentRemap)
        {
            return Task.Run(async () =>
                {
                    var defaultLanguage = AdminSession.FlowSession.FlowServerContact.LanguageCodes.FirstOrDefault();

                    var fileContent = File.ReadAllText(fileName);

                    ExportInformation export;
                    if (Flow5WorkflowImporter.IsFlow5Workflow(fileContent))
                    {
                        export = Flow5WorkflowImporter.ImportFlow5Workflow(defaultLanguage, fileContent, Path.GetFileNameWithoutExtension(fileName));
                    }
                    else
                    {
                        using (var reader = new StringReader(fileContent))
                        {
                            export = XmlSerializerFactory<ExportInformation>.Deserialize(reader);
                        }
                    }

                    if (export == null)
                    {
                        return false;
                    }

                    return await ImportSingleServerObjectVersion(export, targetNodeOrNull, false, environmentRemap);
                }
            );
        }

        /// <summary>
        /// Returns three lines: object name, check-in user and local check-in time in "H:mm, d MMM
        /// yyyy" format; an unknown object or version gives an empty string.
        /// </summary>
        public Task<string> GetVersionInformationAsync(Guid versionIdentifier)
        {
            return Task.Run(() =>
            {
                var serverObject = AdminSession.WorkflowAdminSession.GetServerObjectFromVersionIdentifier(versionIdentifier, false);

                if (serverObject == null)
                {
                    return string.Empty;
                }

                var version = AdminSession.WorkflowAdminSession.GetServerVersionFromObject(serverObject,
                    versionIdentifier, false);

                if (version == null)
                {
                    return string.Empty;
                }

                return serverObject.MetaData.Name + Environment.NewLine +
                       version.CheckInUser + Environment.NewLine +
                       version.CheckInTimeLocal().ToString("H:mm, d MMM yyyy");
            });
        }

        /// <summary>
        /// Returns the new object's identifier, or Guid.Empty when the server rejects the creation.
        /// </summary>
        public Task<Guid> CreateServerObjectFromTemplateAsync(string name, ServerObjectType type,
            SharedPredefinedWorkflowInput predefinedWorkflowInput,
            SharedWorkflowOutputType workflowOutputType, Guid folder, int backgroundColorIndex, string iconString,
            string userDefaultLanguageName, bool isOfflineResource, string templateContent, Guid applicationPackageId)
        {
            return Task.Run(() =>
                {
                    var metaData = CreateServerObjectMetaData(name, type, predefinedWorkflowInput, workflowOutputType,
                        folder, backgroundColorIndex, iconString, userDefaultLanguageName, isOfflineResource);

                    return CreateServerObjectWithTemplate(metaData, templateContent, applicationPackageId);
                }
            );
        }

        /// <summary>
        /// Creates an object with empty predefined input and output type plus its first version,
        /// reloading afterwards; returns the object and version identifiers or null on failure.
        /// </summary>
        public Task<Tuple<Guid, Guid>> CreateNewServerObjectAsync(string name, ServerObjectType type, Guid folder,
            int backgroundColorIndex, string iconString, string userDefaultLanguageName, bool isOfflineResource)
        {
            return Task.Run(() =>
                {
                    var metaData = CreateServerObjectMetaData(name, type, SharedPredefinedWorkflowInput.Empty,
                        SharedWorkflowOutputType.Empty, folder, backgroundColorIndex, iconString,
                        userDefaultLanguageName, isOfflineResource);

                    return CreateServerObjectAndFirstVersion(metaData, true);
                }
            );
        }

        /// <summary>
        /// Finds the version still in InitialObjectInEditing, the state a freshly created object's
        /// first version is in; Guid.Empty when there is none.
        /// </summary>
        public Guid GetCreatedVersionIdentifier(Guid objectIdentifier)
        {
            var serverObject =
                AdminSession.WorkflowAdminSession.ServerObjects.FirstOrDefault(s => s.Identifier == objectIdentifier);
            var version = serverObject?.Versions.FirstOrDefault(v => v.State == ServerObjectVersionState.InitialObjectInEditing);

            return version?.VersionIdentifier ?? Guid.Empty;
        }

        public async Task<bool> ExportServerMenuToFile(string fileName, SharedFlowMenuConfiguration serverMenu)
        {
            return await Task.Run(() =>
                {
                    using (var fs = File.Open(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
                    {
                        XmlSerializerFactory<ExportMenuInformation>.Serialize(fs, new ExportMenuInformation { Menu = serverMenu });
                        fs.Close();
                        return true;
                    }
                }
            );
        }

        /// <summary>
        /// An object counts as a seed workflow only when its metadata has the "isSeedWorkflow" key;
        /// Boolean.Parse throws when the value is neither "true" nor "false".
        /// </summary>
        public bool IsSeedWorkflow(Guid serverObjectIdentifier)
        {
            var serverObject =
                AdminSession.WorkflowAdminSession.ServerObjects.FirstOrDefault(x => x.Identifier == serverObjectIdentifier);

            if (serverObject == null)
            {
                return false;
            }

            return (serverObject.MetaData.ApplicationMetaData.ContainsKey("isSeedWorkflow") &&
                    Boolean.Parse(serverObject.MetaData.ApplicationMetaData["isSeedWorkflow"]));
        }

        public IEnumerable<SharedLanguage> GetLanguages()
        {
            return AdminSession.FlowSession.FlowServerContact.Languages;
        }

        public bool HasVersion(Guid versionIdentifier)
        {
            return AdminSession.WorkflowAdminSession.GetLoadedServerVersionOrNull(versionIdentifier) != null;
        }

        public SharedFlowServerObject GetServerObjectFromVersionIdentifier(Guid versionIdentifier)
        {
            return AdminSession.WorkflowAdminSession.GetServerObjectFromVersionIdentifier(versionIdentifier, false);
        }

        /// <summary>
        /// Builds "{server}/Subscribe/{short id}", trimming a trailing slash from the server
        /// address so the path has no double slash.
        /// </summary>
        public string GetAccessUrlForDistribution(Guid identifier)
        {
            var serverUrl = AdminSession.FlowSession.FlowServerContact.ServerInfo.ServerAddress.TrimEnd('/');
            return $"{serverUrl}/Subscribe/{identifier.ToShortGuid()}";
        }

        public bool IsValidSubscriptionUrl(string subscriptionLink)
        {
            return GetServerUrlFromSubscriptionUrlOrNull(subscriptionLink) != null;
        }

        /// <summary>
        /// Takes everything before "/Subscribe/", found without regard to case, as the server's
        /// address; returns null when the marker is missing or the prefix is not an absolute URI.
        /// </summary>
        public Uri GetServerUrlFromSubscriptionUrlOrNull(string subscriptionLink)
        {
            var index = subscriptionLink.IndexOf("/Subscribe/", StringComparison.InvariantCultureIgnoreCase);

            if (index == -1)
            {
                return null;
            }

            if (!Uri.TryCreate(subscriptionLink.Substring(0, index), UriKind.Absolute, out var serverString))
            {
                return null;
            }

            return serverString;
        }

        /// <summary>
        /// The last path segment, after removing trailing slashes, is parsed as a short Guid, the
        /// form GetAccessUrlForDistribution writes.
        /// </summary>
        public Guid GetServerObjectIdFromSubscriptionUrlOrNull(string subscriptionLink)
        {
            var tokens = subscriptionLink.TrimEnd('/').Split('/');
            return tokens.Last().ParseShortGuid();
        }

        public Task<bool> IsVersionsAvailableForSubscriptionUrlAsync(string subscriptionLink)
        {
            return Task.Run(() => GetDistributedVersionsForSubscriptionUrl(subscriptionLink, false).Any());
        }

        /// <summary>
        /// True when the distributed object's identifier already exists locally, which means the
        /// link points to an object of this server.
        /// </summary>
        public bool IsDistributedFromMyOwnServer(string subscriptionLink)
        {
            var serverObjectIdentifier = GetServerObjectIdFromSubscriptionUrlOrNull(subscriptionLink);
            return AdminSession.WorkflowAdminSession.ServerObjects.Any(o => o.Identifier == serverObjectIdentifier);
        }

        public Task<bool> IsVersionForSubscriptionSupportedAsync(string subscriptionLink, NcAssemblyVersion version)
        {
            return Task.Run(() =>
            {
                var serverString = GetServerUrlFromSubscriptionUrlOrNull(subscriptionLink);
                var serverObjectIdentifier = GetServerObjectIdFromSubscriptionUrlOrNull(subscriptionLink);
                var session = AdminSession.GetWorkflowSubscriptionSession(serverString.ToString());
                var result = session.CheckFlowVersionCompatibility(serverObjectIdentifier, version);

                // A null answer from the remote session counts as not supported.
                return result != null && result.Value;
            });
        }

        public SharedFlowServerObject GetServerObject(Guid serverObjectIdentifier)
        {
            return AdminSession.WorkflowAdminSession.ServerObjects.FirstOrDefault(x => x.Identifier == serverObjectIdentifier);
        }

        public IEnumerable<SharedFlowServerObjectVersion> GetSuperiorVersions(Guid serverObjectIdentifier)
        {
            return AdminSession.WorkflowAdminSession.GetTopVersionDependingOnObject(serverObjectIdentifier);
        }

        /// <summary>
        /// Finds a local object in the subscription folder that holds any version offered by the
        /// distribution, then compares its highest-numbered version with the newest distributed one
        /// by When. Example: local newest V3 against distributed newest V4 gives true. With no
        /// matching local object it reports no update.
        /// </summary>
        protected bool IsUpdateAvailable(SharedFlowServerFolder subscriptionFolder, bool silent)
        {
            var availableVersions =
                GetDistributedVersionsForSubscriptionUrl(subscriptionFolder.SubscriptionLinkOrNull, silent);
            var serverObject = AdminSession.WorkflowAdminSession.ServerObjects.FirstOrDefault(s =>
               s.MetaData.FolderIdentifier == subscriptionFolder.Identifier && s.Versions.Any(v =>
                   availableVersions.Any(sv => sv.VersionIdentifier == v.VersionIdentifier)));

            if (serverObject == null)
            {
                return false;
            }

            return serverObject.Versions.OrderByDescending(v => v.VersionNumber).First().VersionIdentifier !=
                availableVersions.OrderByDescending(sv => sv.When).First().VersionIdentifier;
        }

        /// <summary>
        /// Asks the session for the version through its cached object; null when the object is not
        /// cached.
        /// </summary>
        protected SharedFlowServerObjectVersion GetVersionObject(Guid objectIdentifier, Guid versionIdentifier)
        {
            var serverObject = AdminSession.WorkflowAdminSession.ServerObjects.FirstOrDefault(x => x.Identifier == objectIdentifier);

            if (serverObject == null)
            {
                return null;
            }

            return AdminSession.WorkflowAdminSession.GetServerVersionFromObject(serverObject, versionIdentifier, false);
        }

        /// <summary>
        /// Unlike GetVersionObject, only searches the Versions list already held by the cached
        /// object.
        /// </summary>
        protected SharedFlowServerObjectVersion GetLoadedVersionObjectOrNull(Guid objectIdentifier, Guid versionIdentifier)
        {
            var serverObject = AdminSession.WorkflowAdminSession.ServerObjects.FirstOrDefault(x => x.Identifier == objectIdentifier);

            if (serverObject == null)
            {
                return null;
            }

            return serverObject.Versions.FirstOrDefault(v => v.VersionIdentifier == versionIdentifier);
        }

        protected ExportInformation CreateExportInformation(SharedFlowServerObject serverObject,
            SharedFlowServerObjectVersion version,
            string data)
        {
            // When the object has no application metadata the whole chain is skipped and the
            // export carries null. Union compares key and value, so an existing key with a
            // different value appears twice; on import the later entry wins.
            var appMetaData = serverObject.MetaData.ApplicationMetaData?.Union(
                    ApplicationMetaDataModel.GetExportMetaDataInformation(AdminSession.FlowSession.FlowServerContact.InstallationName,
                        AdminSession.FlowSession.FlowServerContact.NcAssemblyVersion.VersionInfo,
                        serverObject.MetaData.ApplicationMetaData.TryGetValue("LatestVersion", out var lv) ? lv : "N/A"))
                .Select(x => new ExportInformation.ApplicationMetaDataEntry { Key = x.Key, Value = x.Value }).ToList();

            return new ExportInformation
            {
                Name = serverObject.MetaData.Name,
                Type = serverObject.MetaData.Type,
                PredefinedWorkflowInput = serverObject.MetaData.PredefinedWorkflowInput,
                WorkflowOutputType = serverObject.MetaData.WorkflowOutputType,
                PublicProperties = serverObject.MetaData.PublicProperties ?? new List<SharedPublicPropertyDescription>(),
                VersionIdentifier = version.VersionIdentifier,
                VersionDependencies = version.VersionDependencies,
                DirectDependenciesOrNull = version.DirectDependenciesOrNull,
                ApplicationMetaData = appMetaData,
                WorkflowData = data,
            };
        }

        /// <summary>
        /// Saves a new object with a fresh identifier and creates its first version; returns null
        /// when saving fails, otherwise the object and version identifiers. Without reloadAfter the
        /// new version is not in the cached lists yet.
        /// </summary>
        protected Tuple<Guid, Guid> CreateServerObjectAndFirstVersion(SharedFlowServerObjectMetaData metaData, bool reloadAfter, Guid appPackageId = default)
        {
            var newObject = new SharedFlowServerObject
            {
                Identifier = Guid.NewGuid(),
                Versions = new List<SharedFlowServerObjectVersion>(),
                MetaData = metaData,
                ApplicationPackageId = appPackageId
            };

            var successfulSavedObject = AdminSession.WorkflowAdminSession.SaveServerObject(newObject);

            var version = Guid.Empty;

            if (successfulSavedObject)
            {
                version = AdminSession.WorkflowAdminSession.CreateNewObjectVersion(newObject, Guid.Empty, Guid.Empty, false)
                    .VersionIdentifier;
                if (reloadAfter)
                {
                    AdminSession.WorkflowAdminSession.ReloadServerObjects(false);
                }
            }

            if (!successfulSavedObject)
            {
                return null;
            }

            return new Tuple<Guid, Guid>(newObject.Identifier, version);
        }

        protected Guid CreateServerObjectWithTemplate(SharedFlowServerObjectMetaData metaData, string template, Guid applicationPackageId)
        {
            var newObject = new SharedFlowServerObject
            {
                Identifier = Guid.NewGuid(),
                Versions = new List<SharedFlowServerObjectVersion>(),
                MetaData = metaData,
                ApplicationPackageId = applicationPackageId,
            };

            var successfulSavedObject = AdminSession.WorkflowAdminSession.CreateServerObjectWithTemplate(newObject, template);

            if (!successfulSavedObject)
            {
                return Guid.Empty;
            }

            return newObject.Identifier;
        }

        /// <summary>
        /// Asks the server named in the link for the versions distributed for the linked object;
        /// silent is passed on to that call.
        /// </summary>
        private List<SharedDistributedVersion> GetDistributedVersionsForSubscriptionUrl(string subscriptionLink, bool silent)
        {
            var serverString = GetServerUrlFromSubscriptionUrlOrNull(subscriptionLink);
            var serverObjectIdentifier = GetServerObjectIdFromSubscriptionUrlOrNull(subscriptionLink);
            var session = AdminSession.GetWorkflowSubscriptionSession(serverString.ToString());
            return session.GetDistributedVersions(serverObjectIdentifier, silent).ToList();
        }

        /// <summary>
        /// FileMode.Create replaces an existing file; the result is always true when no exception
        /// occurs.
        /// </summary>
        private bool WriteToFile(string fileName, string data, SharedFlowServerObject serverObject, SharedFlowServerObjectVersion version)
        {
            using (var fs = File.Open(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                var exportInfo = CreateExportInformation(serverObject, version, data);
                XmlSerializerFactory<ExportInformation>.Serialize(fs, exportInfo);
                fs.Close();
                return true;
            }
        }

        /// <summary>
        /// Walks the folder tree depth-first through the cached folders, adding results from
        /// subfolders before the folder's own items.
        /// </summary>
        private IEnumerable<T> SearchInFolders<T>(SharedFlowServerFolder folder, Func<Guid, IEnumerable<T>> findFunc)
        {
            var result = new List<T>();

            foreach (var childFolder in AdminSession.WorkflowAdminSession.ServerFolders.Where(f => f.ParentIdentifierOrEmptyGuid == folder.Identifier))
            {
                result.AddRange(SearchInFolders(childFolder, findFunc));
            }

            result.AddRange(findFunc(folder.Identifier));

            return result;
        }

        /// <summary>
        /// Writes one .folder entry per folder, listing the identifiers of objects and menus
        /// directly inside it, then recurses into subfolders. Only non-root entries carry a
        /// ParentIdentifier, which is how import tells which folder to attach under the target.
        /// </summary>
        private void AddFolderStructureToArchive(ZipArchive archive, SharedFlowServerFolder folder, bool isRoot)
        {
            using (var writer = new StreamWriter(archive.CreateEntry($"{folder.Identifier:N}.folder").Open()))
            {
                var objects = AdminSession.WorkflowAdminSession.ServerObjects.Where(x =>
                    x.MetaData.FolderIdentifier == folder.Identifier);

                var menus = AdminSession.MenuConfigurationSession.MenuConfigurations.Where(x =>
                    x.FolderIdentifier == folder.Identifier);

                var subFolderInformation = new ExportFolderInformation
                {
                    ChildObjects = objects.Select(x => x.Identifier).Union(menus.Select(x => x.Identifier)).ToList(),
                    DisplayName = folder.Name,
                    Identifier = folder.Identifier,
                    SubscriptionLinkOrNull = folder.SubscriptionLinkOrNull,
                };
                
                if (!isRoot)
                {
                    subFolderInformation.ParentIdentifier = folder.ParentIdentifierOrEmptyGuid;
                }

                XmlSerializerFactory<ExportFolderInformation>.Serialize(writer, subFolderInformation);

                writer.Close();
            }

            foreach (var folderEntry in AdminSession.WorkflowAdminSession.ServerFolders.Where(f =>
                f.ParentIdentifierOrEmptyGuid == folder.Identifier))
            {
                AddFolderStructureToArchive(archive, folderEntry, false);
            }
        }

        /// <summary>
        /// Writes a single folder entry listing the given children. No ParentIdentifier is set; on
        /// import the root is looked up as the folder whose ParentIdentifier equals Guid.Empty.
        /// </summary>
        private void AddRootDistributionFolderToArchive(ZipArchive archive, SharedFlowServerFolder folder, List<Guid> children)
        {
            using (var writer = new StreamWriter(archive.CreateEntry($"{folder.Identifier:N}.folder").Open()))
            {
                var subFolderInformation = new ExportFolderInformation
                {
                    ChildObjects = children,
                    DisplayName = folder.Name,
                    Identifier = folder.Identifier,
                    SubscriptionLinkOrNull = folder.SubscriptionLinkOrNull,
                };

                XmlSerializerFactory<ExportFolderInformation>.Serialize(writer, subFolderInformation);
                writer.Close();
            }
        }

        /// <summary>
        /// Changes the given menu in place: new identifier, target folder and package, and every
        /// workflow item or inbox sieve pointing at an old object now points at the new one.
        /// References without a mapping are kept as they are. Returns the save result.
        /// </summary>
        private bool UploadMenuConfigurationWithNewIdentifiers(Guid folderIdentifier, Guid applicationPackageId, SharedFlowMenuConfiguration menu,
            List<IdentifierMapping> serverObjectMappings)
        {
            var newIdentifier = Guid.NewGuid();
            menu.Identifier = newIdentifier;
            menu.FolderIdentifier = folderIdentifier;
            menu.ApplicationPackageId = applicationPackageId;

            var mappings = serverObjectMappings.ToDictionary(x => x.OldObject, x => x.NewObject)
                .Concat(serverObjectMappings.ToDictionary(x => x.OldVersion, x => x.NewVersion));

            // Items in categories and root items are gathered into one list so both kinds are
            // remapped.
            var items = menu.Categories.SelectMany(c => c.Items).Union(menu.RootItems).ToList();

            foreach (var item in items.Where(i => i.WorkflowItemOrNull != null).Select(i => i.WorkflowItemOrNull)
                .Where(i => serverObjectMappings.Any(kvp => kvp.OldObject == i.ServerObjectIdentifier)))
            {
                item.ServerObjectIdentifier =
                    serverObjectMappings.First(kvp => kvp.OldObject == item.ServerObjectIdentifier).NewObject;
            }

            foreach (var item in items.Where(x => x.InboxConfigurationOrNull != null).SelectMany(x => x.InboxConfigurationOrNull.Sieves)
                .Where(i => serverObjectMappings.Any(kvp => kvp.OldObject == i.WorkflowIdentity)))
            {
                item.WorkflowIdentity =
                    serverObjectMappings.First(kvp => kvp.OldObject == item.WorkflowIdentity).NewObject;
            }

            if (!AdminSession.MenuConfigurationSession.SaveConfiguration(menu))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds object metadata from an export, placed in the given folder. Repeated keys in the
        /// exported application metadata overwrite earlier ones instead of throwing, so the last
        /// value of a key is kept.
        /// </summary>
        private SharedFlowServerObjectMetaData CreateMetadataForExportInformation(ExportInformation exportObject, Guid folderIdentifier)
        {
            var metadata = new SharedFlowServerObjectMetaData
            {
                ApplicationMetaData = new Dictionary<string, string>(),
                Name = exportObject.Name,
                Type = exportObject.Type,
                PredefinedWorkflowInput = exportObject.PredefinedWorkflowInput,
                WorkflowOutputType = exportObject.WorkflowOutputType,
                PublicProperties = exportObject.PublicProperties ?? new List<SharedPublicPropertyDescription>(),
                FolderIdentifier = folderIdentifier,
            };

            foreach (var entry in exportObject.ApplicationMetaData)
            {
                if (metadata.ApplicationMetaData.ContainsKey(entry.Key))
                {
                    metadata.ApplicationMetaData[entry.Key] = entry.Value;
                }
                else
                {
                    metadata.ApplicationMetaData.Add(entry.Key, entry.Value);
                }
            }

            metadata.ReplaceColorWithColorIndex();

            return metadata;
        }

        /// <summary>
        /// Creates the object and its first version without reloading; returns null when either
        /// identifier comes back empty, so callers need only one null check.
        /// </summary>
        private Tuple<Guid, Guid> StartUploadImportedObject(ExportInformation exportObject,
            Guid folderIdentifier, Guid appPackageId)
        {
            var metadata = CreateMetadataForExportInformation(exportObject, folderIdentifier);
            var identifiers = CreateServerObjectAndFirstVersion(metadata, false, appPackageId);

            if ((identifiers == null) || (identifiers.Item1 == Guid.Empty) || (identifiers.Item2 == Guid.Empty))
            // creation failed!
            {
                return null;
            }

            return identifiers;
        }

        /// <summary>
        /// Normalises the version data through an XDocument round trip before saving; when parsing
        /// fails the data is saved as it came. It then saves and commits, reloading only when the
        /// object is to be opened, and opens it on success.
        /// </summary>
        private async Task<bool> EndUploadImportedObject(
            Tuple<Guid, Guid> identifiers,
            SharedFlowServerVersionData versionData, bool openObject, bool duplicated)
        {
            // Cleanup XML
            try
            {
                // CheckCharacters false lets text with characters outside the XML character range
                // load instead of failing the round trip.
                var readerSettings = new XmlReaderSettings
                {
                    CheckCharacters = false,
                    IgnoreWhitespace = false,
                    Async = true
                };

                using (StringReader reader = new StringReader(versionData.Data))
                using (XmlReader xmlReader = XmlReader.Create(reader, readerSettings))
                {
                    await xmlReader.MoveToContentAsync();

                    XDocument doc = XDocument.Load(xmlReader);

                    using (StringWriter writer = new StringWriter())
                    {
                        doc.Save(writer);

                        versionData.Data = writer.ToString();
                    }
                }
            }
            catch
            {}
            
            // openObject doubles as the reload flag, and the reload must happen here because the
            // lookup below reads the new object from the cached list.
            var success = CommitDataAndCurrentVersion(versionData, duplicated ? "Duplicated version." : "Imported version.", openObject);

            if (success && openObject)
            {
                var newObject = AdminSession.WorkflowAdminSession.ServerObjects.First(x => x.Identifier == identifiers.Item1);
                // The data fetch starts on its own task so opening the editor does not wait for
                // it.
                var initialDataLoadTask = Task.Run(() => AdminSession.WorkflowAdminSession.GetWorkflowData(identifiers.Item2, true, false));

                // refreshed so we can open the objects
                PerformOpenObjectVersion(identifiers.Item1, identifiers.Item2, newObject.MetaData.Name,
                    newObject.Versions.First().VersionNumber, initialDataLoadTask);
            }

            return success;
        }

        /// <summary>
        /// Stores colour index, icon name and design language as application metadata strings; the
        /// "OfflineResource" key is added only for offline resources.
        /// </summary>
        private SharedFlowServerObjectMetaData CreateServerObjectMetaData(string name, ServerObjectType type,
            SharedPredefinedWorkflowInput predefinedWorkflowInput, SharedWorkflowOutputType workflowOutputType,
            Guid folder, int backgroundColorIndex, string iconString, string userDefaultLanguageName, bool isOfflineResource)
        {
            var metaData = new SharedFlowServerObjectMetaData
            {
                Name = name,
                Type = type,
                PredefinedWorkflowInput = predefinedWorkflowInput,
                WorkflowOutputType = workflowOutputType,
                FolderIdentifier = folder,
                ApplicationMetaData = new Dictionary<string, string>
                {
                    { "BackgroundColorIndex", backgroundColorIndex.ToString() },
                    { "IconStringName", iconString },
                    { "DesignLanguage", userDefaultLanguageName },
                }
            };

            if (isOfflineResource)
            {
                metaData.ApplicationMetaData["OfflineResource"] = "true";
            }

            return metaData;
        }
    }
}
