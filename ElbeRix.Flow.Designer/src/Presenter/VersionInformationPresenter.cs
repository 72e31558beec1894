/*
 * Answers yes/no questions about a workflow version by its version Guid, each on a Task.Run
 * background task against the admin session. Every check first resolves the owning server object
 * from the version identifier. A lookup that returns null at any step yields false rather than an
 * exception.
 */
using ElbeRix.Flow.Client.Admin;
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;
using ElbeRix.Flow.Designer.Presenter.Interfaces;
using System;
using System.Threading.Tasks;

namespace ElbeRix.Flow.Designer.Presenter
{
    public class VersionInformationPresenter : IVersionInformationPresenter
    {
        private readonly AdminSession adminSession;

        public VersionInformationPresenter(AdminSession adminSession)
        {
            this.adminSession = adminSession;
        }

        public Task<bool> IsVersionAvailableAsync(Guid versionIdentifier)
        {
            return Task.Run(() =>
            {
                var serverVersion = GetVersionOrNull(versionIdentifier);
                return serverVersion != null;
            });
        }

        /// <summary>
        /// Looks up the owning object's latest version and compares its identifier with the one
        /// given. The result is false if either the object or its latest version is missing.
        /// </summary>
        public Task<bool> IsLatestVersionAsync(Guid versionIdentifier)
        {
            return Task.Run(() =>
            {
                var serverObject = adminSession.WorkflowAdminSession.GetServerObjectFromVersionIdentifier(versionIdentifier, false);

                if (serverObject == null)
                    return false;

                var latestVersion = adminSession.WorkflowAdminSession.GetLatestVersionOrNull(serverObject.Identifier);
                return latestVersion != null && latestVersion.VersionIdentifier == versionIdentifier;
            });
        }

        public Task<bool> IsCommittedVersionAsync(Guid versionIdentifier)
        {
            return Task.Run(() =>
            {
                var serverVersion = GetVersionOrNull(versionIdentifier);

                // Locked versions count as committed here too; any other state, or a missing
                // version, gives false.
                return serverVersion != null && (serverVersion.State == ServerObjectVersionState.Committed ||
                                                serverVersion.State == ServerObjectVersionState.Locked);
            });
        }

        /// <summary>
        /// The shared two-step lookup: first the object, then the version within that object. It
        /// returns null if either step finds nothing.
        /// </summary>
        private SharedFlowServerObjectVersion GetVersionOrNull(Guid versionIdentifier)
        {
            var serverObject = adminSession.WorkflowAdminSession.GetServerObjectFromVersionIdentifier(versionIdentifier, false);

            if (serverObject == null)
                return null;

            return adminSession.WorkflowAdminSession.GetServerVersionFromObject(serverObject, versionIdentifier, false);
        }
    }
}
