using System;
using System.Collections.Generic;
using System.Linq;
using ElbeRix.Flow.Communication.DC.Administration;

namespace ElbeRix.Flow.Client.Admin
{
    /// <summary>
    /// Users, role trees and help requests, as the monitoring views read and handle them.
    /// </summary>
    public partial class BasicAdminSession
    {
        public IEnumerable<SharedUserProfile> GetUserProfiles()
        {
            lock (this.repository.UserProfiles)
            {
                return this.repository.UserProfiles.ToList();
            }
        }

        /// <summary>
        /// The environment's role trees and those of every application package.
        /// </summary>
        public IEnumerable<SharedRoleTree> GetRoleTrees()
        {
            var packageTrees = new ApplicationPackageConfigurationSession(this.repository);
            packageTrees.ReloadApplicationPackageConfigurations(true);
            return this.GetEnvironmentRoleTrees().Concat(packageTrees.GetApplicationPackageRoleTrees().SelectMany(p => p.SharedRoleTrees)).ToList();
        }

        public List<SharedHelpRequest> GetHelpRequests()
        {
            lock (this.repository.HelpRequests)
            {
                return this.repository.HelpRequests.ToList();
            }
        }

        /// <summary>
        /// Stores the request (a request without an id gets one).
        /// </summary>
        public bool? SaveHelpRequest(SharedHelpRequest helpRequest)
        {
            if (helpRequest == null)
            {
                return false;
            }

            if (string.IsNullOrEmpty(helpRequest.Id))
            {
                helpRequest.Id = Guid.NewGuid().ToString("N");
            }

            lock (this.repository.HelpRequests)
            {
                this.repository.HelpRequests.RemoveAll(r => r.Id == helpRequest.Id);
                this.repository.HelpRequests.Add(helpRequest);
            }

            return true;
        }

        /// <summary>
        /// Null when the server holds no such request.
        /// </summary>
        public bool? DeleteHelpRequest(SharedHelpRequest helpRequest)
        {
            lock (this.repository.HelpRequests)
            {
                return this.repository.HelpRequests.RemoveAll(r => r.Id == helpRequest.Id) > 0 ? true : (bool?)null;
            }
        }

        /// <summary>
        /// The request is handed back to the user who asked: it is sent back.
        /// </summary>
        public bool? TakeOverHelpRequest(SharedHelpRequest helpRequest)
        {
            return this.SetStatus(helpRequest, SharedHelpRequestStatus.SendBack);
        }

        public bool? SetHelpRequestInProgress(SharedHelpRequest helpRequest)
        {
            return this.SetStatus(helpRequest, SharedHelpRequestStatus.InProgress);
        }

        private bool? SetStatus(SharedHelpRequest helpRequest, SharedHelpRequestStatus status)
        {
            lock (this.repository.HelpRequests)
            {
                var stored = this.repository.HelpRequests.FirstOrDefault(r => r.Id == helpRequest.Id);
                if (stored == null)
                {
                    return null;
                }

                stored.Status = status;
                helpRequest.Status = status;
                return true;
            }
        }
    }
}
