using System;

namespace ElbeRix.Flow.Designer.Dockables
{
    /// <summary>
    /// Custom event args for starting an edit
    /// </summary>
    public class StartEditArgs : EventArgs
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public StartEditArgs(Guid identifier, Guid versionIdentifier)
        {
            // Both values are passed in at construction and cannot be changed afterwards.
            Identifier = identifier;
            VersionIdentifier = versionIdentifier;
        }

        /// <summary>
        /// Identifier
        /// </summary>
        public Guid Identifier { get; }

        /// <summary>
        /// VersionIdentifier
        /// </summary>
        public Guid VersionIdentifier { get; }
    }
}
