/*
 * Runs the designer's application-monitor queries against one admin session. The application list
 * and the paged instance queries run on the thread pool through Task.Run and come back as tasks.
 * The latest-version lookup runs on the calling thread. The session passed to the constructor
 * serves every call and is handed on to each sub-task presenter.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ElbeRix.Flow.Client.Admin;
using ElbeRix.Flow.Communication.DC.ExtendedQuery;
using ElbeRix.Flow.Communication.DC.Monitoring;

namespace ElbeRix.Flow.Designer.Presenter
{
    public class MonitorApplicationPresenter
    {
        /// <summary>
        /// Session given at construction. Every method reaches the server through its
        /// MonitoringSession or WorkflowAdminSession, and subtask() passes this same instance on.
        /// </summary>
        readonly AdminSession adminSession;
        public MonitorApplicationPresenter(AdminSession adminSession)
        {
            this.adminSession = adminSession;
        }

        public Task<IEnumerable<SharedMonitoringApplication>> GetApplications(string languageCode)
        {
            // Task.Run moves the server call off the caller's thread, and the awaited result is
            // whatever enumerable the session returns.
            return Task.Run(() =>
                                {
                                    return adminSession.MonitoringSession.GetMonitoringApplications(languageCode);
                                }
                );

        }
        public Task<SharedExtendedQueryResponse<SharedMonitoringApplicationInstance>> GetApplicationInstances(Guid applicationIdentifier, string languageCode, string filterText, string sortBy, bool ascend, int pageNumber = 1, int pageSize = 20)
        {
            // An empty sort field falls back to instance start time, but null is not caught and
            // goes through as the order-by name. For example, GetApplicationInstances(id, "en",
            // "", "", true) orders by "__startTime" ascending, on page 1 with 20 rows per page.
            if (sortBy == "")
                sortBy = "__startTime";

            return Task.Run(() =>
                                {
                                    // The request carries exactly one order-by field. filterText
                                    // is placed in StringFieldsFilter as it stands, and pageNumber
                                    // and pageSize default to 1 and 20.
                                    return adminSession.MonitoringSession.GetMonitoringApplicationInstances(new SharedMonitoredApplicationInstancesRequest()
                                                                                                                {
                                                                                                                    ApplicationIdentity = applicationIdentifier,
                                                                                                                    PageNumber = pageNumber,
                                                                                                                    PageSize = pageSize,
                                                                                                                    LanguageCode = languageCode,
                                                                                                                    StringFieldsFilter = filterText,
                                                                                                                    OrderByFields =
                                                                                                                        new List<SharedOrderByField>() { new SharedOrderByField() { Name = sortBy, Asc = ascend } }

                                                                                                                });
                                }
                );
        }

        /// <summary>
        /// Each call creates a new SubTaskPresenter that shares this presenter's session rather
        /// than opening its own.
        /// </summary>
        public SubTaskPresenter subtask()
        {
            return new SubTaskPresenter(adminSession);
        }

    /// <summary>
    /// Unlike the other queries here, this one is not wrapped in Task.Run, so it runs on the
    /// calling thread and returns only the VersionIdentifier of the result.
    /// </summary>
    public Guid GetLatestVersion(Guid appID)
    {
        return adminSession.WorkflowAdminSession.GetLatestVersionOrNull(appID).VersionIdentifier;
    }

    }
}
