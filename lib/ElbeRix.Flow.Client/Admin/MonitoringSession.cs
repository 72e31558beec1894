/*
 * Answers monitoring queries from the repository's task, application, run, session and user lists.
 * Every read locks the list it reads and works on a copy, so filtering, sorting and paging run
 * outside the locks. The copies share their element objects with the repository, so ReassignTask
 * changes the stored task itself. Both paged queries filter case-insensitively on text, sort by
 * text with ordinal comparison, and pass the result through Page.
 */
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
            var tasks = this.Tasks();
            // A null or empty filter skips filtering. Otherwise a task matches when any of its
            // four text fields matches. With StrictFilter the whole value must equal the filter,
            // ignoring case. Without it the filter only has to occur inside the value, so a value
            // "Pending" matches "pend" only in non-strict mode.
            var filter = request.StringFieldsFilter;
            if (!string.IsNullOrEmpty(filter))
            {
                tasks = tasks.Where(t => TaskFields(t).Any(v => v != null && (request.StrictFilter
                    ? string.Equals(v, filter, StringComparison.OrdinalIgnoreCase)
                    : v.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0))).ToList();
            }

            IOrderedEnumerable<SharedMonitoringTask> ordered = null;
            // Each sort field after the first becomes a ThenBy on the previous ordering, so
            // earlier fields decide and later ones break ties. Keys are text compared ordinally,
            // so 10 sorts before 9. A name that is no property gives null keys, which sort first
            // when ascending. Each lambda captures its own order, since foreach declares a fresh
            // variable per iteration.
            foreach (var order in request.OrderByFields ?? new List<SharedOrderByField>())
            {
                Func<SharedMonitoringTask, string> key = t => TaskField(t, order.Name);
                ordered = ordered == null
                    ? (order.Asc ? tasks.OrderBy(key, StringComparer.Ordinal) : tasks.OrderByDescending(key, StringComparer.Ordinal))
                    : (order.Asc ? ordered.ThenBy(key, StringComparer.Ordinal) : ordered.ThenByDescending(key, StringComparer.Ordinal));
            }

            // With no sort fields, ordered stays null and the filtered tasks keep repository
            // order.
            return Page(ordered?.ToList() ?? tasks, request.PageNumber, request.PageSize);
        }

        private static IEnumerable<string> TaskFields(SharedMonitoringTask task)
        {
            // Guid and enum fields are matched in their ToString text.
            return new[] { task.PeggedName, task.ProcessIdentity.ToString(), task.HandoverIdentity.ToString(), task.Status.ToString() };
        }

        /// <summary>
        /// The task's value of the field a sort names, by property name; null for an unknown name.
        /// </summary>
        private static string TaskField(SharedMonitoringTask task, string name)
        {
            // Looks up a public instance property by exact, case-sensitive name. A null name
            // becomes the empty string, which matches no property.
            return typeof(SharedMonitoringTask).GetProperty(name ?? string.Empty)?.GetValue(task)?.ToString();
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
            // The UserProfiles lock is held while Tasks() takes the MonitoringTasks lock, so the
            // two locks nest in that order. The task check only confirms that the hand-over
            // exists, and the login comparison ignores case.
            lock (this.repository.UserProfiles)
            {
                return this.Tasks().Any(t => t.HandoverIdentity == handoverIdentity)
                    && this.repository.UserProfiles.Any(u => u.Active && string.Equals(u.Login, login, StringComparison.OrdinalIgnoreCase));
            }
        }

        public void ReassignTask(Guid handoverIdentity, string login)
        {
            // The copy holds the repository's own task objects, so setting PeggedName changes the
            // stored task. An unknown hand-over is ignored without error.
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
                // A task is removed only when both identities match; with no match the list stays
                // unchanged.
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
                // Only runs of the requested application are copied under the lock; filtering and
                // sorting then work on this copy.
                instances = this.repository.MonitoringApplicationInstances.Where(i => i.ApplicationIdentifier == request.ApplicationIdentity).ToList();
            }

            if (!string.IsNullOrEmpty(request.StringFieldsFilter))
            {
                // This filter is always a case-insensitive substring match with no strict mode. It
                // checks every public property value and the instance identifier, and null values
                // never match.
                instances = instances.Where(i => i.PublicProperties.Values.Concat(new[] { i.InstanceIdenfier }).Any(v => v != null && v.IndexOf(request.StringFieldsFilter, StringComparison.OrdinalIgnoreCase) >= 0)).ToList();
            }

            // Only the first sort field is used; any further fields are ignored.
            var order = request.OrderByFields?.FirstOrDefault();
            if (order != null)
            {
                Func<SharedMonitoringApplicationInstance, string> key = i => InstanceField(i, order.Name);
                instances = (order.Asc ? instances.OrderBy(key, StringComparer.Ordinal) : instances.OrderByDescending(key, StringComparer.Ordinal)).ToList();
            }

            return Page(instances, request.PageNumber, request.PageSize);
        }

        /// <summary>
        /// The run's value of a sort field: "__id", "__startTime" and "__endTime" name the process
        /// id and the times (sortable text), any other name a public property.
        /// </summary>
        private static string InstanceField(SharedMonitoringApplicationInstance instance, string name)
        {
            switch (name)
            {
                case "__id":
                    return instance.InstanceIdenfier;
                case "__startTime":
                    // The round-trip "o" format writes the year first with fixed-width parts, so
                    // ordinal text order follows time order for times of the same kind.
                    return instance.StartTime.ToString("o");
                case "__endTime":
                    // A run with no end time gives a null key, which sorts first when ascending.
                    return instance.EndTimeOrNull?.ToString("o");
                default:
                    string v;
                    // A null name, or a name the run has no public property for, gives null.
                    return name != null && instance.PublicProperties.TryGetValue(name, out v) ? v : null;
            }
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
            // Example: 25 items, page size 10, page 3 skips 20 and returns 5. A page of 0 or below
            // is treated as page 1. A page size of 0 or below returns every item as one page.
            var page = pageSize < 1 ? items : items.Skip(Math.Max(0, pageNumber - 1) * pageSize).Take(pageSize).ToList();
            // TotalCount is the filtered count before paging. PageCount rounds up: (25 + 9) / 10 =
            // 3. With a positive page size and no items, PageCount is 0 while PageNumber is still
            // at least 1.
            return new SharedExtendedQueryResponse<T>
            {
                QueryResult = page.ToList(),
                TotalCount = items.Count,
                PageNumber = pageSize < 1 ? 1 : Math.Max(1, pageNumber),
                PageCount = pageSize < 1 ? 1 : (items.Count + pageSize - 1) / pageSize,
            };
        }
    }
}
