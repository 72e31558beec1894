using System;

namespace ElbeRix.Flow.Designer.Model
{
    /// <summary>
    /// Immutable pair that identifies one version of one server object.
    /// </summary>
    public readonly struct DesignerVersionIdentifier
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DesignerVersionIdentifier"/> struct.
        /// </summary>
        /// <param name="serverObjectIdentifier">The identifier of the server object.</param>
        /// <param name="versionIdentifier">The version identifier of the object.</param>
        /// <exception cref="System.ArgumentException"></exception>
        public DesignerVersionIdentifier(Guid serverObjectIdentifier, Guid versionIdentifier)
        {
            // Both identifiers must be non-empty; Guid.Empty in either one throws
            // ArgumentException. A default(DesignerVersionIdentifier) bypasses this check and
            // holds two empty Guids.
            if (serverObjectIdentifier == Guid.Empty)
            {
                throw new ArgumentException(nameof(serverObjectIdentifier));
            }

            if (versionIdentifier == Guid.Empty)
            {
                throw new ArgumentException(nameof(versionIdentifier));
            }

            ServerObjectIdentifier = serverObjectIdentifier;
            VersionIdentifier = versionIdentifier;
        }

        public Guid ServerObjectIdentifier
        {
            get;
        }

        public Guid VersionIdentifier
        {
            get;
        }
    }
}
