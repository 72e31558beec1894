/*
 * Manages user accounts and the data held per login: roles, custom property values, connector
 * settings, device sittings and lock-outs. Every list lookup by login goes through SameLogin, so
 * case is ignored there. The roles dictionary and the lock-out set are used with the login exactly
 * as passed. Joined reads (property values with their definitions, sittings with their devices,
 * settings with their profiles) copy one collection under its lock and then fill in the related
 * data under the other's lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElbeRix.Flow.Communication.DC.Administration;

namespace ElbeRix.Flow.Client.Admin
{
    /// <summary>
    /// User accounts, their roles, custom properties, connector settings, devices and lock-outs.
    /// </summary>
    public partial class BasicAdminSession
    {
        /// <summary>
        /// Adds the account, or replaces the one with the same login.
        /// </summary>
        public bool? SaveUserProfile(SharedUserProfile profile)
        {
            if (string.IsNullOrEmpty(profile?.Login))
            {
                return false;
            }

            lock (this.repository.UserProfiles)
            {
                // Case is ignored, so saving "Anna" replaces "anna", and the new profile's
                // spelling is the one stored.
                this.repository.UserProfiles.RemoveAll(u => SameLogin(u.Login, profile.Login));
                this.repository.UserProfiles.Add(profile);
            }

            return true;
        }

        /// <summary>
        /// Removes the account with its roles; null when there is no such account.
        /// </summary>
        public bool? DeleteUserProfile(SharedUserProfile profile)
        {
            lock (this.repository.UserProfiles)
            {
                // Roles are removed only once an account was found; an unknown login returns null
                // and leaves every role in place.
                if (this.repository.UserProfiles.RemoveAll(u => SameLogin(u.Login, profile.Login)) == 0)
                {
                    return null;
                }
            }

            lock (this.repository.UserRoles)
            {
                // The roles entry is removed under the login exactly as the caller spelled it.
                this.repository.UserRoles.Remove(profile.Login);
            }

            return true;
        }

        /// <summary>
        /// Gives the user exactly these roles; false for an unknown user.
        /// </summary>
        public bool? SetRoles(SharedUserProfile profile, IEnumerable<SharedRole> roles)
        {
            // Checks a copy of the accounts, with logins compared case-insensitively; an unknown
            // login returns false and leaves the roles untouched.
            if (!this.GetUserProfiles().Any(u => SameLogin(u.Login, profile?.Login)))
            {
                return false;
            }

            lock (this.repository.UserRoles)
            {
                // Replaces the whole role list; null roles store an empty list.
                this.repository.UserRoles[profile.Login] = (roles ?? Enumerable.Empty<SharedRole>()).ToList();
            }

            return true;
        }

        public IEnumerable<SharedRole> GetUserRoles(string login)
        {
            lock (this.repository.UserRoles)
            {
                List<SharedRole> roles;
                // A null login is looked up as the empty string, and no entry gives an empty list.
                return this.repository.UserRoles.TryGetValue(login ?? string.Empty, out roles) ? roles.ToList() : new List<SharedRole>();
            }
        }

        public IEnumerable<SharedUserProfileWithRoles> GetUserProfilesWithRoles()
        {
            // Looks up each user's roles separately, taking the roles lock once per user.
            return this.GetUserProfiles().Select(u => new SharedUserProfileWithRoles { UserProfile = u, Roles = this.GetUserRoles(u.Login).ToList() }).ToList();
        }

        /// <summary>
        /// The users holding the role with this path.
        /// </summary>
        public IEnumerable<SharedUserProfile> GetUsersByRole(string rolePath)
        {
            // Paths compare ordinally and with case, so "/Admin" does not match "/admin".
            return this.GetUserProfiles().Where(u => this.GetUserRoles(u.Login).Any(r => r.Path == rolePath)).ToList();
        }

        /// <summary>
        /// The groups the users belong to, each once.
        /// </summary>
        public List<string> GetUserGroups()
        {
            // Drops null and empty groups. Distinct keeps case, so "Sales" and "sales" both
            // appear, sorted by the default string comparer.
            return this.GetUserProfiles().Select(u => u.Group).Where(g => !string.IsNullOrEmpty(g)).Distinct().OrderBy(g => g).ToList();
        }

        public List<SharedCustomUserProperty> GetCustomUserProperties(string login)
        {
            List<SharedCustomUserProperty> properties;
            lock (this.repository.CustomUserProperties)
            {
                // Takes a copy of this user's values; the definitions are filled in after this
                // lock is released.
                properties = this.repository.CustomUserProperties.Where(p => SameLogin(p.Login, login)).ToList();
            }

            // Each value carries the definition of its property.
            lock (this.repository.CustomProperties)
            {
                foreach (var property in properties)
                {
                    // Null when no definition with that name exists.
                    property.CustomProperty = this.repository.CustomProperties.FirstOrDefault(c => c.Name == property.Name);
                }
            }

            return properties;
        }

        /// <summary>
        /// Stores each value, replacing the user's earlier value of the same property.
        /// </summary>
        public bool? SaveCustomUserProperties(List<SharedCustomUserProperty> properties)
        {
            lock (this.repository.CustomUserProperties)
            {
                foreach (var property in properties)
                {
                    // Works value by value, so when the input has two "Phone" values for "anna",
                    // only the later one remains.
                    this.repository.CustomUserProperties.RemoveAll(p => SameLogin(p.Login, property.Login) && p.Name == property.Name);
                    this.repository.CustomUserProperties.Add(property);
                }
            }

            return true;
        }

        public bool? DeleteCustomUserProperty(SharedCustomUserProperty property)
        {
            lock (this.repository.CustomUserProperties)
            {
                // Null when the user has no value for this property.
                return this.repository.CustomUserProperties.RemoveAll(p => SameLogin(p.Login, property.Login) && p.Name == property.Name) > 0 ? true : (bool?)null;
            }
        }

        public List<SharedConnectorUserSettings> GetConnectorUserSettings(string login)
        {
            lock (this.repository.ConnectorUserSettings)
            {
                return this.repository.ConnectorUserSettings.Where(s => SameLogin(s.Login, login)).ToList();
            }
        }

        /// <summary>
        /// Stores each user's settings for each connector, replacing earlier ones.
        /// </summary>
        public bool? SaveConnectorUserSettings(List<SharedConnectorUserSettings> settings)
        {
            lock (this.repository.ConnectorUserSettings)
            {
                foreach (var setting in settings)
                {
                    // Settings are unique per login, connector and connector instance.
                    this.repository.ConnectorUserSettings.RemoveAll(s => SameLogin(s.Login, setting.Login) && s.ConnectorId == setting.ConnectorId && s.ConnectorInstance == setting.ConnectorInstance);
                    this.repository.ConnectorUserSettings.Add(setting);
                }
            }

            return true;
        }

        /// <summary>
        /// Every user's connector settings, by login.
        /// </summary>
        public Dictionary<string, SharedProfileConnectorsUserSettings> GetProfileConnectorsUserSettings()
        {
            lock (this.repository.ConnectorUserSettings)
            {
                // Grouping ignores case, and a null login falls under the empty key. Profiles are
                // read while this lock is held, which takes the profiles lock inside it; Profile
                // is null for a login without an account.
                return this.repository.ConnectorUserSettings
                    .GroupBy(s => s.Login ?? string.Empty, StringComparer.OrdinalIgnoreCase)
                    .ToDictionary(g => g.Key, g => new SharedProfileConnectorsUserSettings
                    {
                        Profile = this.GetUserProfiles().FirstOrDefault(u => SameLogin(u.Login, g.Key)),
                        Connectors = g.ToList()
                    }, StringComparer.OrdinalIgnoreCase);
            }
        }

        public IEnumerable<SharedDevice> GetDevices()
        {
            lock (this.repository.Devices)
            {
                return this.repository.Devices.ToList();
            }
        }

        /// <summary>
        /// The devices the user has signed in on.
        /// </summary>
        public IEnumerable<SharedDeviceSitting> GetDevices(string login)
        {
            List<SharedDeviceSitting> sittings;
            lock (this.repository.DeviceSittings)
            {
                // Copies only this user's sittings before the devices lock is taken.
                sittings = this.repository.DeviceSittings.Where(s => SameLogin(s.Login, login)).ToList();
            }

            // Each sitting carries its device; sittings on devices no longer registered are left out.
            lock (this.repository.Devices)
            {
                foreach (var sitting in sittings)
                {
                    sitting.Device = this.repository.Devices.FirstOrDefault(d => d.Identifier == sitting.DeviceIdentifier);
                }
            }

            // Sittings whose device is not found are left out.
            return sittings.Where(s => s.Device != null).ToList();
        }

        public bool? SaveDevice(SharedDevice device)
        {
            if (device == null)
            {
                return false;
            }

            if (device.Identifier == Guid.Empty)
            {
                // Guid.Empty marks a new device, which gets an identifier before the replace step.
                device.Identifier = Guid.NewGuid();
            }

            lock (this.repository.Devices)
            {
                this.repository.Devices.RemoveAll(d => d.Identifier == device.Identifier);
                this.repository.Devices.Add(device);
            }

            return true;
        }

        public bool? IsDeviceManagementEnabled()
        {
            return this.repository.DeviceManagementEnabled;
        }

        public SharedLockedOutInfo GetLockedOutInfo(string login)
        {
            lock (this.repository.LockedOutLogins)
            {
                // A null login is reported as not locked out; any other login is looked up as
                // given.
                return new SharedLockedOutInfo { IsLockedOut = login != null && this.repository.LockedOutLogins.Contains(login) };
            }
        }

        public void UnlockUser(string login)
        {
            lock (this.repository.LockedOutLogins)
            {
                // A null login removes the empty string, which is normally absent.
                this.repository.LockedOutLogins.Remove(login ?? string.Empty);
            }
        }

        private static bool SameLogin(string a, string b)
        {
            // Ordinal and case-insensitive; two null logins count as the same.
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }
    }
}
