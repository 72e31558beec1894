/*
 * Keeps each package's extended settings in the repository's settings dictionary, keyed by package
 * identifier and created empty on first access by Settings. Save methods go through
 * UpdateSettings, which checks that the package exists and then edits the settings object under a
 * lock on it; lists are copied so the caller's own list is not stored. Reads of shared repository
 * collections lock on the collection. Export and import round-trip the full configuration through
 * XmlSerializer in a MemoryStream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Flow.Communication.DC.ApplicationPackageConfiguration;
using ElbeRix.Flow.Communication.DC.Portal.Models;

namespace ElbeRix.Flow.Client.Admin
{
    /// <summary>
    /// A package's settings beyond its name (role groups, properties, portal tabs, connectors),
    /// its users' details, locking, and export to and import from a stream.
    /// </summary>
    public partial class ApplicationPackageConfigurationSession
    {
        /// <summary>
        /// The package's full settings, or null when the package is unknown.
        /// </summary>
        public SharedApplicationPackageConfiguration GetApplicationPackageConfiguration(Guid applicationPackageIdentifier)
        {
            // The basic record decides whether the package exists; otherwise Settings would create
            // an entry even for an unknown package.
            var basic = this.GetApplicationPackageBasicById(applicationPackageIdentifier);
            if (basic == null)
            {
                return null;
            }

            var settings = this.Settings(applicationPackageIdentifier);
            // Lists are copied with ToList, so adding or removing items on the result leaves the
            // stored settings as they are. PortaleState is None when the server offers portal tabs
            // and PortalIsMissing when it offers none.
            return new SharedApplicationPackageConfiguration
            {
                Identifier = basic.Identifier,
                FolderIdentifier = basic.FolderIdentifier,
                Name = basic.Name,
                MetaData = basic.MetaData,
                ConnectorConfigurations = settings.ConnectorConfigurations.ToList(),
                RoleTrees = settings.RoleTrees.ToList(),
                Properties = settings.Properties.ToList(),
                PortalTabs = settings.PortalTabs.ToList(),
                PortaleState = this.HasPortal() ? SharedApplicationPackagePortalState.None : SharedApplicationPackagePortalState.PortalIsMissing,
            };
        }

        public bool? SaveApplicationPackageRoleGroups(Guid applicationPackageIdentifier, List<SharedRoleTree> roleGroups)
        {
            // Returns null for an unknown package and true otherwise. The list is copied so later
            // changes to the caller's list are not stored, and a null list makes ToList throw.
            return this.UpdateSettings(applicationPackageIdentifier, s => s.RoleTrees = roleGroups.ToList());
        }

        public bool? SaveApplicationPackageProperties(Guid applicationPackageIdentifier, List<SharedCustomProperty> properties)
        {
            return this.UpdateSettings(applicationPackageIdentifier, s => s.Properties = properties.ToList());
        }

        public bool? SaveApplicationPackagePortalTabs(Guid applicationPackageIdentifier, List<Guid> portalTabsCodes)
        {
            List<TabBaseViewModel> tabs;
            lock (this.repository.PortalTabs)
            {
                // Codes are mapped to the server's tabs in the given order; unknown codes are
                // dropped and repeated codes repeat, so codes A, X, A with X unknown store tab A
                // twice.
                tabs = portalTabsCodes.Select(code => this.repository.PortalTabs.FirstOrDefault(t => t.Code == code)).Where(t => t != null).ToList();
            }

            return this.UpdateSettings(applicationPackageIdentifier, s => s.PortalTabs = tabs);
        }

        /// <summary>
        /// The server has a portal when it offers portal tabs.
        /// </summary>
        private bool HasPortal()
        {
            lock (this.repository.PortalTabs)
            {
                return this.repository.PortalTabs.Count > 0;
            }
        }

        public bool? SaveApplicationPackageConnectors(Guid applicationPackageIdentifier, List<SharedApplicationPackageConnector> connectors)
        {
            return this.UpdateSettings(applicationPackageIdentifier, s => s.ConnectorConfigurations = connectors.ToList());
        }

        /// <summary>
        /// The portal tabs the server offers.
        /// </summary>
        public IEnumerable<TabBaseViewModel> GetPortalTabs(bool silentFailure)
        {
            lock (this.repository.PortalTabs)
            {
                // Returns a copy taken under the lock, so the caller can enumerate it while the
                // repository list changes.
                return this.repository.PortalTabs.ToList();
            }
        }

        /// <summary>
        /// The role trees of every package.
        /// </summary>
        public IEnumerable<SharedApplicationPackageRoleTrees> GetApplicationPackageRoleTrees()
        {
            // Reading through Settings creates an empty entry for any package without one, so
            // every package appears with a list, possibly an empty one.
            return this.ApplicationPackageBasicConfigurations.Select(p => new SharedApplicationPackageRoleTrees
            {
                ApplicationPackageId = p.Identifier,
                ApplicationPackageName = p.Name,
                SharedRoleTrees = this.Settings(p.Identifier).RoleTrees.ToList(),
            }).ToList();
        }

        /// <summary>
        /// The user's details; a user without any gets empty ones.
        /// </summary>
        public SharedApplicationPackageUserDetails GetApplicationPackageUserDetails(string login)
        {
            lock (this.repository.ApplicationPackageUserDetails)
            {
                SharedApplicationPackageUserDetails details;
                // A null login is looked up as the empty key; a miss returns new, unstored details
                // that carry the login as given.
                return this.repository.ApplicationPackageUserDetails.TryGetValue(login ?? string.Empty, out details)
                    ? details
                    : new SharedApplicationPackageUserDetails { Login = login };
            }
        }

        public bool? SaveApplicationPackageUserDetails(SharedApplicationPackageUserDetails details)
        {
            // Null details and a null login both return false; an existing entry for the login is
            // replaced.
            if (details?.Login == null)
            {
                return false;
            }

            lock (this.repository.ApplicationPackageUserDetails)
            {
                this.repository.ApplicationPackageUserDetails[details.Login] = details;
            }

            return true;
        }

        /// <summary>
        /// Locks the package's folder with a key, or unlocks it with the same key (or the master
        /// key). False when the key does not match; null when the package has no folder.
        /// </summary>
        public bool? SetApplicationPackageLockStatus(Guid applicationPackageIdentifier, SharedApplicationPackageLockDetails lockDetails)
        {
            SharedApplicationPackageFolder folder;
            lock (this.repository.ApplicationPackageFolders)
            {
                folder = this.repository.ApplicationPackageFolders.FirstOrDefault(f => f.ApplicationPackageIdentifier == applicationPackageIdentifier);
            }

            // Null when no folder holds this package or when no details were given.
            if (folder == null || lockDetails == null)
            {
                return null;
            }

            // Locking fails on a folder that is already locked or on an empty key; the key is
            // stored as given in HashedKey.
            if (lockDetails.LockStatus)
            {
                if (folder.Locked || string.IsNullOrEmpty(lockDetails.Key))
                {
                    return false;
                }

                folder.HashedKey = lockDetails.Key;
                folder.Locked = true;
            }
            else
            {
                // With MasterKey set, the key is compared to the repository's master key, which
                // must exist; otherwise it is compared to the key stored when locking. Unlocking
                // clears the stored key.
                var keyMatches = lockDetails.MasterKey
                    ? this.repository.MasterKey != null && lockDetails.Key == this.repository.MasterKey
                    : lockDetails.Key == folder.HashedKey;
                if (!keyMatches)
                {
                    return false;
                }

                folder.Locked = false;
                folder.HashedKey = string.Empty;
            }

            this.ReloadApplicationPackageFolders();
            return true;
        }

        /// <summary>
        /// Writes the package's settings (as XML) for the action to read; null when the folder
        /// holds no package.
        /// </summary>
        public bool? ExportPackage(Guid applicationPackageFolderIdentifier, Action<Stream> applicationPackageStream)
        {
            var configuration = this.GetApplicationPackageByFolderId(applicationPackageFolderIdentifier);
            if (configuration == null)
            {
                return null;
            }

            using (var stream = new MemoryStream())
            {
                new XmlSerializer(typeof(SharedApplicationPackageConfiguration)).Serialize(stream, configuration);
                // Rewound so the action reads the XML from the start. The stream is disposed when
                // the action returns, so it must be read within the call.
                stream.Position = 0;
                applicationPackageStream(stream);
            }

            return true;
        }

        /// <summary>
        /// Reads a package the action writes (as ExportPackage gives it) and saves it, under a new
        /// identifier when asked to.
        /// </summary>
        public bool? ImportPackage(Action<Stream> streamAction, bool createNewPackage)
        {
            SharedApplicationPackageConfiguration configuration;
            using (var stream = new MemoryStream())
            {
                // The action writes into an empty stream, which is rewound before deserializing;
                // malformed XML makes XmlSerializer throw InvalidOperationException.
                streamAction(stream);
                stream.Position = 0;
                configuration = new XmlSerializer(typeof(SharedApplicationPackageConfiguration)).Deserialize(stream) as SharedApplicationPackageConfiguration;
            }

            if (configuration == null)
            {
                return false;
            }

            if (createNewPackage)
            {
                // A fresh identifier sends the imported settings to a new dictionary entry instead
                // of the exported package's entry.
                configuration.Identifier = Guid.NewGuid();
            }

            var basic = new SharedApplicationPackageBasic
            {
                Identifier = configuration.Identifier,
                FolderIdentifier = configuration.FolderIdentifier,
                Name = configuration.Name,
                MetaData = configuration.MetaData,
            };
            // Settings are stored before the basic record is saved, so the existence check is
            // turned off; missing lists become empty ones. The method returns SaveConfiguration's
            // result, not this update's.
            this.UpdateSettings(basic.Identifier, s =>
            {
                s.ConnectorConfigurations = configuration.ConnectorConfigurations ?? new List<SharedApplicationPackageConnector>();
                s.RoleTrees = configuration.RoleTrees ?? new List<SharedRoleTree>();
                s.Properties = configuration.Properties ?? new List<SharedCustomProperty>();
                s.PortalTabs = configuration.PortalTabs ?? new List<TabBaseViewModel>();
            }, false);
            return this.SaveConfiguration(basic);
        }

        private SharedApplicationPackageConfiguration Settings(Guid applicationPackageIdentifier)
        {
            // Gets or creates the entry under the dictionary lock, so two callers for the same new
            // package get the same object.
            lock (this.repository.ApplicationPackageSettings)
            {
                SharedApplicationPackageConfiguration settings;
                if (!this.repository.ApplicationPackageSettings.TryGetValue(applicationPackageIdentifier, out settings))
                {
                    settings = new SharedApplicationPackageConfiguration { Identifier = applicationPackageIdentifier };
                    this.repository.ApplicationPackageSettings[applicationPackageIdentifier] = settings;
                }

                return settings;
            }
        }

        /// <summary>
        /// Null when the package is unknown (unless that is allowed), else true.
        /// </summary>
        private bool? UpdateSettings(Guid applicationPackageIdentifier, Action<SharedApplicationPackageConfiguration> update, bool mustExist = true)
        {
            // With mustExist false, as for import, settings may be created for a package that is
            // not yet known.
            if (mustExist && this.GetApplicationPackageBasicById(applicationPackageIdentifier) == null)
            {
                return null;
            }

            var settings = this.Settings(applicationPackageIdentifier);
            // Locking the settings object serialises updates to one package without holding the
            // dictionary lock.
            lock (settings)
            {
                update(settings);
            }

            return true;
        }
    }
}
