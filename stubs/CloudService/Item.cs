// Stand-in for the cloud service (see CloudService.csproj): an app ("application"), component or module
// with its one main branch and its versions.
using System;
using System.Collections.Generic;

namespace CloudService
{
    public class Item
    {
        public Guid Id { get; set; }
        public Guid OrgId { get; set; }
        /// <summary>Null for an organisation-wide (global) asset.</summary>
        public Guid? PackageId { get; set; }
        /// <summary>"application", "component" or "module".</summary>
        public string Kind { get; set; }
        public string Name { get; set; }
        public string Color { get; set; }
        public string Icon { get; set; }
        public bool Removed { get; set; }

        public Guid BranchId { get; set; }
        public Guid HeadVersionId { get; set; }
        public Guid? LatestCommittedId { get; set; }
        public DateTimeOffset LastSavedDate { get; set; }
        public Guid LastSaveUserId { get; set; }

        public Dictionary<Guid, ItemVersion> Versions { get; } = new Dictionary<Guid, ItemVersion>();

        public bool IsAsset => Kind != "application";
        public ItemVersion Head => Versions[HeadVersionId];
    }
}
