// Stand-in for the cloud service (see CloudService.csproj): one component a version uses, as validated.
using System;

namespace CloudService
{
    public class Usage
    {
        public Guid AssetId { get; set; }
        public Guid AssetVersion { get; set; }
        public bool UsedIndirectly { get; set; }
        public string OfferedParameterType { get; set; } = "";
        public string RequiredResultType { get; set; } = "";
    }
}
