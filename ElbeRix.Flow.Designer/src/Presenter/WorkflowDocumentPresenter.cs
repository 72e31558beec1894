/*
 * Presents workflow server objects and their versions to a designer UI. It starts, claims,
 * reverts, unpublishes and shares versions, answers read-only, editable, lock and dependency
 * questions, and autosaves edited versions. Most public async methods wrap synchronous calls on
 * AdminSession's workflow and menu sessions in Task.Run, and they report opened or removed
 * documents through events rather than return values. Autosave is debounced per version:
 * ScheduleSave restarts a one-shot timer, and when the timer fires the data is written to a local
 * file, uploaded, and the file deleted once the server accepts it. Queries read the session's
 * cached server objects and menu configurations, so they reflect the most recent reload.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using ElbeRix.Flow.Client.Admin;
using ElbeRix.Flow.Communication.DC;
using ElbeRix.Flow.Communication.DC.Administration.Branding;
using ElbeRix.Flow.Communication.DC.Extensions;
using ElbeRix.Flow.Communication.DC.MenuConfiguration;
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;
using ElbeRix.Flow.Communication.DC.WorkflowSubscription;
using ElbeRix.Flow.Designer.MessagePassing;
using ElbeRix.Flow.Designer.Presenter.Extensions;
using ElbeRix.Flow.Designer.Presenter.Helpers;
using ElbeRix.Flow.Designer.Presenter.Interfaces;
using ElbeRix.Framework.Json;
using ElbeRix.Framework.Serialization;
using Timer = System.Timers.Timer;

namespace ElbeRix.Flow.Designer.Presenter
{
    /// <summary>
    /// Overrides two members of CoreOperationBasePresenter: PerformOpenObjectVersion forwards to
    /// the OpenObjectVersion event, and RemoveFileIfExists deletes a version's autosave file from
    /// the local save folder.
    /// </summary>
    public class WorkflowDocumentPresenter : CoreOperationBasePresenter, IWorkflowDocumentPresenter
    {
        /// <summary>
        /// Holds one autosave file per version, named by the version GUID in "N" format (32 hex
        /// digits, no hyphens). SaveDataToLocalDrive, UploadSavedFileToServer, RemoveFileIfExists
        /// and CanBeSaved all depend on this naming rule.
        /// </summary>
        private readonly string localSaveFolder;
        private readonly Dictionary<Guid, CancellationTokenSource> cancellationTokenSources = new Dictionary<Guid, CancellationTokenSource>();
        /// <summary>
        /// Carries the object and version identifiers, the name, the version number and a task that
        /// is still loading the workflow data, so a handler can open the document before the data
        /// arrives. Most raisers run inside Task.Run, so handlers may be called off the UI thread.
        /// </summary>
        public event Action<OpenObjectEventArgs> OpenObjectVersion;
        public event Action<Guid> OpenMenuConfiguration;

        /// <summary>
        /// Raised by RevertCurrentVersionAsync when no latest version can be found after the
        /// revert. The version identifier in the arguments is Guid.Empty.
        /// </summary>
        public event EventHandler<OpenObjectEventArgs> ItemRemoved;

        /// <summary>
        /// Raised just before the autosave file is read and sent to the server. It fires on the
        /// thread that runs the upload continuation, not on the caller of ScheduleSave.
        /// </summary>
        public event EventHandler<OpenObjectEventArgs> ObjectVersionStartedUpload;

        /// <summary>
        /// Raised only after a successful upload, from the last continuation of the autosave chain.
        /// </summary>
        public event EventHandler<OpenObjectEventArgs> ObjectVersionSaved;

        /// <summary>
        /// Receives a Create message for each version that ShareVersionAsync shares successfully.
        /// </summary>
        private IMessageHandler<SharedDistributedVersion> MessageHandler { get; set; }

        /// <summary>
        /// Holds one pending autosave timer per version identifier. An entry exists from the first
        /// ScheduleSave call until its timer fires. Every read and write takes a lock on this
        /// dictionary, because ScheduleSave runs on callers' threads and the timer's Elapsed
        /// handler runs on a pool thread.
        /// </summary>
        private readonly Dictionary<Guid, Timer> saveTimerSource = new Dictionary<Guid, Timer>();

        public WorkflowDocumentPresenter(AdminSession session, string localSaveFolder, IMessageHandler<SharedDistributedVersion> messageHandler)
            : base(session)
        {
            this.localSaveFolder = localSaveFolder;
            MessageHandler = messageHandler;
        }

        /// <summary>
        /// Refreshes both the server object cache and the menu configuration cache off the calling
        /// thread. Most query methods below read these caches.
        /// </summary>
        public async Task OnLoadAsync()
        {
            await Task.Run(() =>
                           {
                               AdminSession.WorkflowAdminSession.ReloadServerObjects(false);
                               AdminSession.MenuConfigurationSession.ReloadMenuConfigurations(false);
                           });
        }

        /// <summary>
        /// Throws InvalidOperationException when no latest version is found for the identifier.
        /// Otherwise it starts a non-forced version from the latest one, which returns Guid.Empty
        /// when another user holds the lock or creation fails.
        /// </summary>
        public async Task<Guid> StartNewVersionFromLatestAsync(Guid identifier)
        {
            return await Task.Run(() =>
                                  {
                                      var latestVersion = AdminSession.WorkflowAdminSession.GetLatestVersionOrNull(identifier);
                                      if (latestVersion == null)
                                      {
                                          throw new InvalidOperationException("Missing source version.");
                                      }

                                      return StartNewVersion(identifier, latestVersion.VersionIdentifier, false);
                                  });
        }

        /// <summary>
        /// Runs StartNewVersion on the thread pool. See that method for how force changes the
        /// choice of source version.
        /// </summary>
        public async Task<Guid> StartNewVersionAsync(Guid identifier, Guid sourceVersionIdentifier, bool force)
        {
            return await Task.Run(() => StartNewVersion(identifier, sourceVersionIdentifier, force));
        }

        /// <summary>
        /// Uses a one-second debounce on the default scheduler.
        /// </summary>
        public void ScheduleSave(Guid versionIdentifier, Func<SharedFlowServerVersionData> dataFunc)
        {
            ScheduleSave(versionIdentifier, dataFunc, 1000, TaskScheduler.Default);
        }

        /// <summary>
        /// Debounces saves per version. Each call restarts the countdown, so calls at 0 ms, 400 ms
        /// and 900 ms with a 1000 ms delay produce a single save at about 1900 ms. The dataFunc and
        /// taskScheduler kept are those of the call that created the timer; later calls before it
        /// fires only restart it. dataFunc is invoked when the timer fires, so it should return the
        /// state current at that moment.
        /// </summary>
        public void ScheduleSave(Guid versionIdentifier, Func<SharedFlowServerVersionData> dataFunc, int delayBeforeSave, TaskScheduler taskScheduler)
        {
            lock (saveTimerSource)
            {
            if (!saveTimerSource.ContainsKey(versionIdentifier))
            {
                // A one-shot timer: AutoReset false means Elapsed fires once per Start, and
                // Stop/Start below restarts it.
                var saveTimer = new Timer();
                saveTimer.Interval = delayBeforeSave;
                saveTimer.AutoReset = false;
                saveTimer.Elapsed += (obj, args) =>
                                    {
                                        // Each firing gets its own token source, which
                                        // SaveDataToLocalDrive checks between attempts to read the
                                        // data.
                                        var cts = new CancellationTokenSource();
                                        // Builds a three-step chain. The local write runs on the
                                        // given scheduler, then the upload, then reporting.
                                        // NotOnCanceled skips the upload if the write was
                                        // cancelled, and skips reporting if the upload was
                                        // cancelled.
                                        Task.Factory.StartNew(() =>
                                                              {
                                                                  // Returns the written file path, or an empty string
                                                                  // when no data could be obtained.
                                                                  return SaveDataToLocalDrive(versionIdentifier, dataFunc, cts);
                                                              },
                                                              cts.Token,
                                                              TaskCreationOptions.PreferFairness,
                                                              taskScheduler)
                                            .ContinueWith(localTask => { return UploadSavedFileToServer(versionIdentifier, localTask); }, TaskContinuationOptions.NotOnCanceled)
                                            .ContinueWith(saveTask => 
                                            {
                                                // A write or upload that threw is written to the log.
                                                // Guid.Empty marks a failed or skipped save, so
                                                // ObjectVersionSaved is raised only after the server
                                                // accepted the data and the local file was deleted.
                                                if (saveTask.IsFaulted)
                                                {
                                                    Logger.Log("[WorkflowDocumentPresenter] Failed to save version {0}: {1}", versionIdentifier, saveTask.Exception.GetBaseException().Message);
                                                    return;
                                                }
                                                if (saveTask.Result != Guid.Empty)
                                                {
                                                    ObjectVersionSaved?.Invoke(this, new OpenObjectEventArgs(saveTask.Result)); 
                                                }
                                            }, TaskContinuationOptions.NotOnCanceled);
                                        // The entry is removed as soon as the chain is started,
                                        // not when it finishes. A ScheduleSave that arrives while
                                        // an upload is still running therefore creates a new timer
                                        // and a second save cycle.
                                        lock (saveTimerSource)
                                        {
                                            saveTimerSource.Remove(versionIdentifier);
                                        }
                                    };
                saveTimerSource.Add(versionIdentifier, saveTimer);
            }

            // Stop followed by Start resets the countdown to the full interval even when the timer
            // is already running.
            saveTimerSource[versionIdentifier].Stop();
            saveTimerSource[versionIdentifier].Start();
            }
        }

        /// <summary>
        /// Builds the same folder-plus-"N"-GUID path as SaveDataToLocalDrive, so this discards any
        /// autosave file still waiting for that version.
        /// </summary>
        public override void RemoveFileIfExists(SharedFlowServerVersionData versionData)
        {
            var localDataFilename = Path.Combine(localSaveFolder, versionData.VersionIdentifier.ToString("N"));

            if (File.Exists(localDataFilename))
            {
                File.Delete(localDataFilename);
            }
        }

        /// <summary>
        /// Returns only the second element of IsLatestVersion, so an unknown version also yields
        /// false.
        /// </summary>
        public async Task<bool> IsLatestVersionAsync(Guid versionIdentifier)
        {
            return await Task.Run(() => IsLatestVersion(versionIdentifier).Item2);
        }

        public async Task<bool> IsReadOnlyAsync(Guid objectIdentifier, Guid versionIdentifier)
        {
            return await Task.Run(() => IsReadOnly(objectIdentifier, versionIdentifier));
        }

        /// <summary>
        /// Applies the same rule as IsReadOnly but looks the version up through
        /// GetLoadedVersionObjectOrNull. A version is writable only while it is in Creating state
        /// and its CheckInUser matches the current login, ignoring case. An empty identifier or a
        /// version that is not found counts as not read-only.
        /// </summary>
        public bool IsReadOnlyFast(Guid objectIdentifier, Guid versionIdentifier)
        {
            if (versionIdentifier == Guid.Empty)
            {
                return false;
            }

            var versionObject = GetLoadedVersionObjectOrNull(objectIdentifier, versionIdentifier);
            if (versionObject == null)
            {
                return false;
            }

            return (versionObject.State != ServerObjectVersionState.Creating || !versionObject.CheckInUser.Equals(AdminSession.FlowSession.Login, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Builds a tab title. For a read-only version 3 of an object named "Order" it returns
        /// "Order (v3, Read-only)". When the version number is -1 it returns "Order (Read-only)",
        /// and for an editable version it returns "Order". It returns null when either the object
        /// or the version is not found.
        /// </summary>
        public async Task<string> ObjectDisplayNameOrNullAsync(Guid objectIdentifier, Guid versionIdentifier)
        {
            return await Task.Run(() =>
                                  {
                                      var isReadOnly = IsReadOnly(objectIdentifier, versionIdentifier);
                                      var serverObject = AdminSession.WorkflowAdminSession.ServerObjects.FirstOrDefault(x => x.Identifier == objectIdentifier);
                                      var version      = GetVersionObject(objectIdentifier, versionIdentifier);

                                      if (serverObject == null || version == null)
                                      {
                                          return null;
                                      }

                                      var latestVersionNumber = version.VersionNumber > -1 ? $"v{version.VersionNumber}, " : string.Empty;
                                      return !isReadOnly ? $"{serverObject.MetaData.Name}" : $"{serverObject.MetaData.Name} ({latestVersionNumber}Read-only)";
                                  });
        }

        /// <summary>
        /// When no server objects are cached at all, it falls back to an empty
        /// SharedFlowServerObject. Otherwise objectIdentifier must be among them, because First
        /// throws InvalidOperationException when nothing matches.
        /// </summary>
        public SharedWorkflowHeader GetWorkflowHeader(Guid objectIdentifier, Guid versionIdentifier)
        {
            var serverObject = AdminSession.WorkflowAdminSession.ServerObjects.Any()
                                   ? AdminSession.WorkflowAdminSession.ServerObjects.First(x => x.Identifier == objectIdentifier)
                                   : new SharedFlowServerObject();
            var theme                  = AdminSession.BrandingSession.GetActiveTheme();
            var sharedWorkflowHeader   = serverObject.MetaData.ToSharedWorkflowHeader(theme, serverObject.Identifier, versionIdentifier);
            return sharedWorkflowHeader;
        }

        /// <summary>
        /// Precondition: the object must be in the cached list, because First throws when it is
        /// not.
        /// </summary>
        public SharedFlowServerObjectMetaData GetMetaData(Guid objectIdentifier)
        {
            return AdminSession.WorkflowAdminSession.ServerObjects.First(x => x.Identifier == objectIdentifier).MetaData;
        }

        /// <summary>
        /// Subscription is decided at folder level: an object counts as subscribed when the cached
        /// folder named by its FolderIdentifier is subscribed. A missing object or folder counts as
        /// not subscribed.
        /// </summary>
        public bool IsServerObjectSubscribed(Guid objectIdentifier)
        {
            var serverObject = AdminSession.WorkflowAdminSession.ServerObjects.FirstOrDefault(x => x.Identifier == objectIdentifier);

            if (serverObject == null)
            {
                return false;
            }

            var serverFolder = AdminSession.WorkflowAdminSession.ServerFolders.FirstOrDefault(f => f.Identifier == serverObject.MetaData.FolderIdentifier);

            return serverFolder?.IsSubscribed ?? false;
        }

        /// <summary>
        /// True only for an unsubscribed object that another user has locked and that has at least
        /// one Claimed or Committed version. This is the counterpart of CanRevertCurrentVersion,
        /// which requires that no other user holds the lock.
        /// </summary>
        public bool CanClaimServerObject(Guid objectIdentifier)
        {
            if (IsServerObjectSubscribed(objectIdentifier))
            {
                return false;
            }

            var serverObject = AdminSession.WorkflowAdminSession.ServerObjects.FirstOrDefault(x => x.Identifier == objectIdentifier);

            if (serverObject == null)
            {
                return false;
            }

            if (IsLockedByOtherUser(objectIdentifier))
            {
                return serverObject.Versions.Any(v => v.State == ServerObjectVersionState.Claimed || v.State == ServerObjectVersionState.Committed);
            }

            return false;
        }

        /// <summary>
        /// True when the object is not locked by another user and has a Claimed or Committed
        /// version to revert. It is false for unknown objects.
        /// </summary>
        public bool CanRevertCurrentVersion(Guid objectIdentifier)
        {
            var serverObject = AdminSession.WorkflowAdminSession.ServerObjects.FirstOrDefault(x => x.Identifier == objectIdentifier);

            if (serverObject == null)
            {
                return false;
            }

            if (!IsLockedByOtherUser(objectIdentifier))
            {
                return serverObject.Versions.Any(v => v.State == ServerObjectVersionState.Claimed || v.State == ServerObjectVersionState.Committed);
            }

            return false;
        }

        /// <summary>
        /// Reads the "ForceCommitMessage" entry of the application metadata. bool.Parse accepts
        /// "true" or "false" in any letter case and throws FormatException for other text. A
        /// missing entry or unknown object yields false.
        /// </summary>
        public bool IsForceCommitMessage(Guid objectIdentifier)
        {
            var serverObject = AdminSession.WorkflowAdminSession.GetServerObjectOrNull(objectIdentifier);
            if (serverObject == null || !serverObject.MetaData.ApplicationMetaData.ContainsKey("ForceCommitMessage"))
            {
                return false;
            }

            return bool.Parse(serverObject.MetaData.ApplicationMetaData["ForceCommitMessage"]);
        }

        /// <summary>
        /// Any non-empty value from LockedByOtherUser counts as a lock.
        /// </summary>
        public bool IsLockedByOtherUser(Guid objectIdentifier)
        {
            return !string.IsNullOrEmpty(LockedByOtherUser(objectIdentifier));
        }

        public async Task<bool> IsEditableAsync(Guid objectIdentifier, Guid versionIdentifier)
        {
            return await Task.Run(() => IsEditable(objectIdentifier, versionIdentifier));
        }

        /// <summary>
        /// Passes the current login to LockedByOtherUserOrNull and returns its result. It returns
        /// null when the object is not cached.
        /// </summary>
        public string LockedByOtherUser(Guid objectIdentifier)
        {
            var serverObject = AdminSession.WorkflowAdminSession.ServerObjects.FirstOrDefault(x => x.Identifier == objectIdentifier);
            if (serverObject == null)
            {
                return null;
            }

            return serverObject.LockedByOtherUserOrNull(AdminSession.FlowSession.Login);
        }

        /// <summary>
        /// Reloads the cache and looks up the latest version only when the revert returns true; the
        /// "is true" pattern also handles a nullable result. When openLatestVersion is false it
        /// returns Guid.Empty without opening anything. Otherwise it opens the latest version
        /// through OpenObjectVersion and returns that version's identifier.
        /// </summary>
        public async Task<Guid> RevertCurrentVersionAsync(Guid objectIdentifier, Guid versionIdentifier, bool openLatestVersion)
        {
            return await Task.Run(() =>
                                  {
                                      SharedFlowServerObjectVersion version = null;
                                      var actionResult = AdminSession.WorkflowAdminSession.RevertCurrentVersion(versionIdentifier);
                                      if (actionResult is true)
                                      {
                                          AdminSession.WorkflowAdminSession.ReloadServerObjects(false);
                                          version = AdminSession.WorkflowAdminSession.GetLatestVersionOrNull(objectIdentifier);
                                      }

                                      if (!openLatestVersion)
                                      {
                                          return Guid.Empty;
                                      }

                                      if (version == null)
                                      {
                                          // Lets the UI close the object's document; the arguments
                                          // carry an empty version and name.
                                          ItemRemoved?.Invoke(this, new OpenObjectEventArgs(objectIdentifier, Guid.Empty, string.Empty, 0, null, false));
                                          return Guid.Empty;
                                      }

                                      var serverObject = AdminSession.WorkflowAdminSession.ServerObjects.FirstOrDefault(x => x.Identifier == objectIdentifier);

                                      if (serverObject == null)
                                      {
                                          return Guid.Empty;
                                      }

                                      // The data load starts here but is not awaited; the event
                                      // hands the running task to its subscribers.
                                      var dataLoadTask = Task.Run(() => AdminSession.WorkflowAdminSession.GetWorkflowData(version));
                                      OpenObjectVersion?.Invoke(new OpenObjectEventArgs(serverObject.Identifier, version.VersionIdentifier, serverObject.MetaData.Name, version.VersionNumber, dataLoadTask));

                                      return version.VersionIdentifier;
                                  });
        }

        /// <summary>
        /// Uses a forced start, which StartNewVersion rejects unless the given version is in
        /// Creating state. On success it opens the new version through OpenObjectVersion. The
        /// result reports whether a version was started, except that it is false when the object
        /// has vanished from the cache.
        /// </summary>
        public async Task<bool> ClaimObjectAsync(Guid objectIdentifier, Guid versionIdentifier)
        {
            return await Task.Run(() =>
                                  {
                                      var startedVersion = StartNewVersion(objectIdentifier, versionIdentifier, true);

                                      if (startedVersion != Guid.Empty)
                                      {
                                          var serverObject = AdminSession.WorkflowAdminSession.ServerObjects.FirstOrDefault(x => x.Identifier == objectIdentifier);
                                          if (serverObject == null)
                                          {
                                              return false;
                                          }
                                          var versionObject = GetVersionObject(objectIdentifier, startedVersion);

                                          var dataLoadTask = Task.Run(() => AdminSession.WorkflowAdminSession.GetWorkflowData(versionObject));
                                          OpenObjectVersion?.Invoke(new OpenObjectEventArgs(objectIdentifier, startedVersion, serverObject.MetaData.Name, versionObject.VersionNumber, dataLoadTask));
                                      }

                                      return startedVersion != Guid.Empty;
                                  });
        }

        /// <summary>
        /// Only the active version can be unpublished. After a successful call both caches are
        /// reloaded so that later queries see the new state.
        /// </summary>
        public async Task<bool> UnpublishAsync(Guid identifier, Guid versionIdentifier)
        {
            return await Task.Run(() =>
                                  {
                                      var versionObject = GetVersionObject(identifier, versionIdentifier);
                                      if (versionObject == null || !versionObject.IsActiveVersion)
                                      {
                                          return false;
                                      }

                                      var actionResult = AdminSession.WorkflowAdminSession.Unpublish(versionObject);
                                      if (actionResult)
                                      {
                                          ReloadObjects();
                                      }
                                      return actionResult;
                                  });
        }

        /// <summary>
        /// A lazy iterator, evaluated against the cache at enumeration time. It strips the save
        /// folder prefix and any leading backslashes from each path, for example "C:\saves\&lt;32
        /// hex digits&gt;" with folder "C:\saves". It then yields the path and version identifier
        /// only when the name parses as a GUID of a version that is still in Creating state.
        /// </summary>
        public IEnumerable<KeyValuePair<string, Guid>> CanBeSaved(IEnumerable<string> localFiles)
        {
            foreach (var file in localFiles)
            {
                if (Guid.TryParse(file.Replace(localSaveFolder, string.Empty).TrimStart('\\'), out var versionIdentifier)
                    && AdminSession.WorkflowAdminSession.ServerObjects.Any(s => s.Versions.Any(version => version.VersionIdentifier == versionIdentifier && version.State == ServerObjectVersionState.Creating)))
                {
                    yield return new KeyValuePair<string, Guid>(file, versionIdentifier);
                }
            }
        }

        public async Task ReloadObjectsAsync()
        {
            await Task.Run(ReloadObjects);
        }

        public async Task TryOpenVersionAsync(Guid versionIdentifier)
        {
            await Task.Run(() => TryOpenVersion(versionIdentifier));
        }

        /// <summary>
        /// Does nothing when either the object or the version cannot be resolved from the
        /// identifier. Otherwise it opens the version and loads its data in the background.
        /// </summary>
        public void TryOpenVersion(Guid versionIdentifier)
        {
            var serverObject = AdminSession.WorkflowAdminSession.GetServerObjectFromVersionIdentifier(versionIdentifier);
            if (serverObject == null)
            {
                return;
            }

            var version = AdminSession.WorkflowAdminSession.GetServerVersionFromObject(serverObject, versionIdentifier);
            if (version == null)
            {
                return;
            }
            var dataLoadTask = Task.Run(() => AdminSession.WorkflowAdminSession.GetWorkflowData(version));
            OpenObjectVersion?.Invoke(new OpenObjectEventArgs(serverObject.Identifier, version.VersionIdentifier, serverObject.MetaData.Name, version.VersionNumber, dataLoadTask));
        }

        /// <summary>
        /// Opens the object's latest version. An object that is not cached is ignored.
        /// </summary>
        public async Task TryOpenObjectAsync(Guid objectIdentifier)
        {
            await Task.Run(() =>
                           {
                               var serverObject = AdminSession.WorkflowAdminSession.ServerObjects.FirstOrDefault(x => x.Identifier == objectIdentifier);

                               if (serverObject == null)
                               {
                                   return;
                               }

                               var version = AdminSession.WorkflowAdminSession.GetLatestVersionOrNull(objectIdentifier);
                               var dataLoadTask = Task.Run(() => AdminSession.WorkflowAdminSession.GetWorkflowData(version));
                               OpenObjectVersion?.Invoke(new OpenObjectEventArgs(serverObject.Identifier, version.VersionIdentifier, serverObject.MetaData.Name, version.VersionNumber, dataLoadTask));
                           });
        }

        protected override void PerformOpenObjectVersion(Guid objectIdentifier, Guid versionIdentifier, string name, int versionNumber, Task<string> dataLoadTask)
        {
            OpenObjectVersion?.Invoke(new OpenObjectEventArgs(objectIdentifier, versionIdentifier, name, versionNumber, dataLoadTask));
        }

        /// <summary>
        /// Picks the dependency list by object type. For workflows it uses other objects whose
        /// latest or in-progress version references any version of this one. For all other types it
        /// uses the identifiers of the top versions depending on the object.
        /// </summary>
        public async Task<string> GetDependencyTextAsync(Guid identifier, Guid versionIdentifier)
        {
            return await GetDependencyTextAsync(
                identifier,
                versionIdentifier,
                IsWorkflowType(identifier, ServerObjectType.Workflow)
                    ? GetLinkedObjectDependingOnServerObject(identifier)
                    : AdminSession.WorkflowAdminSession.GetTopVersionDependingOnObject(identifier).Select(v => v.VersionIdentifier));
        }

        /// <summary>
        /// Turns a dependency count into a label. Variables always read "Used in N workflows".
        /// Dictionaries use the singular for one workflow. Workflows combine menu and link counts:
        /// 2 menus and 1 link gives "Incl. in 2 menus and linked from 1 workflow", and 0 of both
        /// gives "Included in 0 menus". Any other type gives an empty string. dependencies may be
        /// enumerated more than once.
        /// </summary>
        public async Task<string> GetDependencyTextAsync(Guid identifier, Guid versionIdentifier, IEnumerable<Guid> dependencies)
        {
            return await Task.Run(() =>
                                  {
                                      if (IsWorkflowType(identifier, ServerObjectType.Variable))
                                      {
                                          return $"Used in {dependencies.Count()} workflows";
                                      }
                                      if (IsWorkflowType(identifier, ServerObjectType.Workflow))
                                      {
                                          var menuCount        = CountMenuDependingOnServerObject(identifier);
                                          var menuDependencies = menuCount == 1 ? "menu" : "menus";
                                          var workflowCount    = dependencies.Count();
                                          var workflowOptions  = workflowCount == 1 ? "workflow" : "workflows";

                                          if (menuCount > 0 && workflowCount > 0)
                                          {
                                              return $"Incl. in {menuCount} {menuDependencies} and linked from {workflowCount} {workflowOptions}";
                                          }

                                          return workflowCount > 0 
                                                     ? $"Linked from {workflowCount} {workflowOptions}" 
                                                     : $"Included in {menuCount} {menuDependencies}";
                                      }
                                      if(IsWorkflowType(identifier, ServerObjectType.Dictionary))
                                      {
                                          string dependenciesCountText = dependencies.Count() == 1 ? "workflow" : "workflows";
                                          return $"Used in {dependencies.Count()} {dependenciesCountText}";
                                      }

                                      return string.Empty;
                                  });
        }

        /// <summary>
        /// Variables and dictionaries are checked through VersionHasDependencyWarnings. For other
        /// types any exception from MissingMenuDependency counts as a warning. The result is then
        /// and-ed with the Workflow type test, so types other than these three never warn.
        /// </summary>
        public bool HasDependencyWarnings(Guid identifier, Guid versionIdentifier)
        {
            if (IsWorkflowType(identifier, ServerObjectType.Variable)
             || IsWorkflowType(identifier, ServerObjectType.Dictionary))
            {
                return VersionHasDependencyWarnings(identifier, versionIdentifier);
            }

            bool hasDependencyWarning;
            try
            {
                hasDependencyWarning = MissingMenuDependency(identifier, versionIdentifier);
            }
            catch (Exception)
            {
                hasDependencyWarning = true;
            }

            return IsWorkflowType(identifier, ServerObjectType.Workflow) 
                 & hasDependencyWarning;
        }

        /// <summary>
        /// Only the latest version can warn. It warns when any top dependent version does not list
        /// this version among its dependencies, for example a workflow whose top version still
        /// points at v1 of a variable whose latest version is v2.
        /// </summary>
        private bool VersionHasDependencyWarnings(Guid identifier, Guid versionIdentifier)
        {
            if (AdminSession.WorkflowAdminSession.GetLatestVersionOrNull(identifier).VersionIdentifier != versionIdentifier)
            {
                return false;
            }

            return AdminSession.WorkflowAdminSession.GetTopVersionDependingOnObject(identifier).Any(v => !v.VersionDependencies.Contains(versionIdentifier));
        }

        /// <summary>
        /// Does the same check against the single dependent object objectIdentifierToCheck. It is
        /// false when the version is not the latest or the object has no latest version.
        /// </summary>
        public bool HasDependencyWarnings(Guid identifier, Guid versionIdentifier, Guid objectIdentifierToCheck)
        {
            var latestVersion = AdminSession.WorkflowAdminSession.GetLatestVersionOrNull(identifier);
            if (latestVersion == null || latestVersion.VersionIdentifier != versionIdentifier)
            {
                return false;
            }

            return !AdminSession.WorkflowAdminSession.GetTopVersionDependingOnObject(identifier, objectIdentifierToCheck).VersionDependencies.Contains(versionIdentifier);
        }

        public bool IsWorkflowType(Guid identifier, ServerObjectType type)
        {
            var serverObject = AdminSession.WorkflowAdminSession.ServerObjects.FirstOrDefault(x => x.Identifier == identifier);

            if (serverObject == null)
            {
                return false;
            }

            return serverObject.MetaData.Type == type;
        }

        /// <summary>
        /// Searches every cached menu, in both root items and category items, for a workflow item
        /// that can start the object. Items without a workflow item are skipped.
        /// </summary>
        public bool IsStartedByWorkflowMenuItem(Guid serverObjectIdentifier)
        {
            return AdminSession.MenuConfigurationSession.MenuConfigurations.Any(m => m.RootItems.Any(i => i.WorkflowItemOrNull != null && i.CanStartWorkflow(serverObjectIdentifier)) 
                                                                                     || m.Categories.Any(c => c.Items.Any(i => i.WorkflowItemOrNull != null && i.CanStartWorkflow(serverObjectIdentifier))));
        }

        /// <summary>
        /// Returns a lazy sequence of the identifiers of menus with a root or category item that
        /// can start the object. It is evaluated against the cache when it is enumerated.
        /// </summary>
        public IEnumerable<Guid> GetMenuIdentifierDependingOnServerObject(Guid serverObjectIdentifier)
        {
            if (!AdminSession.MenuConfigurationSession.MenuConfigurations.Any())
            {
                return Enumerable.Empty<Guid>();
            }
            return AdminSession.MenuConfigurationSession.MenuConfigurations.Where(m => m.RootItems.Any(i => i.CanStartWorkflow(serverObjectIdentifier)) 
                                                                                    || m.Categories.Any(c => c.Items.Any(i => i.CanStartWorkflow(serverObjectIdentifier))))
                                               .Select(m => m.Identifier);
        }

        /// <summary>
        /// Finds the other objects whose latest or in-progress version lists any version of this
        /// object as a dependency. Except removes the object itself and also any duplicate
        /// identifiers. It returns an empty sequence for an unknown object.
        /// </summary>
        public IEnumerable<Guid> GetLinkedObjectDependingOnServerObject(Guid serverObjectIdentifier)
        {
            var serverObject = AdminSession.WorkflowAdminSession.ServerObjects.FirstOrDefault(x => x.Identifier == serverObjectIdentifier);
            if (serverObject == null)
            {
                return Enumerable.Empty<Guid>();
            }
            
            return AdminSession.WorkflowAdminSession.ServerObjects.Where(s => GetLatestOrCreated(s.Versions)?.VersionDependencies.Any(d => serverObject.Versions.Any(v => v.VersionIdentifier == d)) == true)
                               .Select(x => x.Identifier).Except(new []{ serverObjectIdentifier });
        }

        public SharedFlowServerObjectVersion GetLatestFlowServerObjectVersion(Guid workflowIdentifier)
        {
            return AdminSession.WorkflowAdminSession.GetLatestVersionOrNull(workflowIdentifier); 
        }

        /// <summary>
        /// Maps the object's background colour index to a hex code of the active theme. It returns
        /// an empty string for an unknown object.
        /// </summary>
        public string GetWorkflowThemeColor(Guid objectIdentifier)
        {
            var serverObject = AdminSession.WorkflowAdminSession.ServerObjects.FirstOrDefault(o => o.Identifier == objectIdentifier);
            if (serverObject == null)
            {
                return string.Empty;
            }

            var colorIndex = serverObject.MetaData.GetBackgroundColorIndex();
            return AdminSession.BrandingSession.GetActiveTheme().HexCodeForIndexOrFirstOrEmpty(colorIndex);
        }

        public string GetMenuDisplayName(Guid menuIdentifier)
        {
            var menu = AdminSession.MenuConfigurationSession.MenuConfigurations.FirstOrDefault(m => m.Identifier == menuIdentifier);
            if (menu != null)
            {
                return menu.Name;
            }

            return string.Empty;
        }

        public void TryOpenMenu(Guid menuIdentifier)
        {
            OpenMenuConfiguration?.Invoke(menuIdentifier);
        }

        /// <summary>
        /// Appends a new root item with a fresh ItemIdentifier that starts the object. The cached
        /// menu object is changed in place and then saved as a whole. An unknown menu identifier is
        /// ignored.
        /// </summary>
        public async Task AddServerObjectToMenuAsync(Guid identifier, Guid menuIdentifier)
        {
            await Task.Run(() =>
                           {
                               var menu = AdminSession.MenuConfigurationSession.MenuConfigurations.FirstOrDefault(m => m.Identifier == menuIdentifier);

                               if (menu == null)
                               {
                                   return;
                               }

                               menu.RootItems.Add(new SharedDesignerMenuItem
                                                  {
                                                      WorkflowItemOrNull = new SharedFlowMenuWorkflowItem
                                                                           {
                                                                               ItemIdentifier = Guid.NewGuid(),
                                                                               ServerObjectIdentifier = identifier
                                                                           }
                                                  });

                               AdminSession.MenuConfigurationSession.SaveConfiguration(menu);
                           });
        }

        /// <summary>
        /// Stores the flag as bool.ToString text ("True" or "False") under "isSeedWorkflow" and
        /// saves the object. A null identifier does nothing. An identifier that is not cached
        /// throws from First.
        /// </summary>
        public async Task SetSeedTableFlagAsync(Guid? identifier, bool hasSeedTable)
        {
            await Task.Run(() =>
                           {
                               if (!identifier.HasValue)
                               {
                                   return;
                               }

                               var serverObject = AdminSession.WorkflowAdminSession.ServerObjects.First(x => x.Identifier == identifier.Value);
                               serverObject.MetaData.ApplicationMetaData["isSeedWorkflow"] = hasSeedTable.ToString();
                               AdminSession.WorkflowAdminSession.SaveServerObject(serverObject);
                           });
        }

        /// <summary>
        /// Warns when a workflow is neither offered in any menu nor linked from any other object,
        /// or when dependents have not caught up with this latest version.
        /// </summary>
        private bool MissingMenuDependency(Guid identifier, Guid versionIdentifier)
        {
            var missingMenuDependency = CountMenuDependingOnServerObject(identifier) == 0 && CountLinkedDependingOnServerObject(identifier) == 0;
            var isLatest = VersionHasDependencyWarnings(identifier, versionIdentifier);
            return missingMenuDependency || isLatest;
        }

        /// <summary>
        /// Refreshes both caches; the synchronous counterpart used inside ReloadObjectsAsync and
        /// UnpublishAsync.
        /// </summary>
        private void ReloadObjects()
        {
            AdminSession.WorkflowAdminSession.ReloadServerObjects(false);
            AdminSession.MenuConfigurationSession.ReloadMenuConfigurations(false);
        }

        /// <summary>
        /// An empty path means the write step produced no data, so nothing is uploaded. Reading
        /// localTask.Result rethrows a failure from the write step, which faults this task and is
        /// logged downstream. The file is deleted only when the server reports true. Otherwise it
        /// stays in the folder, where CanBeSaved can still match it while the version is in
        /// Creating state.
        /// </summary>
        private Guid UploadSavedFileToServer(Guid versionIdentifier, Task<string> localTask)
        {
            if (string.IsNullOrEmpty(localTask.Result))
            {
                return Guid.Empty;
            }

            ObjectVersionStartedUpload?.Invoke(this, new OpenObjectEventArgs(versionIdentifier));
            // The file is opened with FileShare.None, so the file cannot be opened by another
            // stream while its contents are read.
            using (var localFileStream = File.Open(localTask.Result, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                var data = new JsonDotNetSerializer().Deserialize<SharedFlowServerVersionData>(localFileStream);
                localFileStream.Close();

                var result = AdminSession.WorkflowAdminSession.SilentSaveServerObjectDataToVersion(data);
                if (result.HasValue && result.Value)
                {
                    File.Delete(localTask.Result);
                    return versionIdentifier;
                }
            }
            return Guid.Empty;
        }

        /// <summary>
        /// Invokes dataFunc up to 5 times, pausing 100 ms after each exception, and stops early
        /// when the token is cancelled. A cancellation during the pause throws
        /// OperationCanceledException and cancels the task. It returns an empty string when every
        /// attempt threw or dataFunc returned null. Otherwise it writes the data as JSON to the
        /// version's file, replacing any earlier file, and returns the path.
        /// </summary>
        private string SaveDataToLocalDrive(Guid versionIdentifier, Func<SharedFlowServerVersionData> dataFunc, CancellationTokenSource cts)
        {
            SharedFlowServerVersionData data = null;
            var tryCount = 0;
            const int maxTryCount = 5;
            while (tryCount < maxTryCount && !cts.IsCancellationRequested)
            {
                try
                {
                    data = dataFunc.Invoke();
                }
                catch (Exception)
                {
                    tryCount++;
                    Task.Delay(100, cts.Token).Wait(cts.Token);
                    continue;
                }

                break;
            }
            
            if (data == null)
            {
                return string.Empty;
            }

            if (!Directory.Exists(localSaveFolder))
            {
                Directory.CreateDirectory(localSaveFolder);
            }

            var localFilePath = Path.Combine(localSaveFolder, versionIdentifier.ToString("N"));
            using (var localFileStream = File.Open(localFilePath, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                new JsonDotNetSerializer().Serialize(data, localFileStream);
                localFileStream.Close();
            }

            return localFilePath;
        }

        private int CountLinkedDependingOnServerObject(Guid serverObjectIdentifier)
        {
            return GetLinkedObjectDependingOnServerObject(serverObjectIdentifier).Count();
        }

        private int CountMenuDependingOnServerObject(Guid serverObjectIdentifier)
        {
            return GetMenuIdentifierDependingOnServerObject(serverObjectIdentifier).Count();
        }

        /// <summary>
        /// Prefers a version still being created. Otherwise it takes the one with the highest
        /// version number, or null for an empty list.
        /// </summary>
        private static SharedFlowServerObjectVersion GetLatestOrCreated(IEnumerable<SharedFlowServerObjectVersion> versions)
        {
            var versionList = versions.ToList();
            var version = versionList
                .FirstOrDefault(v => v.State == ServerObjectVersionState.Creating);

            return version ?? versionList
                                 .OrderByDescending(v => v.VersionNumber)
                                 .FirstOrDefault();
        }

        /// <summary>
        /// Returns Guid.Empty when the object is not cached, when a forced start is asked for on a
        /// source that is not in Creating state, when another user holds the lock and force is
        /// false, or when the server creates no version. If the object is locked and the start is
        /// forced, a Creating or Published source is replaced by the version it was itself created
        /// from. The new version receives the source's data and dependencies.
        /// </summary>
        private Guid StartNewVersion(Guid identifier, Guid sourceVersionIdentifier, bool force)
        {
            var serverObject = AdminSession.WorkflowAdminSession.ServerObjects.FirstOrDefault(x => x.Identifier == identifier);

            if (serverObject == null)
            {
                return Guid.Empty;
            }

            var sourceVersion = GetVersionObject(identifier, sourceVersionIdentifier);

            if (force && sourceVersion.State != ServerObjectVersionState.Creating)
            {
                return Guid.Empty;
            }

            if (IsLockedByOtherUser(identifier))
            {
                if (!force)
                {
                    return Guid.Empty;
                }

                if (sourceVersion.State == ServerObjectVersionState.Creating || sourceVersion.State == ServerObjectVersionState.Published)
                {
                    sourceVersion = GetVersionObject(serverObject.Identifier, sourceVersion.SourceVersionIdentityOrEmpty);                    
                }        
            }

            // The source data is read before the new version is created. A missing source yields
            // an empty string, and then no data is saved to the new version.
            var data = sourceVersion != null ? AdminSession.WorkflowAdminSession.GetWorkflowData(sourceVersion) : string.Empty;

            var newVersion = AdminSession.WorkflowAdminSession.CreateNewObjectVersion(serverObject, Guid.Empty, sourceVersion?.VersionIdentifier ?? Guid.Empty, force);
            if (newVersion == null)
            {
                return Guid.Empty;
            }

            if (sourceVersion != null)
            {
                var workflowData = new SharedFlowServerVersionData
                {
                    Data = data,
                    VersionIdentifier = newVersion.VersionIdentifier,
                    VersionDependencies = sourceVersion.VersionDependencies,
                    DirectDependenciesOrNull = sourceVersion.DirectDependenciesOrNull
                };

                AdminSession.WorkflowAdminSession.SaveServerObjectDataToVersion(workflowData, false);
            }

            // Only the server object list is refreshed, so the new version shows up in later
            // lookups; menu configurations are left as they are.
            AdminSession.WorkflowAdminSession.ReloadOnlyServerObjects(false);

            return newVersion.VersionIdentifier;
        }

        /// <summary>
        /// The first element reports whether the version's server object was found, and the second
        /// whether the version is its object's latest. An object with no latest version gives
        /// (true, false). The async lookup is run on the pool and blocked on, so this method waits
        /// synchronously.
        /// </summary>
        public (bool, bool) IsLatestVersion(Guid versionIdentifier)
        {
            var serverObject = Task.Run(() => GetServerObjectFromVersionIdentifierAsync(versionIdentifier)).GetAwaiter().GetResult();
            if (serverObject == null)
            {
                return (false, false);
            }

            var latestVersion = AdminSession.WorkflowAdminSession.GetLatestVersionOrNull(serverObject.Identifier);
            if (latestVersion == null)
            {
                return (true,  false);
            }

            return (true, versionIdentifier == latestVersion.VersionIdentifier);
        }

        public async Task<SharedFlowServerObject> GetServerObjectFromVersionIdentifierAsync(Guid versionIdentifier)
        {
            return await Task.Run(() => AdminSession.WorkflowAdminSession.GetServerObjectFromVersionIdentifier(versionIdentifier));
        }

        /// <summary>
        /// Returns -1 when the version is not known to the session.
        /// </summary>
        public async Task<int> GetVersionNumberAsync(Guid versionIdentifier)
        {
            return await Task.Run(() =>
                                  {
                                      var serverVersion = AdminSession.WorkflowAdminSession.GetServerVersion(versionIdentifier);

                                      if (serverVersion == null)
                                      {
                                          return -1;
                                      }

                                      return serverVersion.VersionNumber;
                                  });
        }

        /// <summary>
        /// A version is writable only while it is in Creating state and checked in by the current
        /// login, compared ignoring case. An empty identifier or a version that is not found counts
        /// as not read-only.
        /// </summary>
        private bool IsReadOnly(Guid objectIdentifier, Guid versionIdentifier)
        {
            if (versionIdentifier == Guid.Empty)
            {
                return false;
            }

            var versionObject = GetVersionObject(objectIdentifier, versionIdentifier);
            if (versionObject == null)
            {
                return false;
            }

            return (versionObject.State != ServerObjectVersionState.Creating || !versionObject.CheckInUser.Equals(AdminSession.FlowSession.Login, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Not editable when the object is unknown, has no version list, or already has a version
        /// in Creating state. Otherwise it is editable unless the version is Published or another
        /// user holds the lock. A version that is not found also matches "is not {State:
        /// Published}".
        /// </summary>
        private bool IsEditable(Guid objectIdentifier, Guid versionIdentifier)
        {
            var serverObject = AdminSession.WorkflowAdminSession.ServerObjects.FirstOrDefault(x => x.Identifier == objectIdentifier);
            if (serverObject?.Versions == null)
            {
                return false;
            }

            if (serverObject.Versions.Any(v => v.State == ServerObjectVersionState.Creating))
            {
                return false;
            }

            var version = GetVersionObject(objectIdentifier, versionIdentifier);
            return version is not {State: ServerObjectVersionState.Published} && string.IsNullOrEmpty(LockedByOtherUser(objectIdentifier));
        }

        /// <summary>
        /// Shares the version with its comment and content. Only on success is a Create message
        /// published; the message carries the identifiers and the comment but not the content.
        /// </summary>
        public async Task<bool> ShareVersionAsync(Guid serverObject, Guid versionIdentifier, string comment, byte[] content)
        {
            return await Task.Run(() =>
                                  {
                                      var result = AdminSession.WorkflowAdminSession.ShareVersion(serverObject, versionIdentifier, comment, content);
                                      if (result)
                                      {
                                          var message = new Message<SharedDistributedVersion>(new SharedDistributedVersion
                                                                                              {
                                                                                                  ServerObjectIdentifier = serverObject,
                                                                                                  VersionIdentifier = versionIdentifier,
                                                                                                  Comment = comment
                                                                                              }, MessageChangeType.Create);

                                          MessageHandler.Publish(message);
                                      }

                                      return result;
                                  });
        }

        public async Task<IEnumerable<SharedDistributedVersion>> GetSharedVersionsAsync(Guid identifier)
        {
            return await Task.Run(() => AdminSession.LocalSubscriptionSession.GetDistributedVersions(identifier));
        }

        /// <summary>
        /// True when at least one server object depends on this version.
        /// </summary>
        public bool HasDependenciesToVersion(Guid versionIdentifier)
        {
            return AdminSession.WorkflowAdminSession.GetServerObjectsDependingOnVersion(versionIdentifier).Any();
        }
    }
}
