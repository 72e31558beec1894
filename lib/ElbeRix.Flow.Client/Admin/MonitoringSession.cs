using System;
using System.Collections.Generic;
using System.Linq;
using ElbeRix.Flow.Communication.DC.ExtendedQuery;
using ElbeRix.Flow.Communication.DC.Monitoring;

namespace ElbeRix.Flow.Client.Admin
{

    /// <summary>
    /// What runs on the server: open tasks, monitored applications and their runs, open sessions.
    /// </summary>
    public class MonitoringSession
    {
        private readonly FlowServerRepository repository;

        public MonitoringSession(FlowServerRepository repository)
        {
            this.repository = repository;
        }

        public SharedExtendedQueryResponse<SharedMonitoringTask> GetPagedTasks(SharedMonitoringTasksRequest request)
        {
            return Page(this.Tasks(), request.PageNumber, request.PageSize);
        }

        /// <summary>
        /// The task waiting at the hand-over, or null.
        /// </summary>
        public SharedMonitoringTaskDetails GetTaskDetails(Guid handoverIdentity, string languageCode)
        {
            var task = this.Tasks().FirstOrDefault(t => t.HandoverIdentity == handoverIdentity);
            return task == null ? null : new SharedMonitoringTaskDetails { Task = task, LanguageCode = languageCode };
        }

        public List<SharedConcurrentSession> GetConcurrentSessions()
        {
            lock (this.repository.ConcurrentSessions)
            {
                return this.repository.ConcurrentSessions.ToList();
            }
        }

        /// <summary>
        /// A task can be pegged to an active user the server knows.
        /// </summary>
        public bool IsUserAllowedForTask(Guid handoverIdentity, string login)
        {
            lock (this.repository.UserProfiles)
            {
                return this.Tasks().Any(t => t.HandoverIdentity == handoverIdentity)
                    && this.repository.UserProfiles.Any(u => u.Active && string.Equals(u.Login, login, StringComparison.OrdinalIgnoreCase));
            }
        }

        public void ReassignTask(Guid handoverIdentity, string login)
        {
            var task = this.Tasks().FirstOrDefault(t => t.HandoverIdentity == handoverIdentity);
            if (task != null)
            {
                task.PeggedName = login;
            }
        }

        public void RemoveTask(Guid handoverIdentity, Guid processIdentity)
        {
            lock (this.repository.MonitoringTasks)
            {
                this.repository.MonitoringTasks.RemoveAll(t => t.HandoverIdentity == handoverIdentity && t.ProcessIdentity == processIdentity);
            }
        }

        public IEnumerable<SharedMonitoringApplication> GetMonitoringApplications(string languageCode)
        {
            lock (this.repository.MonitoringApplications)
            {
                return this.repository.MonitoringApplications.ToList();
            }
        }

        /// <summary>
        /// One page of the application's runs whose text fields contain the filter, sorted by the
        /// first sort field.
        /// </summary>
        public SharedExtendedQueryResponse<SharedMonitoringApplicationInstance> GetMonitoringApplicationInstances(SharedMonitoredApplicationInstancesRequest request)
        {
            List<SharedMonitoringApplicationInstance> instances;
            lock (this.repository.MonitoringApplicationInstances)
            {
                instances = this.repository.MonitoringApplicationInstances.Where(i => i.ApplicationIdentifier == request.ApplicationIdentity).ToList();
            }

            if (!string.IsNullOrEmpty(request.StringFieldsFilter))
            {
                instances = instances.Where(i => i.Fields.Values.Any(v => v != null && v.IndexOf(request.StringFieldsFilter, StringComparison.OrdinalIgnoreCase) >= 0)).ToList();
            }

            var order = request.OrderByFields?.FirstOrDefault();
            if (order != null)
            {
                Func<SharedMonitoringApplicationInstance, string> key = i => { string v; return i.Fields.TryGetValue(order.Name, out v) ? v : null; };
                instances = (order.Asc ? instances.OrderBy(key, StringComparer.Ordinal) : instances.OrderByDescending(key, StringComparer.Ordinal)).ToList();
            }

            return Page(instances, request.PageNumber, request.PageSize);
        }

        private List<SharedMonitoringTask> Tasks()
        {
            lock (this.repository.MonitoringTasks)
            {
                return this.repository.MonitoringTasks.ToList();
            }
        }

        /// <summary>
        /// Pages count from 1; a page size below 1 gives everything.
        /// </summary>
        private static SharedExtendedQueryResponse<T> Page<T>(List<T> items, int pageNumber, int pageSize)
        {
            var page = pageSize < 1 ? items : items.Skip(Math.Max(0, pageNumber - 1) * pageSize).Take(pageSize).ToList();
            return new SharedExtendedQueryResponse<T> { Items = page.ToList(), TotalCount = items.Count };
        }
    }
}
