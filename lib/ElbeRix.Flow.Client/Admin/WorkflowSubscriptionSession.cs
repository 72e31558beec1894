using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ElbeRix.Flow.Communication.DC.WorkflowSubscription;
using ElbeRix.Framework;

namespace ElbeRix.Flow.Client.Admin
{

    /// <summary>
    /// The versions a server hands out to subscribers, and their packages. Over the local server it
    /// lists this server's own distributions; over another server address it asks that server (a
    /// stand-in server registered under the address, or none).
    /// </summary>
    public class WorkflowSubscriptionSession
    {
        private readonly FlowServerRepository repository;

        public WorkflowSubscriptionSession(FlowServerRepository repositoryOrNull)
        {
            this.repository = repositoryOrNull;
        }

        /// <summary>
        /// The distributed versions of the object; empty when the server is not reachable.
        /// </summary>
        public IEnumerable<SharedDistributedVersion> GetDistributedVersions(Guid serverObjectIdentifier, bool silent = false)
        {
            if (this.repository == null)
            {
                return Enumerable.Empty<SharedDistributedVersion>();
            }

            lock (this.repository.DistributedVersions)
            {
                return this.repository.DistributedVersions.Where(v => v.ServerObjectIdentifier == serverObjectIdentifier).ToList();
            }
        }

        /// <summary>
        /// Hands the version's package to the action; null when the server is not reachable, false
        /// when it holds no package for the version.
        /// </summary>
        public bool? GetDistributionUpdate(Guid versionIdentifier, Action<Stream> packageAction)
        {
            if (this.repository == null)
            {
                return null;
            }

            byte[] package;
            lock (this.repository.DistributionPackages)
            {
                if (!this.repository.DistributionPackages.TryGetValue(versionIdentifier, out package))
                {
                    return false;
                }
            }

            using (var stream = new MemoryStream(package, false))
            {
                packageAction(stream);
            }

            return true;
        }

        /// <summary>
        /// Whether a client of the given version can take the object's distributions: the major
        /// versions must match. Null when the server is not reachable.
        /// </summary>
        public bool? CheckFlowVersionCompatibility(Guid serverObjectIdentifier, NcAssemblyVersion version)
        {
            if (this.repository == null)
            {
                return null;
            }

            return version != null && (this.repository.NcAssemblyVersion == null || this.repository.NcAssemblyVersion.Major == version.Major);
        }
    }
}
