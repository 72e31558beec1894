using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Flow.Communication.DC;
using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Framework;
using System;
using System.ComponentModel;

namespace ElbeRix.Flow.Designer.Model
{
    /// <summary>
    /// Editable user profile for the property grid, converted to and from the server's
    /// SharedUserProfile.
    /// </summary>
    public class DesignerUserProfile
    {
        /// <summary>
        /// Gets or sets the login.
        /// </summary>
        /// <value>The login.</value>
        [FriendlyName("User ID"), UnlocalizedCategory("\t\tUser Information")]
        public string Login { get; set; }
        /// <summary>
        /// Gets or sets the full name.
        /// </summary>
        /// <value>The full name.</value>
        [FriendlyName("Full Name"), UnlocalizedCategory("\t\tUser Information")]
        public string FullName { get; set; }
        /// <summary>
        /// Gets or sets the email.
        /// </summary>
        /// <value>The email.</value>
        [UnlocalizedCategory("\t\tUser Information")]
        public string Email { get; set; }
        /// <summary>
        /// Gets or sets if the user is active or not.
        /// </summary>
        /// <value>If the user is active or not.</value>
        [UnlocalizedCategory("\t\tUser Information")]
        public bool Active { get; set; }
        /// <summary>
        /// Gets or sets the access level.
        /// </summary>
        /// <value>The access level.</value>
        [FriendlyName("Access Level"), UnlocalizedCategory("\t\tUser Information")]
        public SharedAccessLevel AccessLevel { get; set; }
        /// <summary>
        /// Gets or sets the group.
        /// </summary>
        /// <value>The group.</value>
        [UnlocalizedCategory("\t\tUser Information")]
        public String Group { get; set; }
        /// <summary>
        /// Gets or sets the type of the user.
        /// </summary>
        /// <value>The type of the user.</value>
        [UnlocalizedCategory("\t\tUser Information")]
        public SharedUserType Type { get; set; }
        /// <summary>
        /// Gets or sets the password hash.
        /// </summary>
        /// <value>The password hash.</value>
        [FriendlyName("Password"), UnlocalizedCategory("\t\tUser Information")]
        public String PasswordHash { get; set; }
        /// <summary>
        /// Gets or sets the language.
        /// </summary>
        /// <value>The language.</value>
        [UnlocalizedCategory("Language")]
        public String Language { get; set; }
        /// <summary>
        /// Gets or sets the culture.
        /// </summary>
        /// <value>The culture.</value>
        [FriendlyName("Locale"), UnlocalizedCategory("Language")]
        public String Culture { get; set; }
        /// <summary>
        /// Gets or sets the version identifier.
        /// </summary>
        /// <value>The version identifier.</value>
        public Guid VersionIdentifier { get; set; }
        /// <summary>
        /// Gets or sets if the user has been synchronized 
        /// from a synchronization source.
        /// </summary>
        [UnlocalizedCategory("Synchronization"), FriendlyName("Affected by sync source")]
        public bool AdSynced { get; set; }
        /// <summary>
        /// Gets or sets if the user should be authenticated 
        /// using the synchronization source.
        /// </summary>
        [UnlocalizedCategory("Synchronization"), FriendlyName("Use sync source for authentication")]
        public bool AdAuthenticated { get; set; }
        /// <summary>
        /// Gets or sets the creation date
        /// </summary>
        [UnlocalizedCategory("\tStats"), FriendlyName("Creation date")]
        public DateTime CreationDate { get; set; }
        /// <summary>
        /// Gets or sets the last login
        /// </summary>
        [UnlocalizedCategory("\tStats"), FriendlyName("Last login")]
        public DateTime LastLogin { get; set; }
        /// <summary>
        /// Gets or sets the number of logins
        /// </summary>
        [UnlocalizedCategory("\tStats"), FriendlyName("Number of logins")]
        public int NumberOfLogins { get; set; }

        /// <summary>
        /// No category attribute, so the grid lists it apart from the synchronization settings.
        /// </summary>
        public SharedSyncSource SyncSource { get; set; }

        /// <summary>
        /// Only the login is set; every other property keeps its default until assigned, for
        /// example by FromShared.
        /// </summary>
        public DesignerUserProfile(string login)
        {
            Login = login;
        }

        /// <summary>
        /// Copies every field from the server profile. The server property is named AdAuthenticate
        /// and maps to AdAuthenticated here. Passing a null profile throws NullReferenceException
        /// on the first access.
        /// </summary>
        public static DesignerUserProfile FromShared(SharedUserProfile sharedProfile)
        {
            return new DesignerUserProfile(sharedProfile.Login)
            {
                FullName = sharedProfile.FullName,
                Active = sharedProfile.Active,
                AccessLevel = sharedProfile.AccessLevel,
                Group = sharedProfile.Group,
                Type = sharedProfile.Type,
                PasswordHash = sharedProfile.PasswordHash,
                Language = sharedProfile.Language,
                Culture = sharedProfile.Culture,
                Email = sharedProfile.Email,
                VersionIdentifier = sharedProfile.VersionIdentifier,
                AdSynced = sharedProfile.AdSynced,
                AdAuthenticated = sharedProfile.AdAuthenticate,
                CreationDate = sharedProfile.CreationDate,
                LastLogin = sharedProfile.LastLogin,
                NumberOfLogins = sharedProfile.NumberOfLogins,
                SyncSource = sharedProfile.SyncSource
            };
        }

        /// <summary>
        /// Mirror of FromShared: any field added to one of these methods must also be added to the
        /// other, or it is lost on the round trip.
        /// </summary>
        public SharedUserProfile ToShared()
        {
            return new SharedUserProfile(this.Login)
            {
                FullName = this.FullName,
                Active = this.Active,
                AccessLevel = this.AccessLevel,
                Group = this.Group,
                Type = this.Type,
                PasswordHash = this.PasswordHash,
                Language = this.Language,
                Culture = this.Culture,
                Email = this.Email,
                VersionIdentifier = this.VersionIdentifier,
                AdSynced = this.AdSynced,
                AdAuthenticate = this.AdAuthenticated,
                CreationDate = this.CreationDate,
                LastLogin = this.LastLogin,
                NumberOfLogins = this.NumberOfLogins,
                SyncSource = this.SyncSource
            };
        }
    }
}
