// Stand-in for the cloud service (see CloudService.csproj): a package of an organisation.
using System;

namespace CloudService
{
    public class Package
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }
}
