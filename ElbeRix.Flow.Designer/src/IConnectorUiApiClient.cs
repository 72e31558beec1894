/*
 * Asynchronously fetches the current connector task UI for a species, optionally including its
 * assemblies.
 */
using System;
using System.Threading.Tasks;
using ElbeRix.Flow.Communication.DC;

namespace ElbeRix.Flow.Designer
{
    interface IConnectorUiApiClient
    {
        Task<SharedConnectorTaskUI> GetCurrentVersion(String species, Boolean includeAssemblies);
    }
}
