/*
 * Holds one user account as a serializable object of settable properties. It covers the login and
 * name, email, active flag, access level, group and type, password hash, language and culture,
 * version id, directory sync flags and source, and creation and sign-in history.
 */
using System;

namespace ElbeRix.Flow.Communication.DC.Administration
{

    /// <summary>
    /// A user account as the server keeps it.
    /// </summary>
    [Serializable]
    public class SharedUserProfile
    {
        public SharedUserProfile()
        {
        }

        /// <summary>
        /// Sets only Login. All other properties keep their defaults, e.g. Active false, Type User,
        /// SyncSource NONE and NumberOfLogins 0.
        /// </summary>
        public SharedUserProfile(string login)
        {
            this.Login = login;
        }

        public string Login { get; set; }

        public string FullName { get; set; }

        public string Email { get; set; }

        public bool Active { get; set; }

        public SharedAccessLevel AccessLevel { get; set; }

        public string Group { get; set; }

        public SharedUserType Type { get; set; }

        public string PasswordHash { get; set; }

        public string Language { get; set; }

        public string Culture { get; set; }

        public Guid VersionIdentifier { get; set; }

        public bool AdSynced { get; set; }

        public bool AdAuthenticate { get; set; }

        public DateTime CreationDate { get; set; }

        public DateTime LastLogin { get; set; }

        public int NumberOfLogins { get; set; }

        public SharedSyncSource SyncSource { get; set; }
    }
}
