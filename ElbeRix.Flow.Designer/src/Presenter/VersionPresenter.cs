/*
 * Presents the version history of one workflow object as a tree. It reads the object's versions
 * from the admin session and sorts them into date groups: Future, Today, Yesterday, the current
 * month, earlier months of this year, then whole years. It turns them into a flat list of group
 * headers, version rows and "based on" break rows, which FlowObjectVersionModel holds and the view
 * draws. The async methods run on the thread pool and share currentObjectIdentifier, model and
 * versionNodes. OnLoadAsync or LoadVersionsAsync creates the model; the unload and silent-load
 * methods use it without a null check. Opening a row raises OnOpenObjectVersion, and subscription
 * Create messages mark rows as shared.
 */
using Aga.Controls.Tree;
using ElbeRix.Flow.Communication.DC.Extensions;
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;
using ElbeRix.Flow.Communication.DC.WorkflowSubscription;
using ElbeRix.Flow.Designer.MessagePassing;
using ElbeRix.Flow.Designer.Model;
using ElbeRix.Flow.Designer.Model.Nodes;
using ElbeRix.Flow.Designer.Presenter.Helpers;
using ElbeRix.Flow.Designer.Presenter.Interfaces;
using ElbeRix.Flow.Client.Admin;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace ElbeRix.Flow.Designer.Presenter
{
    public class VersionPresenter : IMessageListener<SharedDistributedVersion>
    {
        /// <summary>
        /// One date bucket in the timeline. Start is the newer bound and End the older one.
        /// </summary>
        public class VersionGroupMapping
        {
            public DateTime Start { get; set; }
            public DateTime End { get; set; }
            public string DisplayString { get; set; }

            /// <summary>
            /// Compares calendar days only over the half-open range [End, Start). For example,
            /// Start 16 Mar and End 15 Mar contains any time on 15 Mar but nothing on 16 Mar.
            /// </summary>
            public bool ContainsDate(DateTime date)
            {
                return date.Date < Start.Date && date.Date >= End.Date;
            }
        }

        private readonly IVersionView view;
        private readonly IAdminSession adminSession;

        private FlowObjectVersionModel model;

        public event Action<OpenObjectEventArgs> OnOpenObjectVersion;

        /// <summary>
        /// Starts as Guid.Empty and is replaced by LoadVersions whenever a different identifier is
        /// passed in.
        /// </summary>
        private Guid currentObjectIdentifier;
        /// <summary>
        /// Reset to false on every object change. LoadVersions passes its negation to GetVersions
        /// as the request to fetch the full version list.
        /// </summary>
        private bool loadedAllVersions;
        private IList<Node> versionNodes;

        /// <summary>
        /// Subscribes at construction, so MessageReceived can be called as soon as the handler
        /// publishes.
        /// </summary>
        public VersionPresenter(IVersionView view, IAdminSession session, IMessageHandler<SharedDistributedVersion> messageHandler)
        {
            adminSession = session;
            this.view = view;

            messageHandler.Subscribe(this);
            versionNodes = new List<Node>();
            loadedAllVersions = false;
        }

        public Task OnLoadAsync()
        {
            return Task.Run(() =>
            {
                // Keeps only date groups that contain at least one Committed or Started version.
                model = new FlowObjectVersionModel(LoadVersions(currentObjectIdentifier, false, true), adminSession);
                adminSession.WorkflowAdminSession.ReloadServerObjects(false);
                view.BindTree(model);
            });
        }

        public Task<bool> TryOpenVersionAsync(Node node, bool allowAcquiredVersion)
        {
            return Task.Run(() =>
            {
                // Abandoned versions open only when the caller allows it. The XML is fetched in a
                // separate task that is handed, still running, to the event, so subscribers await
                // the data themselves. The event is raised on a thread-pool thread.
                if (node.IsLeaf && node is FlowVersionNode flowNode)
                {
                    if (flowNode.IsAbandon && !allowAcquiredVersion) return false;

                    string objectName = adminSession.WorkflowAdminSession.GetWorkflowName(flowNode.ObjectIdentifier);

                    SharedFlowServerObjectVersion version = adminSession.WorkflowAdminSession.GetServerVersion(flowNode.VersionIdentifier);

                    if (version != null)
                    {
                        Task<string> serializedXml = Task.Run(() => adminSession.WorkflowAdminSession.GetWorkflowData(version, false));

                        OnOpenObjectVersion?.Invoke(new OpenObjectEventArgs(flowNode.ObjectIdentifier, flowNode.VersionIdentifier, objectName, flowNode.VersionNumber, serializedXml, false));
                    }

                    return version != null;
                }
                else if (node is LoadMoreNode)
                {
                    versionNodes = LoadVersions(currentObjectIdentifier, false, false);
                    model.ReloadVersions(versionNodes);
                }

                return false;
            });
        }

        public Task SilentReloadCurrentObjectAsync()
        {
            return Task.Run(() =>
            {
                // Does nothing until a model exists.
                if (model == null) return;

                versionNodes = LoadVersions(currentObjectIdentifier, true, false);
                model.ReloadVersions(versionNodes);
                UpdateViewMessage();
                view.Redraw();
            });
        }

        public Task LoadVersionsAsync(Guid objectIdentifier)
        {
            return Task.Run(() =>
            {
                // On the first call the model is built from this load, and the versions are then
                // loaded a second time for the reload below.
                if (model == null)
                    model = new FlowObjectVersionModel(LoadVersions(objectIdentifier, false, false), adminSession);

                if (objectIdentifier == Guid.Empty) return;

                model.ReloadVersions(LoadVersions(objectIdentifier, false, false));
                UpdateViewMessage();
            });
        }

        /// <summary>
        /// Builds the flat row list in display order: a header per date group, one FlowVersionNode
        /// per version, and a break row after any version that is not based on the version listed
        /// below it. Returns an empty list when no object has been chosen and none is given.
        /// </summary>
        public IList<Node> LoadVersions(Guid newObjectIdentifier, bool silent, bool onlyCommited)
        {
            List<Node> newVersionNodes = new List<Node>();

            if (currentObjectIdentifier == Guid.Empty && newObjectIdentifier == Guid.Empty ) return newVersionNodes;

            // Switching objects clears loadedAllVersions, so the next GetVersions call may fetch
            // the full history again.
            if (currentObjectIdentifier != newObjectIdentifier)
            {
                loadedAllVersions = false;
                currentObjectIdentifier = newObjectIdentifier;
            }

            adminSession.WorkflowAdminSession.ReloadServerObjects(silent);

            List<SharedFlowServerObjectVersion> serverVersions = GetVersions(silent, !loadedAllVersions, currentObjectIdentifier);

            Dictionary<VersionGroupMapping, List<SharedFlowServerObjectVersion>> groupVersions = GetGroupMappings(serverVersions);

            Node previousNode = null;

            foreach (KeyValuePair<VersionGroupMapping, List<SharedFlowServerObjectVersion>> mappedVersion in groupVersions)
            {
                // A group with any Committed or Started version is kept whole, including its other
                // versions.
                if (onlyCommited &&
                    !mappedVersion.Value.Any(x => x.State == ServerObjectVersionState.Committed || x.State == ServerObjectVersionState.Started)) continue;

                // The header draws a connecting line only when the row above is a version row not
                // marked as bottom.
                bool showTopLine = previousNode != null && !(previousNode is TimeLineBreakRow) && previousNode is FlowVersionNode && !((FlowVersionNode)previousNode).IsBottom;

                TimeLineGroupHeader timeLineGroupHeader = new TimeLineGroupHeader(mappedVersion.Key.DisplayString, showTopLine);
                newVersionNodes.Add(timeLineGroupHeader);
                previousNode = timeLineGroupHeader;

                for (int i = 0; i < mappedVersion.Value.Count; i++)
                {
                    SharedFlowServerObjectVersion version = mappedVersion.Value[i];

                    Node timelineBreakNode = GetTimelineBreakNode(version, serverVersions);
                    // A break row ends one sub-group, so the row after it starts a new one; a
                    // version followed by a break ends its sub-group.
                    bool isFirstInSubGroup = i == 0 || previousNode is TimeLineBreakRow;
                    bool isLastInSubGroup = (i + 1) == mappedVersion.Value.Count || timelineBreakNode != null;
                    // Matches the check-in user against the session login, ignoring case under the
                    // current culture.
                    bool isCreatedByMe = version.CheckInUser.Equals(adminSession.FlowSession.Login, StringComparison.CurrentCultureIgnoreCase);

                    // The group's Start date is the reference for the relative date text.
                    string versionText = GetVersionText(version, GetRelativeDateString(version.CheckInTimeLocal(), mappedVersion.Key.Start, serverVersions), isCreatedByMe);
                    bool isSharedVersion = IsSharedVersion(version, silent);
                    bool isLatestSharedVersion = false;
                    // IsLatestSharedVersion is only called once IsSharedVersion has found a match,
                    // so its Max never runs over an empty set in that case.
                    if (isSharedVersion)
                        isLatestSharedVersion = IsLatestSharedVersion(version, silent);

                    FlowVersionNode versionNode = new FlowVersionNode(versionText, version, isFirstInSubGroup, isLastInSubGroup,
                        isCreatedByMe, isSharedVersion, isLatestSharedVersion);
                    newVersionNodes.Add(versionNode);
                    previousNode = versionNode;

                    if (timelineBreakNode != null)
                    {
                        newVersionNodes.Add(timelineBreakNode);
                        previousNode = timelineBreakNode;
                    }
                }
            }

            return newVersionNodes;
        }

        /// <summary>
        /// True when any distributed version of the same server object has this version's
        /// identifier.
        /// </summary>
        private bool IsSharedVersion(SharedFlowServerObjectVersion version, bool silent)
        {
            bool isSharedVersion = false;
            foreach (SharedDistributedVersion sdv in adminSession.LocalSubscriptionSession
                         .GetDistributedVersions(version.ServerObjectIdentifier, silent))
            {
                if (sdv.VersionIdentifier != version.VersionIdentifier)
                    continue;

                isSharedVersion = true;
                break;
            }

            return isSharedVersion;
        }

        /// <summary>
        /// A version counts as latest shared when its number equals the highest OriginVersionNumber
        /// among the object's distributed versions.
        /// </summary>
        private bool IsLatestSharedVersion(SharedFlowServerObjectVersion version, bool silent)
        {
            bool isLatestSharedVersion = false;

            int originVersionNumber = adminSession.LocalSubscriptionSession
                .GetDistributedVersions(version.ServerObjectIdentifier, silent)
                .Max(x => x.OriginVersionNumber);

            if (version.VersionNumber == originVersionNumber)
                isLatestSharedVersion = true;
            return isLatestSharedVersion;
        }

        /// <summary>
        /// Example: a Local version by the current user checked in at 9:05 gives "* Me, 9:05". A
        /// committed version 3 gives "Me, 10 Mar, 9:05 (ver 3)". Numbers of 0 or less are left out.
        /// </summary>
        private static string GetVersionText(SharedFlowServerObjectVersion version, string dateString, bool isCreatedByMe)
        {
            string text = $"{(isCreatedByMe ? "Me" : version.CheckInUser)}, {dateString}";

            text = version.State == ServerObjectVersionState.Local ? $"* {text}" : text;

            if (version.VersionNumber > 0)
            {
                text += $" (ver {version.VersionNumber})";
            }

            return text;
        }

        public Task UnloadVersionsAsync()
        {
            // Needs the model to exist already.
            return Task.Run(() =>
            {
                model.ClearNodes();
                view.ShowNoActiveMessage();
            });
        }

        public Task SilentLoadVersionsAsync(Guid objectIdentifier)
        {
            return Task.Run(() =>
            {
                // The identifier is set before LoadVersions runs, so its object-change branch is
                // skipped and loadedAllVersions is kept.
                currentObjectIdentifier = objectIdentifier;
                versionNodes = LoadVersions(currentObjectIdentifier, true, false);
                model.ReloadVersions(versionNodes);
                UpdateViewMessage();
            });
        }

        /// <summary>
        /// Returns an empty list when the object is not among the session's server objects.
        /// Otherwise it asks the server for every version only when more exist than are cached and
        /// loadAllVersions is set.
        /// </summary>
        private List<SharedFlowServerObjectVersion> GetVersions(
            bool silent, bool loadAllVersions, Guid objectIdentifier)
        {
            SharedFlowServerObject serverObject =
                adminSession.WorkflowAdminSession.ServerObjects.FirstOrDefault(x => x.Identifier == objectIdentifier);

            if (serverObject == null) return new List<SharedFlowServerObjectVersion>();

            List<SharedFlowServerObjectVersion> versions;
            if (serverObject.TotalVersionCount > serverObject.Versions.Count && loadAllVersions)
            {
                versions = adminSession.WorkflowAdminSession.GetAllVersions(objectIdentifier, silent);
            }
            else
            {
                versions = serverObject.Versions;
            }

            // Local versions come first in stored order, then all other versions newest first.
            // Union also drops repeated entries.
            return versions.Where(v => v.State == ServerObjectVersionState.Local)
                .Union(versions.Where(v => v.State != ServerObjectVersionState.Local).OrderByDescending(x => x.CheckInTimeLocal()))
                .ToList();
        }

        public string GetWorkflowName(Guid objectIdentifier)
        {
            return adminSession.WorkflowAdminSession.GetWorkflowName(objectIdentifier);
        }

        private void UpdateViewMessage()
        {
            // Shows the "no active" message when the root has no nodes.
            if (model.GetChildren(TreePath.Empty).OfType<Node>().Any())
                view.ClearMessage();
            else
                view.ShowNoActiveMessage();
        }

        public void MessageReceived(SharedDistributedVersion messageObject, MessageChangeType messageChangeType)
        {
            // Only Create is handled; the other change types are ignored.
            switch (messageChangeType)
            {
                case MessageChangeType.Create:
                    model.SetNodeAsShared(messageObject.VersionIdentifier);

                    view.Redraw();
                    break;
            }
        }

        /// <summary>
        /// Returns a break row only when the version names a source version, that source is in the
        /// list, and the next non-abandoned version after it is not that source. The last version
        /// in the list never gets one.
        /// </summary>
        private static Node GetTimelineBreakNode(SharedFlowServerObjectVersion node, List<SharedFlowServerObjectVersion> serverNodes)
        {
            if (node.SourceVersionIdentityOrEmpty == Guid.Empty) return null;

            SharedFlowServerObjectVersion sourceNode = serverNodes.FirstOrDefault(x => x.VersionIdentifier == node.SourceVersionIdentityOrEmpty);

            if (sourceNode == null) return null;

            int nodeIndex = serverNodes.IndexOf(node);
            if ((nodeIndex + 1) >= serverNodes.Count) return null;

            SharedFlowServerObjectVersion nextNode = serverNodes.Skip(nodeIndex + 1).FirstOrDefault(x => x.State != ServerObjectVersionState.Abandoned);
            if (nextNode == null || node.SourceVersionIdentityOrEmpty == nextNode.VersionIdentifier) return null;

            return new TimeLineBreakRow($"Based on version {sourceNode.VersionNumber} by {sourceNode.CheckInUser}, {GetRelativeDateStringComparedToNow(sourceNode.CheckInTimeLocal(), serverNodes)}");
        }

        /// <summary>
        /// Formats against the current clock: another year gives "08 Apr, 2021, 9:00", another day
        /// this year gives "08 Apr, 9:00", and today gives "9:00".
        /// </summary>
        private static string GetRelativeDateStringComparedToNow(DateTime dateTime, List<SharedFlowServerObjectVersion> serverNodes)
        {
            // Counts versions checked in during the same minute. If more than one shares it,
            // seconds are added so that the rows can be told apart, e.g. "9:05:12" and "9:05:47".
            int hourMultiplierCount = serverNodes.Count(v => v.CheckInTimeLocal().Date == dateTime.Date && v.CheckInTimeLocal().Hour == dateTime.Hour && v.CheckInTimeLocal().Minute == dateTime.Minute);

            string hourFormatExt = hourMultiplierCount > 1 ? ":ss" : string.Empty;

            if (dateTime.Year != DateTime.Now.Year)
            {
                // does it belongs to this year? if not time stated in date. e.g 08 Apr, 2021 9:00:00
                return dateTime.ToString("dd MMM, yyyy, H:mm" + hourFormatExt, CultureInfo.InvariantCulture);
            }

            if (dateTime.Date != DateTime.Now.Date)
            {
                return dateTime.ToString("dd MMM, H:mm" + hourFormatExt, CultureInfo.InvariantCulture);
            }

            return dateTime.ToString("H:mm" + hourFormatExt, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// compareDate is the Start of the version's date group. For Future and year groups it
        /// falls in another year, which forces the "dd MMM" form.
        /// </summary>
        private static string GetRelativeDateString(DateTime dateTime, DateTime compareDate, List<SharedFlowServerObjectVersion> serverNodes)
        {
            int hourMultiplierCount = serverNodes.Count(v => v.CheckInTimeLocal().Date == dateTime.Date && v.CheckInTimeLocal().Hour == dateTime.Hour && v.CheckInTimeLocal().Minute == dateTime.Minute);

            string hourFormatExt = hourMultiplierCount > 1 ? ":ss" : string.Empty;

            if (dateTime.Year != compareDate.Year)
            {
                return dateTime.ToString("dd MMM, H:mm" + hourFormatExt, CultureInfo.InvariantCulture);
            }

            // 864000000000 ticks is 24 hours. Times after midnight yesterday show time only: with
            // today 15 Mar, 14 Mar 18:30 is 5.5 hours before midnight and gives "18:30".
            if (DateTime.Today.Subtract(dateTime).Ticks < 864000000000)
            {
                return dateTime.ToString("H:mm" + hourFormatExt, CultureInfo.InvariantCulture);
            }

            // Older dates in month groups differ from the group Start and get the day, e.g. "10
            // Mar, 9:05".
            if (dateTime.Date != compareDate.Date)
            {
                return dateTime.ToString("dd MMM, H:mm" + hourFormatExt, CultureInfo.InvariantCulture);
            }

            return dateTime.ToString("H:mm" + hourFormatExt, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Puts each version into the first date group, from newest to oldest, that contains its
        /// check-in day. The groups reach back to the year of the oldest version.
        /// </summary>
        public static Dictionary<VersionGroupMapping, List<SharedFlowServerObjectVersion>> GetGroupMappings(IReadOnlyCollection<SharedFlowServerObjectVersion> items)
        {
            Dictionary<VersionGroupMapping, List<SharedFlowServerObjectVersion>> groupDays = new Dictionary<VersionGroupMapping, List<SharedFlowServerObjectVersion>>();

            if (items.Count <= 0)
                return groupDays;

            List<VersionGroupMapping> mappings = GetGroupMappings(items.Min(v => v.CheckInTimeLocal())).ToList();

            int key = 0;
            VersionGroupMapping versionGroup = mappings[key];
            foreach (SharedFlowServerObjectVersion item in items)
            {
                // The group cursor only moves forward, so each item must fall in the current group
                // or an older one. Items therefore need to arrive with later check-ins first.
                while (!versionGroup.ContainsDate(item.CheckInTimeLocal()))
                {
                    versionGroup = mappings[++key];
                }

                if (groupDays.ContainsKey(versionGroup))
                {
                    groupDays[versionGroup].Add(item);
                }
                else
                {
                    groupDays.Add(versionGroup, new List<SharedFlowServerObjectVersion> { item });
                }
            }

            return groupDays;
        }

        /// <summary>
        /// Produces groups from the future back to endDate's year. Example with today 15 Mar:
        /// Future from 16 Mar, Today 15 Mar, Yesterday 14 Mar, "March" 1 to 13 Mar, "February",
        /// "January", then one group per earlier year down to endDate's year.
        /// </summary>
        public static IEnumerable<VersionGroupMapping> GetGroupMappings(DateTime endDate)
        {
            DateTime latest = DateTime.Today.AddDays(1);

            yield return new VersionGroupMapping { DisplayString = "Future", Start = DateTime.MaxValue, End = latest };
            yield return new VersionGroupMapping { DisplayString = "Today", Start = latest, End = latest.AddDays(-1) };
            latest = latest.AddDays(-1);

            yield return new VersionGroupMapping { DisplayString = "Yesterday", Start = latest, End = latest.AddDays(-1) };
            latest = latest.AddDays(-1);

            // Named after yesterday's month. It covers that month's first day up to the day before
            // yesterday.
            yield return new VersionGroupMapping { DisplayString = latest.ToString("MMMM", CultureInfo.InvariantCulture), Start = latest, End = new DateTime(latest.Year, latest.Month, 1) };
            latest = new DateTime(latest.Year, latest.Month, 1);

            // One hour before the month start lands in the previous month, so the loop stops once
            // that month would belong to last year.
            while (latest.AddHours(-1).Year == DateTime.Today.Year)
            {
                yield return new VersionGroupMapping { DisplayString = latest.AddMonths(-1).ToString("MMMM", CultureInfo.InvariantCulture), Start = latest, End = latest.AddMonths(-1) };
                latest = latest.AddMonths(-1);
            }

            while (latest.AddYears(-1).Year >= endDate.Year)
            {
                DateTime tmp = latest.AddYears(-1);
                // One hour before 1 Jan of the Start year gives the label, i.e. the previous year.
                yield return new VersionGroupMapping { DisplayString = latest.AddHours(-1).ToString("yyyy", CultureInfo.InvariantCulture), Start = latest, End = new DateTime(tmp.Year, 1, 1) };
                latest = new DateTime(tmp.Year, 1, 1);
            }
        }
    }
}
