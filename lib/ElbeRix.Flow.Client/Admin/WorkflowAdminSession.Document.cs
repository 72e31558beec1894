using System;
using System.Linq;
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;
using ElbeRix.Flow.Communication.DC.WorkflowSubscription;

namespace ElbeRix.Flow.Client.Admin
{
    /// <summary>
    /// What the workflow document asks of its versions: dropping an edit, unpublishing, saving in
    /// the background and sharing a version with subscribers.
    /// </summary>
    public partial class WorkflowAdminSession
    {
        /// <summary>
        /// Drops the version being edited with its content; an object left without versions is
        /// removed. Null for an unknown version, false for one that is not being edited.
        /// </summary>
        public bool? RevertCurrentVersion(Guid versionIdentifier)
        {
            var owner = this.FromRepository(objects => objects.FirstOrDefault(o => o.Versions.Any(v => v.VersionIdentifier == versionIdentifier)));
            if (owner == null)
            {
                return null;
            }

            var version = owner.Versions.First(v => v.VersionIdentifier == versionIdentifier);
            if (!IsEditable(version.State))
            {
                return false;
            }

            owner.Versions.Remove(version);
            owner.TotalVersionCount = owner.Versions.Count;
            lock (this.repository.VersionData)
            {
                this.repository.VersionData.Remove(versionIdentifier);
            }

            this.InvalidateWorkflowCache(versionIdentifier);
            if (!owner.Versions.Any())
            {
                lock (this.repository.ServerObjects)
                {
                    this.repository.ServerObjects.Remove(owner);
                }
            }

            return true;
        }

        /// <summary>
        /// The active version stops being published; it stays committed.
        /// </summary>
        public bool Unpublish(SharedFlowServerObjectVersion version)
        {
            var stored = this.RepositoryVersion(version.VersionIdentifier);
            if (stored == null || !stored.IsActiveVersion)
            {
                return false;
            }

            stored.IsActiveVersion = false;
            stored.State = ServerObjectVersionState.Committed;
            return true;
        }

        /// <summary>
        /// Saves content the designer kept locally while the server could not be reached.
        /// </summary>
        public bool? SilentSaveServerObjectDataToVersion(SharedFlowServerVersionData versionData)
        {
            return versionData == null ? (bool?)null : this.SaveServerObjectDataToVersion(versionData, true);
        }

        /// <summary>
        /// Hands the committed version out to subscribers with its package; false for a version
        /// that is unknown or still being edited.
        /// </summary>
        public bool ShareVersion(Guid serverObjectIdentifier, Guid versionIdentifier, string comment, byte[] content)
        {
            var version = this.RepositoryVersion(versionIdentifier);
            if (version == null || version.ServerObjectIdentifier != serverObjectIdentifier || IsEditable(version.State) || content == null)
            {
                return false;
            }

            lock (this.repository.DistributedVersions)
            {
                this.repository.DistributedVersions.RemoveAll(v => v.VersionIdentifier == versionIdentifier);
                this.repository.DistributedVersions.Add(new SharedDistributedVersion
                {
                    ServerObjectIdentifier = serverObjectIdentifier,
                    VersionIdentifier = versionIdentifier,
                    OriginVersionNumber = version.VersionNumber,
                    Comment = comment,
                    When = DateTime.UtcNow,
                });
            }

            lock (this.repository.DistributionPackages)
            {
                this.repository.DistributionPackages[versionIdentifier] = content;
            }

            return true;
        }
    }
}
