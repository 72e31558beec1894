/*
 * Keeps per-organization lists of variable names in memory and refreshes them from the studio API
 * on demand. GetVariables only reads what the last completed Reload stored. Reload lets concurrent
 * callers for the same organization share one pending load, and clears that entry once the caller
 * that started it finishes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ElbeRix.Flow.Designer.Cloud
{
    public class VariableStateManager : IVariablesSource
    {
        private readonly IStudioApiClient _apiClient;

        private readonly ConcurrentDictionary<Guid, Task> _loadTasks = new ConcurrentDictionary<Guid, Task>();
        private readonly ConcurrentDictionary<Guid, IReadOnlyCollection<string>> _variables =
            new ConcurrentDictionary<Guid, IReadOnlyCollection<string>>();

        public VariableStateManager(IStudioApiClient apiClient)
        {
            _apiClient = apiClient;
        }

        public IReadOnlyCollection<string> GetVariables(Guid organizationId)
        {
            // An organization that was never loaded, or whose load has not finished, yields an
            // empty array.
            if (!_variables.ContainsKey(organizationId))
            {
                return Array.Empty<string>();
            }

            return _variables[organizationId];
        }

        public async Task Reload(Guid organizationId)
        {
            // Another caller's load is in progress for this organization, so this call awaits it,
            // and any exception from that load surfaces here too.
            if (_loadTasks.TryGetValue(organizationId, out var task))
            {
                await task;
            }
            else
            {
                try
                {
                    // ReloadImpl starts running before TryAdd, so the task is registered only once
                    // its first await is reached.
                    var reload = ReloadImpl(organizationId);
                    _loadTasks.TryAdd(organizationId, reload);
                    await reload;
                }
                finally
                {
                    // Removing the entry in finally, even after a failure, lets the next Reload
                    // start a fresh request.
                    _loadTasks.TryRemove(organizationId, out _);
                }
            }
        }

        private async Task ReloadImpl(Guid organizationId)
        {
            var definitions = await _apiClient.GetVariables(organizationId);
            var variables = definitions.Select(d => d.Name);
            // ToList stores a finished list instead of a lazy projection, and replaces the whole
            // list for that organization.
            _variables[organizationId] = variables.ToList();
        }
    }
}
