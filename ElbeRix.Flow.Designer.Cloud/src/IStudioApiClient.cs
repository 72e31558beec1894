/*
 * Asynchronous contract for the studio backend, covering organizations, design, runtime and task
 * data, application metadata, packages, components, branch updates and commits, version info,
 * users and variables. Reading design data returns an IMaybe rather than a bare dto. Every write
 * of design, runtime or task data passes an etag alongside the payload, and a design-data write
 * reports a PutDesignDataResult together with an etag.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ElbeRix.Flow.Designer.Cloud.Dto;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Designer.Cloud
{
    public interface IStudioApiClient
    {
        Task<IReadOnlyCollection<OrganizationDto>> LookupOrganizations(
            IEnumerable<Guid> organizationIds);

        Task<IMaybe<DesignDataDto>> GetDesignData(FlowAppReference app);

        /// <summary>
        /// The etag argument goes with the data; the result carries both the outcome enum and an
        /// etag.
        /// </summary>
        Task<PutDesignDataResultDto> PutDesignData(FlowAppReference app, string data, string etag);

        Task PutRuntimeData(FlowAppReference app, string data, string etag);

        Task PutTasksData(FlowAppReference app, string data, string etag);

        Task<ApplicationDto> GetApplicationMetadata(FlowAppReference app);

        Task<IReadOnlyCollection<PackageDto>> GetPackages(Guid organizationId);

        Task<IEnumerable<AssetDto>> ListAvailableComponents(Guid organizationId, IMaybe<Guid> packageId);

        Task<ApplicationDto> CreateApplication(Guid organizationId, Guid packageId, string name, string icon,
            string color);

        Task<ApplicationDto> CreateComponent(Guid organizationId, Guid packageId, string name, string icon,
            string color);

        /// <summary>
        /// Sends the same metadata that VersionInfoDto carries (types, component usages, error
        /// count, inbox flag) plus a suitcase flag, and returns the resulting branch.
        /// </summary>
        Task<BranchDto> Update(FlowAppReference app, string parameterType,
            string resultType, IEnumerable<ComponentUsageDto> components, int numberOfErrors, bool isInbox,
            bool hasSuitcases);

        Task<BranchDto> Commit(FlowAppReference app, string commitMessage);

        Task<VersionDto> GetVersionInfo(FlowAppReference appReference);

        /// <summary>
        /// Batch form: looks up several (appId, version) pairs in one organization at once.
        /// </summary>
        Task<IReadOnlyCollection<VersionDto>> GetVersionInfo(Guid orgId, IEnumerable<(Guid appId, Guid version)> appVersions);

        Task<UserDto> GetUserInfo(Guid organizationId, Guid userId);

        Task<WhoAmIDto> WhoAmI();

        Task<IEnumerable<VariableDefinitionDto>> GetVariables(Guid organizationId);
    }
}
