/*
 * Asynchronously compiles a version given by object and version Guids, publishes it and reloads
 * server objects by default, and returns a bool.
 */
using System;
using System.Threading.Tasks;

namespace ElbeRix.Flow.Designer.Helpers
{
    public interface IPublishService
    {
        Task<bool> CompileAndPublishUnopenVersion(Guid objectIdentifier, Guid versionIdentifier, bool doPublish = true, bool reloadServerObjects = true);
    }
}
