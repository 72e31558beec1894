// Stand-in for the cloud service (see CloudService.csproj): a connector the admin-connector service lists.
using System;

namespace CloudService
{
    public class Connector
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
    }
}
