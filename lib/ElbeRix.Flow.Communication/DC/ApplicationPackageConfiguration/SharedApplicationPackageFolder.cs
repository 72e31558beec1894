/*
 * Describes the folder behind an application package as a serializable object. Beside the folder's
 * own ids and name, it holds the parent folder's id, whether the folder is locked, the id of the
 * package it belongs to and a hashed key.
 */
using System;

namespace ElbeRix.Flow.Communication.DC.ApplicationPackageConfiguration
{

    /// <summary>
    /// The repository folder that holds an application package. Identifier and FolderIdentifier
    /// both name the workflow folder behind it.
    /// </summary>
    [Serializable]
    public class SharedApplicationPackageFolder
    {
        /// <summary>
        /// Leaves every Guid at Guid.Empty, Locked false and Name and HashedKey null until
        /// properties are set.
        /// </summary>
        public SharedApplicationPackageFolder()
        {
        }

        public SharedApplicationPackageFolder(Guid folderIdentifier, string name, Guid parentIdentifier, bool locked, Guid applicationPackageIdentifier, string hashedKey)
        {
            // The same folderIdentifier goes into both Identifier and FolderIdentifier, so a
            // folder built here gives one Guid under either name.
            this.Identifier = folderIdentifier;
            this.FolderIdentifier = folderIdentifier;
            this.Name = name;
            this.ParentIdentifierOrEmptyGuid = parentIdentifier;
            this.Locked = locked;
            this.ApplicationPackageIdentifier = applicationPackageIdentifier;
            this.HashedKey = hashedKey;
        }

        public Guid Identifier { get; set; }

        public Guid FolderIdentifier { get; set; }

        public string Name { get; set; }

        public Guid ParentIdentifierOrEmptyGuid { get; set; }

        public bool Locked { get; set; }

        public Guid ApplicationPackageIdentifier { get; set; }

        public string HashedKey { get; set; }
    }
}
