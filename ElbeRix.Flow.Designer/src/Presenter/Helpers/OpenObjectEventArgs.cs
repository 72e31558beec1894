/*
 * Immutable event data describing an object version to open, with a task that supplies its content
 * as a string.
 */
namespace ElbeRix.Flow.Designer.Presenter.Helpers
{
    #region Using Directives

    using System;
    using System.Threading.Tasks;

    #endregion

    public class OpenObjectEventArgs : EventArgs
    {
        #region Constructors and Destructors

        /// <summary>
        /// Chains to the single-argument constructor to set VersionIdentifier, then fills in the
        /// rest; Locked is false unless passed.
        /// </summary>
        public OpenObjectEventArgs(Guid objectIdentifier, Guid versionIdentifier, string name, int versionNumber, Task<string> dataLoadAsyncTask, bool locked = false) : this(versionIdentifier)
        {
            this.ObjectIdentifier = objectIdentifier;
            this.Name = name;
            this.VersionNumber = versionNumber;
            this.DataLoadAsyncTask = dataLoadAsyncTask;
            this.Locked = locked;
        }

        /// <summary>
        /// Leaves every property except VersionIdentifier at its default: Guid.Empty, 0, null or
        /// false.
        /// </summary>
        public OpenObjectEventArgs(Guid versionIdentifier)
        {
            this.VersionIdentifier = versionIdentifier;
        }

        #endregion

        #region Public Properties

        public Guid ObjectIdentifier { get; }

        public Guid VersionIdentifier { get; }

        public int VersionNumber { get; }

        public string Name { get; }

        public Task<string> DataLoadAsyncTask { get; }

        public bool Locked { get; }

        #endregion
    }
}
