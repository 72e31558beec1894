/*
 * Coordinates editing of one flow app version against the studio service. It holds the app
 * reference, head version number and design ETag, and turns a save into a branch metadata update
 * followed by a design data upload guarded by that ETag. A successful Save refreshes the ETag and
 * the last-save user and time. Commit advances the version number and the reference's app version,
 * so later saves target the new head. Component and variable lists live in the shared state
 * managers, which the refresh methods reload by org and package; Save reads the cached components
 * to pin each usage to a version.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Threading.Tasks;
using System.Linq;

using ElbeRix.Flow.Designer.Cloud.Dto;

using System.Net;
using ElbeRix.Framework;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Designer.Cloud
{
    
    public class AppEditorPresenter : IAppEditorPresenter
    {
        private readonly IUserInfoService _userInfoService;
        private readonly IStudioApiClient _client;
        private FlowAppReference _appReference;
        /// <summary>
        /// Head version number; changed only by Commit.
        /// </summary>
        private string _versionNumber;
        /// <summary>
        /// Starts from the constructor value and is replaced after each successful design put; sent
        /// as the precondition on the next non-forced save.
        /// </summary>
        private string _designEtag;
        private readonly VersionData _versionData;

        private readonly ComponentStateManager _componentStateManager;

        private readonly VariableStateManager _variableStateManager;

        public FlowAppReference AppReference => _appReference;

        public string CurrentEtag => _designEtag;
        /// <summary>
        /// Wildcard ETag, used for forced saves and when no ETag is known. Runtime and tasks data
        /// are always written with it.
        /// </summary>
        const string ETAG_ALL = "\"*\"";
        public AppEditorPresenter(IUserInfoService userInfoService, IStudioApiClient client, FlowAppReference appReference,
            string versionNumber, DateTimeOffset lastSaveTime, UserInfo lastSaveUser, string designEtag, VersionData versionData,
            ComponentStateManager componentStateManager, VariableStateManager variableStateManager)
        {
            _userInfoService = userInfoService;
            _client = client;
            _appReference = appReference;
            _versionNumber = versionNumber;
            _designEtag = designEtag;
            _versionData = versionData;
            _componentStateManager = componentStateManager;
            _variableStateManager = variableStateManager;
            LastSaveTime = lastSaveTime;
            LastSaveUser = lastSaveUser;
        }

        public DateTimeOffset LastSaveTime { get; private set; }
        public UserInfo LastSaveUser { get; private set; }

        public VersionData VersionDataOrNull => _versionData;

        public bool IsReadOnly()
        {
            // Read-only unless the reference was opened for editing; FlowAppUrlParser sets Edit
            // only for the edit host.
            return !_appReference.Edit;
        }

        private IEnumerable<Guid> IncludeTransitiveComponents(
            IEnumerable<Guid> componentIds, IReadOnlyDictionary<Guid, Asset> comps, ImmutableHashSet<Guid> visited)
        {
            foreach (var id in componentIds)
            {
                if (!visited.Contains(id))
                {
                    yield return id;
                    foreach (var consumed in IncludedComponentIds(id, comps, visited.Add(id)))
                        yield return consumed;
                }
            }
        }

        private IEnumerable<Guid> IncludedComponentIds(Guid componentId, IReadOnlyDictionary<Guid, Asset> comps, ImmutableHashSet<Guid> visited)
        {
            if (comps.TryGetValue(componentId, out var comp))
            {
                return IncludeTransitiveComponents(comp.Components.Select(d => d.ComponentId), comps, visited);
            }
            return Enumerable.Empty<Guid>();
        }

        public async Task Save(string parameterType, string resultType,
            IEnumerable<ComponentUsage> componentUsages,
            int numberOfErrors, bool isInbox, bool hasSuitcase, string data, string executionData, string tasksData, bool force)
        {
            // Snapshot from the last component reload. If no reload has run it is empty, and every
            // usage below gets Guid.Empty. ToDictionary throws if the list holds two assets with
            // the same id.
            var allComponents =
                _componentStateManager.GetAvailableComponents(_appReference.OrgId, _appReference.PackageId)
                    .ToDictionary(c => c.Id, c => c);

            // Each usage is pinned to the latest committed version of its component, or to
            // Guid.Empty when the component is unknown or has no committed version. The query is
            // lazy and runs when the client enumerates it.
            IEnumerable<ComponentUsageDto> dtos = componentUsages.Select(u => new ComponentUsageDto()
            {
                AssetId = u.ComponentId,

                AssetVersion = allComponents.TryGetValue(u.ComponentId, out var c) ? (c.LatestCommittedVersionId ?? Guid.Empty) : Guid.Empty,

                OfferedParameterType = u.OfferedParameterType,
                RequiredResultType = u.RequiredResultType,
                UsedIndirectly = u.UsedIndirectly,
            });
            BranchDto updatedBranch;

            try
            {
                // Only direct usages are sent. A 404 becomes ApplicationRemovedException and a 423
                // becomes VersionLockedException, both before any design data is written.
                updatedBranch = await _client.Update(_appReference, parameterType, resultType, dtos.Where(c => !c.UsedIndirectly), numberOfErrors, isInbox,
                    hasSuitcase);
            }
            catch (HttpFailureException ex) when (ex.StatusCode == (int) HttpStatusCode.NotFound)
            {
                throw new ApplicationRemovedException();
            }
            catch (HttpFailureException ex) when (ex.StatusCode == 423)
            {
                throw new VersionLockedException();
            }

            // With no stored ETag the wildcard is stored, so the non-forced put below still
            // carries an ETag.
            if (string.IsNullOrEmpty(_designEtag))
            {
                _designEtag = ETAG_ALL;
            }

            PutDesignDataResultDto response;

            // Forcing sends the wildcard instead of the stored ETag.
            if (force)
            {
                response = await _client.PutDesignData(_appReference, data, ETAG_ALL);
            }
            else
            {
                response = await _client.PutDesignData(_appReference, data, _designEtag);
            }

            // Update has already succeeded at this point, so an exception thrown here leaves the
            // branch metadata updated while the design data is not.
            switch (response.Result)
            {
                case PutDesignDataResult.Failure:
                    throw new ConcurrencyException("Unable to put design data.", response.Result);
                case PutDesignDataResult.ConcurrencyError:
                    throw new ConcurrencyException("Application has been already modified by another user.\n" +
                                                   "Do you want to override changes?",
                        response.Result);
                case PutDesignDataResult.AppDoesNotExist:
                    throw new ConcurrencyException("Application has been already removed by another user.",
                        response.Result);
                case PutDesignDataResult.Success:
                    // A success with no ETag stores the wildcard, so the next non-forced save
                    // sends the wildcard too.
                    _designEtag = string.IsNullOrEmpty(response.ETag) ? ETAG_ALL : response.ETag;
                    // Runtime and tasks data are written only when both are given, and only after
                    // the design data succeeded.
                    if (executionData != null && tasksData != null)
                    {
                        await _client.PutRuntimeData(_appReference, executionData, ETAG_ALL);
                        await _client.PutTasksData(_appReference, tasksData, ETAG_ALL);
                    }

                    // The user id comes from the branch that Update returned, and an unresolved
                    // user gives UserInfo.Unknown. The time is the client's local clock.
                    LastSaveUser = (await _userInfoService.GetUserInfo(_appReference.OrgId, updatedBranch.LastSaveUserId)).Otherwise(UserInfo.Unknown);
                    LastSaveTime = DateTimeOffset.Now;
                    return;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public string HeadVersionNumber => _versionNumber;

        public async Task Commit(string commitMessage)
        {
            var result = await _client.Commit(_appReference, commitMessage);
            // The reference is rebuilt with the new head version id, so the next Update and design
            // put address the committed version.
            _versionNumber = result.HeadVersionNumber;
            _appReference = _appReference.WithAppVersion(result.headVersionId);
        }

        public Task RefreshComponents()
        {
            // Keyed by package id when present, else by org id, which is the same key
            // GetAvailableComponents reads.
            return _componentStateManager.Reload(_appReference.OrgId, _appReference.PackageId);
        }

        public Task RefreshVariables()
        {
            return _variableStateManager.Reload(_appReference.OrgId);
        }

        public async Task<IReadOnlyCollection<Asset>> GetAvailableComponents()
        {
            return _componentStateManager.GetAvailableComponents(_appReference.OrgId, _appReference.PackageId);
        }
    }
}
