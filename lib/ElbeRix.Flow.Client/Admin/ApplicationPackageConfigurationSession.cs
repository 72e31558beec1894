/*
 * Keeps a session copy of the repository's application packages and folders, and makes changes to
 * both. The reload methods copy each repository list under its lock, and every lookup reads only
 * those copies. The copies start empty, so lookups find nothing until a reload runs. Saves and
 * deletes change the repository first and then the session copy, so the copy stays current without
 * another reload.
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
    /// The application packages of the repository and the folders that hold them.
    /// </summary>
    public partial class ApplicationPackageConfigurationSession
    {
        /// <summary>
        /// Shared with other sessions; its lists also serve as the lock objects around each read or
        /// change.
        /// </summary>
        private readonly FlowServerRepository repository;

        public ApplicationPackageConfigurationSession(FlowServerRepository repository)
        {
            this.repository = repository;
        }

        /// <summary>
        /// Replaced by each reload, not cleared, so a caller that kept the earlier list keeps
        /// reading the old copy.
        /// </summary>
        public List<SharedApplicationPackageBasic> ApplicationPackageBasicConfigurations { get; private set; } = new List<SharedApplicationPackageBasic>();

        public List<SharedApplicationPackageFolder> ApplicationPackageFolders { get; private set; } = new List<SharedApplicationPackageFolder>();

        public void ReloadApplicationPackageConfigurations(bool silentFailure)
        {
            lock (this.repository.ApplicationPackages)
            {
                // Copying under the lock means later changes from other sessions do not reach this
                // list, and the copy is never made while another session is writing.
                this.ApplicationPackageBasicConfigurations = this.repository.ApplicationPackages.ToList();
            }
        }

        public void ReloadApplicationPackageFolders()
        {
            lock (this.repository.ApplicationPackageFolders)
            {
                this.ApplicationPackageFolders = this.repository.ApplicationPackageFolders.ToList();
            }
        }

        public SharedApplicationPackageBasic GetApplicationPackageBasicById(Guid applicationPackageIdentifier)
        {
            // Null when the package is unknown or no reload has filled the list yet.
            return this.ApplicationPackageBasicConfigurations.FirstOrDefault(p => p.Identifier == applicationPackageIdentifier);
        }

        public SharedApplicationPackageConfiguration GetApplicationPackageByFolderId(Guid folderIdentifier)
        {
            // Takes the first package whose folder matches; if none matches, the full
            // configuration is never fetched and the answer is null.
            var basic = this.ApplicationPackageBasicConfigurations.FirstOrDefault(p => p.FolderIdentifier == folderIdentifier);
            return basic == null ? null : this.GetApplicationPackageConfiguration(basic.Identifier);
        }

        public bool SaveConfiguration(SharedApplicationPackageBasic configuration)
        {
            if (configuration == null)
            {
                return false;
            }

            // Both lists are keyed by Identifier, so the session copy matches the repository
            // without a reload.
            FlowServerRepository.Upsert(this.repository.ApplicationPackages, configuration, p => p.Identifier);
            FlowServerRepository.Upsert(this.ApplicationPackageBasicConfigurations, configuration, p => p.Identifier);
            return true;
        }

        public bool SaveApplicationPackageFolder(SharedApplicationPackageFolder folder)
        {
            if (folder == null)
            {
                return false;
            }

            FlowServerRepository.Upsert(this.repository.ApplicationPackageFolders, folder, f => f.Identifier);
            FlowServerRepository.Upsert(this.ApplicationPackageFolders, folder, f => f.Identifier);
            return true;
        }

        /// <summary>
        /// Removes the package and its folder entry; null when the package is unknown.
        /// </summary>
        public bool? DeleteConfiguration(Guid applicationPackageIdentifier)
        {
            bool removed;
            lock (this.repository.ApplicationPackages)
            {
                // True when at least one entry with this identifier was removed.
                removed = this.repository.ApplicationPackages.RemoveAll(p => p.Identifier == applicationPackageIdentifier) > 0;
            }

            if (!removed)
            {
                // An unknown package leaves the folders and the session lists untouched.
                return null;
            }

            lock (this.repository.ApplicationPackageFolders)
            {
                // Folders are matched by the package they belong to, not by their own Identifier.
                this.repository.ApplicationPackageFolders.RemoveAll(f => f.ApplicationPackageIdentifier == applicationPackageIdentifier);
            }

            // The session copies are cleaned last, so later lookups here no longer find the
            // package or its folders.
            this.ApplicationPackageBasicConfigurations.RemoveAll(p => p.Identifier == applicationPackageIdentifier);
            this.ApplicationPackageFolders.RemoveAll(f => f.ApplicationPackageIdentifier == applicationPackageIdentifier);
            return true;
        }
    }
}
