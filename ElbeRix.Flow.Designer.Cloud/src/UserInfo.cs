/*
 * Immutable record of a user's id, name and email, with a shared Unknown instance holding an empty
 * Guid, name 'Unknown' and email '-'.
 */
using System;

namespace ElbeRix.Flow.Designer.Cloud
{
    public class UserInfo
    {
        public UserInfo(Guid id, string name, string email)
        {
            Id = id;
            Name = name;
            Email = email;

        }
        public Guid Id { get; }
        public string Name { get; }
        public string Email { get; }

        public static UserInfo Unknown { get; } = new UserInfo(Guid.Empty, "Unknown", "-");
    }
}
