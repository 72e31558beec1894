/*
 * Caches component lists fetched from the studio API, keyed by package id when one is given and by
 * org id otherwise. Reload fetches and replaces the list for a key. GetAvailableComponents returns
 * that list, or an empty array before the first load finishes. Concurrent reloads of the same key
 * share the in-flight task tracked in _loadTasks.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using ElbeRix.Flow.Designer.Cloud.Dto;
using ElbeRix.Framework;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Designer.Cloud
{
    public class ComponentStateManager : IComponentSource
    {
        private readonly IStudioApiClient _apiClient;

        /// <summary>
        /// Loads in progress, keyed like _components; an entry exists only while its load runs.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, Task> _loadTasks =
            new ConcurrentDictionary<Guid, Task>();

        private readonly ConcurrentDictionary<Guid, IReadOnlyCollection<Asset>> _components =
            new ConcurrentDictionary<Guid, IReadOnlyCollection<Asset>>();

        public ComponentStateManager(IStudioApiClient apiClient)
        {
            _apiClient = apiClient;
        }

        public IReadOnlyCollection<Asset> GetAvailableComponents(Guid organizationId, IMaybe<Guid> packageId)
        {
            var key = packageId.Otherwise(organizationId);
            if (!_components.ContainsKey(key))
            {
                return Array.Empty<Asset>();
            }

            return _components[key];
        }

        public async Task Reload(Guid organizationId, IMaybe<Guid> packageId)
        {
            // A caller that finds a load already running awaits it and returns without touching
            // the entry, leaving its removal to the caller that started the load. A failure of
            // that load reaches every caller awaiting it.
            if (_loadTasks.TryGetValue(packageId.Otherwise(organizationId), out var t))
            {
                await t;
                return;
            }
            try
            {
                var task = ReloadImpl(organizationId, packageId);
                _loadTasks.TryAdd(packageId.Otherwise(organizationId), task);
                await task;
            }
            finally
            {
                // Removed even when the load fails, so a failed load does not block the next
                // reload.
                _loadTasks.TryRemove(packageId.Otherwise(organizationId), out _);
            }
        }

        private async Task ReloadImpl(Guid organizationId, IMaybe<Guid> packageId)
        {
            var result = await _apiClient.ListAvailableComponents(organizationId, packageId);
            var comps = result.Select(ToComponent);
            // Replaces the whole list for the key, so assets no longer on the server disappear.
            _components[packageId.Otherwise(organizationId)] = comps.ToList();
        }

        private Asset ToComponent(AssetDto dto)
        {
            // Both types fall back to "{}" when the main branch has no committed version or that
            // version lacks version info.
            var inputType = dto.mainBranch.latestCommitted?.versionInfo?.parameterType ?? "{}";
            var outputType = dto.mainBranch.latestCommitted?.versionInfo?.resultType ?? "{}";

            // Version fields come from the main branch's latest committed version and are null
            // when there is none. In that case usages default to empty and the timestamp to now.
            // HasErrors is true only for a positive error count on the head, and IsModule only for
            // the exact type string module.
            return new Asset(
                dto.name,
                ReadColor(dto.color),
                dto.id,
                dto.packageId,
                dto.mainBranch.headVersionId, dto.mainBranch.Id, 
                dto.mainBranch.latestCommitted?.id, 
                dto.mainBranch.latestCommitted?.VersionNumber,
                dto.mainBranch.latestCommitted?.comment,
                dto.mainBranch.latestCommitted?.Timestamp ?? DateTimeOffset.Now,
                dto.mainBranch.latestCommitted?.versionInfo?.assets?.Select(ToComponentUsage).ToArray() ?? Array.Empty<ComponentUsage>(),
                inputType,
                outputType,
                dto.mainBranch.versionInfo?.errors > 0,
                dto.Type == "module"
            );
        }

        private ComponentUsage ToComponentUsage(ComponentUsageDto dto)
        {
            return new ComponentUsage(dto.AssetId, dto.OfferedParameterType, dto.RequiredResultType, dto.UsedIndirectly);
        }

        private static Color ReadColor(string color)
        {
            // An asset with no color is shown gray. Any other string goes through
            // ColorTranslator.FromHtml, which reads hex forms such as #RRGGBB and named colors.
            if (string.IsNullOrEmpty(color))
                return Color.Gray;

            return ColorTranslator.FromHtml(color);
        }
    }
}
