// Stand-in for the cloud service (see CloudService.csproj): a user the security service knows.
using System;

namespace CloudService
{
    public class User
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
    }
}
