using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using ElbeRix.Flow.Designer.Model;
using SerializableAttribute = System.SerializableAttribute;

namespace ElbeRix.Flow.Designer.Dependency
{
    /// <summary>
    /// Context for updating a collection of dependent web services.
    /// </summary>
    public class UpdateDependencyContext
    {
        /// <summary>
        /// Holds at most one entry per server object identifier.
        /// </summary>
        private readonly List<DesignerVersionIdentifier> createdVersionsForServerObject = new();

        /// <summary>
        /// Gets the information of the versions created by this context.
        /// </summary>
        public IEnumerable<DesignerVersionIdentifier> CreatedVersions => createdVersionsForServerObject;

        /// <summary>
        /// Registers a web service version that has been created from an update operation.
        /// If there is an already registered created version under the same server object identifier,
        /// an exception is thrown.
        /// </summary>
        /// <param name="serverObjectId">The server object identifier (cloud object ID or workflow step ID) of the created version.</param>
        /// <param name="createdVersionIdentifier">The version identifier (Version ID) of the newly created version.</param>
        internal void RegisterCreatedVersion(Guid serverObjectId, Guid createdVersionIdentifier)
        {
            // Registering a second version for the same server object is rejected, even when the
            // version ID differs.
            if (createdVersionsForServerObject.Any(v => v.ServerObjectIdentifier == serverObjectId))
            {
                throw new UpdateDependencyException("Version already created for server object.");
            }

            createdVersionsForServerObject.Add(new DesignerVersionIdentifier(serverObjectId, createdVersionIdentifier));
        }

        /// <summary>
        /// Unregisters a web service version that has been created from an update operation,
        /// and has been replaced by a newly created web service version.
        ///
        /// Despite the operation has been successfully aborted,
        /// the already registered web services should be de-referenced in order to refresh the live data.
        /// If there is not a corresponding registered object, an exception is thrown.
        /// </summary>
        /// <param name="serverObjectId">The server object identifier (cloud object ID or workflow step ID) of the scrapped version.</param>
        /// <param name="versionId">The version identifier (Version ID) of the corresponding scrapped version.</param>
        internal void UnRegisterCreatedVersion(Guid serverObjectId, Guid versionId)
        {
            // Both identifiers must match, so unregistering with a stale version ID for a known
            // object throws.
            var version = createdVersionsForServerObject
                .FirstOrDefault(v => v.ServerObjectIdentifier == serverObjectId && v.VersionIdentifier == versionId);
            // When nothing matches, the result is the default value, and that is treated as "not
            // registered". Because of this, an entry whose identifiers are both empty GUIDs also
            // cannot be removed.
            if (version.Equals(default(DesignerVersionIdentifier)))
            {
                throw new UpdateDependencyException("No version has been created for this server object.");
            }

            createdVersionsForServerObject.Remove(version);
        }
    }

    /// <summary>
    /// This exception is used in case the unexpected happens in a <see cref="UpdateDependencyContext"/>.
    /// </summary>
    [Serializable]
    public sealed class UpdateDependencyException : Exception
    {
        public UpdateDependencyException()
        {
        }

        public UpdateDependencyException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// This constructor is used by binary serialization to rebuild the exception.
        /// </summary>
        private UpdateDependencyException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }
    }
}
