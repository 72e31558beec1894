// Stand-in for the cloud service (see CloudService.csproj): an organisation with its packages, members,
// variables and connectors.
using System;
using System.Collections.Generic;

namespace CloudService
{
    public class Organisation
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public List<Package> Packages { get; } = new List<Package>();
        public HashSet<Guid> Members { get; } = new HashSet<Guid>();
        public List<string> Variables { get; } = new List<string>();
        public List<Connector> Connectors { get; } = new List<Connector>();
    }
}
