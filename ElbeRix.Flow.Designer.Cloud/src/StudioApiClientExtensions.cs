/*
 * Adds an overload that unpacks a flow app reference into its organization and package ids and
 * calls the client's two-argument ListAvailableComponents.
 */
using ElbeRix.Flow.Designer.Cloud.Dto;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ElbeRix.Flow.Designer.Cloud
{
    public static class StudioApiClientExtensions
    {
        public static Task<IEnumerable<AssetDto>> ListAvailableComponents(this IStudioApiClient client, FlowAppReference appref)
        {
            return client.ListAvailableComponents(appref.OrgId, appref.PackageId);
        }
    }
}
