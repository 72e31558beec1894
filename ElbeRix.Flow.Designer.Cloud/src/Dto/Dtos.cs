/*
 * Plain data carriers used by the studio API client for applications, assets, branches, versions,
 * component usage, users and organizations. Most are mutable property bags, while DesignDataDto
 * and PutDesignDataResultDto are filled once through their constructors and expose read-only
 * properties. The types nest: ApplicationDto and AssetDto hold a BranchDto, which holds the latest
 * committed AppVersionDto and a VersionInfoDto listing ComponentUsageDto entries. The only
 * behavior is AssetDto.WithPackageId, which builds a copy with a different package id.
 */
using System;
using System.Collections.Generic;

namespace ElbeRix.Flow.Designer.Cloud.Dto
{
    public class ApplicationDto
    {
        public Guid id { get; set; }
        public string name { get; set; }
        public string color { get; set; }
        public BranchDto mainBranch { get; set; }
    }

    public class AssetDto
    {
        public Guid id { get; set; }
        /// <summary>
        /// Nullable; WithPackageId produces a copy with only this value replaced.
        /// </summary>
        public Guid? packageId { get; set; }
        public string name { get; set; }
        public string color { get; set; }
        public BranchDto mainBranch { get; set; }

        /// <summary>
        /// Kept as a string rather than the AssetType enum, and WithPackageId leaves it out of the
        /// copy, so the copy's Type is null.
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// Returns a new AssetDto instead of changing this one, but mainBranch is the same object
        /// in both, so a change made through either copy shows in the other.
        /// </summary>
        public AssetDto WithPackageId(Guid? newPackageId) =>
            new AssetDto
            {
                packageId = newPackageId,
                id = this.id,
                name = this.name,
                color = this.color,
                mainBranch = this.mainBranch
            };
    }

    public class AppPackageVersionDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }

    public class AppVersionDto
    {
        public Guid id { get; set; }
        public string VersionNumber { get; set; }
        public DateTimeOffset Timestamp { get; set; }
        public string comment { get; set; }
        public Guid? basedOnId { get; set; }

        public VersionInfoDto versionInfo { get; set; }
    }

    public class BranchDto
    {
        public Guid Id { get; set; }
        public Guid headVersionId { get; set; }
        public string HeadVersionNumber { get; set; }

        public AppVersionDto latestCommitted { get; set; }

        public DateTimeOffset LastSavedDate { get; set; }
        public Guid LastSaveUserId { get; set; }

        public VersionInfoDto versionInfo { get; set; }
    }

    public class ComponentUsageDto
    {
        public Guid AssetId { get; set; }
        public Guid AssetVersion { get; set; }
        public bool UsedIndirectly { get; set; }

        /// <summary>
        /// Both start as empty strings, so they are null only if null is assigned explicitly.
        /// </summary>
        public string OfferedParameterType { get; set; } = "";
        public string RequiredResultType { get; set; } = "";
    }

    public class ConnectorInfoDto
    {
        public Guid id { get; set; }
        public string name { get; set; }
        public string type { get; set; }
    }

    public class DesignDataDto
    {
        /// <summary>
        /// Pairs the stored bytes with the etag that PutDesignData takes; neither can change after
        /// construction.
        /// </summary>
        public DesignDataDto(byte[] content, string etag)
        {
            Content = content;
            ETag = etag;
        }

        public byte[] Content { get; }
        public string ETag { get; }
    }

    public class OrganizationDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }

    public class PackageDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }

    public class PutDesignDataResultDto
    {
        /// <summary>
        /// Pairs the outcome of a design-data write with an etag; both are read-only after
        /// construction.
        /// </summary>
        public PutDesignDataResultDto(PutDesignDataResult result, string etag)
        {
            Result = result;
            ETag = etag;
        }

        public PutDesignDataResult Result { get; }
        public string ETag { get; }
    }

    /// <summary>
    /// Holds only a UserDto, under the same property name that WhoAmIDto uses for it.
    /// </summary>
    public class UserDtoWrapper
    {
        public UserDto UserBasicDto { get; set; }
    }

    public class UserDto
    {
        public string name { get; set; }
        public string email { get; set; }
        public IReadOnlyCollection<Guid> organizationsIds { get; set; }
    }

    public class VariableDefinitionDto
    {
        public string Name { get; set; }
    }

    public class VersionComponentDto
    {
        public Guid Id { get; set; }
        public Guid VersionId { get; set; }
    }

    public class VersionDto
    {
        public Guid versionId { get; set; }
        public Guid itemId { get; set; }
        public string comment { get; set; }
        public DateTimeOffset timestamp { get; set; }
        public string resultType { get; set; }
        public Guid createdBy { get; set; }
        public string number { get; set; }
        public IReadOnlyCollection<VersionComponentDto> assets { get; set; }
        public int Errors { get; set; }
    }

    public class VersionInfoDto
    {
        public string parameterType { get; set; }
        public string resultType { get; set; }
        public IReadOnlyCollection<ComponentUsageDto> assets { get; set; }
        public int errors { get; set; }
        public bool isInbox { get; set; }
    }

    public class WhoAmIDto
    {
        public UserDto UserBasicDto { get; set; }
        public IReadOnlyCollection<OrganizationDto> Organizations { get; set; }
    }
}
