using System;

namespace ElbeRix.Flow.Engine.Context
{
    /// <summary>
    /// Facts about the environment a run starts in, offered to the workflow as common values.
    /// </summary>
    public interface IEnvironmentInformationSupplier
    {
        string Login { get; }

        string ServerAddress { get; }

        /// <summary>
        /// Guid.Empty when the workflow belongs to no application package.
        /// </summary>
        Guid ApplicationPackageId { get; }
    }
}
