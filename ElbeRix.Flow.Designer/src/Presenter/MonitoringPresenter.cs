/*
 * Exposes the designer's task-monitoring and help-request operations as awaitable tasks. Each
 * public method is a thin Task.Run wrapper around one call on the inherited AdminSession's
 * MonitoringSession or BasicAdminSession. Null replies from the user-profile and role-tree calls
 * become empty sequences, and null replies from the save, delete, take-over and in-progress
 * help-request calls become false, so callers can use the results without null checks. The
 * inherited hook for opening object versions throws instead of opening anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ElbeRix.Flow.Client.Admin;
using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Flow.Communication.DC.ExtendedQuery;
using ElbeRix.Flow.Communication.DC.Monitoring;
using ElbeRix.Framework;

namespace ElbeRix.Flow.Designer.Presenter
{

    public class MonitoringPresenter : CoreOperationBasePresenter
    {
        public MonitoringPresenter(AdminSession session) : base(session)
        {
        }

        /// <summary>
        /// The request object is passed through unchanged, so paging, filtering and sorting are
        /// whatever the caller set on it.
        /// </summary>
        public Task<SharedExtendedQueryResponse<SharedMonitoringTask>> GetPagedTasks(SharedMonitoringTasksRequest tasksRequest)
        {
            return Task.Run(() => AdminSession.MonitoringSession.GetPagedTasks(tasksRequest));
        }

        public Task<SharedMonitoringTaskDetails> GetTaskDetails(Guid handoverIdentity, string languageCode)
        {
            return Task.Run(() => AdminSession.MonitoringSession.GetTaskDetails(handoverIdentity, languageCode));
        }

        public Task<List<SharedConcurrentSession>> GetConcurrentSessions()
        {
            return Task.Run(() => AdminSession.MonitoringSession.GetConcurrentSessions());
        }
        /// <summary>
        /// Takes the same handover id and user name as ReassignTask and returns the server's yes or
        /// no for that pair.
        /// </summary>
        public Task<bool> IsUserAllowedForTask(Guid handoverIdentitny, string newPeggedName)
        {
            return Task.Run(() => AdminSession.MonitoringSession.IsUserAllowedForTask(handoverIdentitny, newPeggedName));
        }

        /// <summary>
        /// Returns a non-generic Task, so any exception thrown by the session surfaces only when
        /// the task is awaited or observed.
        /// </summary>
        public Task ReassignTask(Guid handoverIdentitny, string newPeggedName)
        {
            return Task.Run(() => AdminSession.MonitoringSession.ReassignTask(handoverIdentitny, newPeggedName));
        }

        /// <summary>
        /// Both the handover id and processId are handed to the session as given, and neither is
        /// checked here.
        /// </summary>
        public Task RemoveTask(Guid handoverIdentity, Guid processId)
        {
            return Task.Run(() => AdminSession.MonitoringSession.RemoveTask(handoverIdentity, processId));
        }

        public Task<IEnumerable<SharedUserProfile>> GetUserProfilesAsync()
        {
            // The ?? turns a null list from the server into an empty sequence, so the result can
            // be enumerated directly. GetRoleTreesAsync below does the same.
            return Task.Run(() => AdminSession.BasicAdminSession.GetUserProfiles() ?? Enumerable.Empty<SharedUserProfile>());
        }

        public Task<IEnumerable<SharedRoleTree>> GetRoleTreesAsync()
        {
            return Task.Run(() => AdminSession.BasicAdminSession.GetRoleTrees() ?? Enumerable.Empty<SharedRoleTree>());
        }

        /// <summary>
        /// This presenter does not support opening object versions, so reaching this override
        /// raises ProgrammerSanityException instead of loading anything.
        /// </summary>
        protected override void PerformOpenObjectVersion(Guid objectIdentifier, Guid versionIdentifier, string name, int versionNumber, Task<string> dataLoadTask)
        {
            throw new ProgrammerSanityException("Morten said this would't be calld.");
        }

        public Task<List<SharedHelpRequest>> GetHelpRequests()
        {
            // No null mapping is applied here, so a null list from the session reaches the caller
            // as null.
            return Task.Run(() => AdminSession.BasicAdminSession.GetHelpRequests());
        }

        public Task<bool> SaveHelpRequestAsync(SharedHelpRequest configuration)
        {
            // SaveHelpRequest returns a nullable bool, and ?? false treats a null reply as
            // failure. The delete, take-over and in-progress calls below map null replies the same
            // way.
            return Task.Run(() => AdminSession.BasicAdminSession.SaveHelpRequest(configuration) ?? false);
        }

        public Task<bool> DeleteHelpRequestAsync(SharedHelpRequest helpRequest)
        {
            return Task.Run(() => AdminSession.BasicAdminSession.DeleteHelpRequest(helpRequest) ?? false);
        }

        public Task<bool> TakeOverHelpRequest(SharedHelpRequest helpRequest)
        {
            return Task.Run(() => AdminSession.BasicAdminSession.TakeOverHelpRequest(helpRequest) ?? false);
        }

        public Task<bool> SetHelpRequestInProgressAsync(SharedHelpRequest helpRequest)
        {
            return Task.Run(() => AdminSession.BasicAdminSession.SetHelpRequestInProgress(helpRequest) ?? false);
        }
    }
}
