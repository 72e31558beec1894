/*
 * Runs one test-bench debug session over a workflow editor tab, with one DebugExecutionListener
 * track per running execution shown as a tab in the debugger dockable. PickUp turns handed-over
 * executions into new tracks, choosing the admin session per target swimlane, and AddExecution
 * runs each one on a background thread. Stop removes a track, keeps its trinkets under the
 * execution group key for a later join, and recomputes which held parallel executions may
 * continue. The editor is read-only while the session exists, and its earlier editability is
 * restored once no tracks remain. finishedExecutions is shared between Stop and the code that runs
 * after an execution finishes, so it is only touched under finishedExecutionsLock.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using ElbeRix.Flow.Client.Admin;
using ElbeRix.Flow.Client.Admin.Providers;
using ElbeRix.Flow.Client.Runtime;
using ElbeRix.Flow.Communication.DC;
using ElbeRix.Flow.Connector.Designer;
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Compilation;
using ElbeRix.Flow.Designer.Controls.WorkflowModel;
using ElbeRix.Flow.Designer.DebugClient;
using ElbeRix.Flow.Designer.DebugClient.UI;
using ElbeRix.Flow.Designer.DebugClient.UI.Controls;
using ElbeRix.Flow.Designer.Dockables;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine;
using ElbeRix.Flow.Engine.Context;
using ElbeRix.Flow.Engine.Model;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Engine.Runtime.Data;
using ElbeRix.Flow.Engine.Runtime.State;
using ElbeRix.Flow.Engine.Runtime.State.Extensions;
using ElbeRix.Framework.Storage;
using ElbeRix.Framework.Util;
using WeifenLuo.WinFormsUI.Docking;

namespace ElbeRix.Flow.Designer.Debugging
{
    class DebugSession : IParallelTrackDispatcher
    {
        public Guid Id { get; }
        public AdminSession AdminSession { get; }
        public RuntimeSession RuntimeSession { get; }
        public LocalVault Vault { get; }
        public DockPanel MainDockPanel { get; }
        public FlowDebuggerDockable DebuggerDockable { get; }
        private readonly Color themeColor;
        private readonly FlowCanvasDockable tab;
        private readonly bool impersonate;
        private readonly IList<DebugExecutionListener> tracks;
        private readonly bool editableBeforeDebugSessionStarted;
        private readonly WorkflowModelControl editor;
        /// <summary>
        /// Trinket spaces from stopped tracks, grouped by execution group key until
        /// GetPendingTrinkets claims the whole group.
        /// </summary>
        private readonly IDictionary<Guid, List<ITrinketSpace>> pendingTrinkets;
        /// <summary>
        /// Debugger control identities that have been stopped. AddExecution checks this set after
        /// an execution returns so the debugger exits for tracks stopped mid-run.
        /// </summary>
        private readonly ISet<Guid> finishedExecutions;
        private readonly object finishedExecutionsLock;
        /// <summary>
        /// Admin sessions keyed by login. It is seeded with this session's own login and reused by
        /// the login form, so each login is signed in at most once per session.
        /// </summary>
        private readonly Dictionary<string, AdminSession> adminSessions;
        private WorkflowCompilationResult compiled;
        private UserEntryPoint entryPoint;
        private ClientTreasurer treasurer;

        public DebugSession(AdminSession adminSession, Color themeColor, DockPanel mainDockPanel, FlowDebuggerDockable debuggerDockable, FlowCanvasDockable tab, bool impersonate)
        {
            tracks = new List<DebugExecutionListener>();
            pendingTrinkets = new Dictionary<Guid, List<ITrinketSpace>>();
            finishedExecutions = new HashSet<Guid>();
            finishedExecutionsLock = new object();
            adminSessions = new Dictionary<string, AdminSession>();

            editor = tab.WorkflowEditor;

            Id = Guid.NewGuid();

            AdminSession = adminSession;
            this.themeColor = themeColor;
            MainDockPanel = mainDockPanel;
            this.tab = tab;
            this.impersonate = impersonate;
            DebuggerDockable = debuggerDockable;

            RuntimeSession = new RuntimeSession(adminSession.FlowSession);

            var storage = new InMemoryStorage();

            Vault = new LocalVault(storage, adminSession.FlowSession.FlowClient.Serializer);

            // Throws ArgumentException when the tab has no editor. Otherwise it saves the editor's
            // current editability for Stop to restore, and then locks the editor for the session.
            editableBeforeDebugSessionStarted = (editor ?? throw new ArgumentException("Provided tab does not contain editor")).IsEditable;
            editor.IsEditable = false;

            adminSessions.Add(AdminSession.FlowSession.Login, AdminSession);
        }

        /// <summary>
        /// Returns null when the package id is Guid.Empty, so PickUp skips the connector reload and
        /// passes a null provider to the context creator.
        /// </summary>
        private IConnectorProvider GetConnectorProvider(Guid applicationPackageId)
        {
            IConnectorProvider connectorProvider = null;
            if (applicationPackageId != Guid.Empty)
            {
                connectorProvider = new ApplicationPackageSessionConnectorProvider(
                    AdminSession.ApplicationPackageConfigurationSession, applicationPackageId);
            }

            return connectorProvider;
        }

        public async Task Execute()
        {
        }

        /// <summary>
        /// For each delivered execution, only a handover whose single connection leads to a
        /// PickupStep starts a new track. Other kinds of handover are skipped.
        /// </summary>
        public async void PickUp(IEnumerable<DeliverableWorkflowExecution> executions, AdminSession invokerSession)
        {
            foreach (var deliverableWorkflowExecution in executions)
            {
                var pickupStep = ((SingleConnectionStep)deliverableWorkflowExecution.HandoverStepInstance.HandoverStep).Connection?.Target as PickupStep;

                if (pickupStep != null)
                {
                    // The pickup step is mapped back to its design-time node so the owning
                    // swimlane's name can be offered on the login prompt. It falls back to an
                    // empty name.
                    var includeTargetAsNode = compiled.GetReverseSourceMappingOrNull(pickupStep.Connection.Target);
                    var targetSwimlaneName = includeTargetAsNode != null ? includeTargetAsNode.ParentSwimlane.Name : "";

                    // A handover to a machine keeps the invoker's session. Otherwise the user is
                    // asked which login should act for the target swimlane.
                    var session = deliverableWorkflowExecution.HandoverStepInstance.HandoverStep.HandoverToMachine ?
                        invokerSession : GetImpersonatedSession(targetSwimlaneName);

                    if (session == null)
                    {
                        // An aborted login ends the whole method, so any later executions in the
                        // same batch are not picked up either.
                        return;
                    }

                    // Uses the root compilation when the versions match, otherwise the first
                    // included workflow with that version. First throws InvalidOperationException
                    // if none matches.
                    WorkflowCompilationResult workflowCompiled = deliverableWorkflowExecution.WorkflowVersion == compiled.Workflow.Version ? compiled : compiled.IncludedResults.First(x => x.Workflow.Version == deliverableWorkflowExecution.WorkflowVersion);

                    var workflowVersion = editor.MyTagOrNull != null ? editor.MyTagOrNull.VersionIdentifier : Guid.Empty;

                    // The package lookup and the connector reload run on the thread pool under the
                    // editor's progress indicator, so the UI thread stays free while awaiting.
                    var applicationPackage = await editor.ProgressService.ExecuteWithProgress(
                        Task.Run(() => session.WorkflowAdminSession.GetApplicationPackageId(workflowVersion)));

                    var connectorProvider = GetConnectorProvider(applicationPackage);

                    UserWorkflowExecution newExecution = null;
                    if (connectorProvider != null)
                    {
                        await editor.ProgressService.ExecuteWithProgress(Task.Run(() =>
                        {
                            connectorProvider.ReloadConnectors(true, true);
                        }));
                    }

                    newExecution = new UserWorkflowExecution(
                        deliverableWorkflowExecution,
                        new DebugContextCreator(
                            session.WorkflowAdminSession, UserSettings.Instance.PrimaryLanguageCode
                            , entryPoint.Workflow
                            , compiled.ConnectorTasks
                            , treasurer,
                            this,
                            connectorProvider
                            ),
                        new DebugWorkflowSupplier(entryPoint.Workflow)
                    );

                    AddExecution(newExecution, "New Swimlane", workflowCompiled, session);
                }
            }
        }

        private AdminSession GetImpersonatedSession(string swimlaneName)
        {
            // The form is given EndCurrentSession as a callback, which lets it end the whole debug
            // session from the dialog.
            var debugLoginForm = new DebugLoginForm(Id, DebuggingService.Instance.EndCurrentSession);
            var dialogResult = debugLoginForm.Show(impersonate, swimlaneName, AdminSession, adminSessions);

            if (dialogResult == DialogResult.Abort)
            {
                return null;
            }

            // OK takes the session the form signed in. Any result other than OK or Abort falls
            // back to this debug session's own admin session.
            AdminSession session = dialogResult == DialogResult.OK ? debugLoginForm.Session : AdminSession;

            if (!adminSessions.ContainsKey(session.FlowSession.Login))
            {
                adminSessions.Add(session.FlowSession.Login, session);
            }

            return session;
        }

        /// <summary>
        /// Creates the child listener for a subworkflow and hides the parent's tab, so only the
        /// innermost running workflow is shown.
        /// </summary>
        public DebugExecutionListener GenerateSubworkflowListener(UserWorkflowExecution execution, DebugExecutionListener parentListener, string swimlaneName, WorkflowModelControl editorControl, WorkflowCompilationResult compiledSubworkflow, AdminSession session)
        {
            var debugExecutionListener = GenerateListener(execution, swimlaneName, true, editorControl, compiledSubworkflow, session, parentListener);

            DebuggerDockable.HideTab(parentListener);

            return debugExecutionListener;
        }

        /// <summary>
        /// The same DebugExecutionHandlers instance goes to both the control and the listener.
        /// PickUp is passed as the listener's handover callback, so executions delivered by this
        /// track come back into this session.
        /// </summary>
        private DebugExecutionListener GenerateListener(UserWorkflowExecution execution, string swimlaneName, bool isSubworkflow, WorkflowModelControl editorControl, WorkflowCompilationResult compiledWorkflow, AdminSession session, DebugExecutionListener parentListener)
        {
            var executionHandlers = new DebugExecutionHandlers();
            var swimlaneControl = new DebuggerControl(executionHandlers, session)
            {
                Name = swimlaneName ?? "", Dock = DockStyle.Fill
            };

            var debugExecutionListener = new DebugExecutionListener(
                compiledWorkflow,
                DebuggerDockable,
                swimlaneControl,
                PickUp,
                editorControl,
                execution,
                tab,
                this,
                isSubworkflow,
                executionHandlers,
                session);

            return debugExecutionListener;
        }

        private void SetUpDockable(UserWorkflowExecution execution, DebugExecutionListener listener)
        {
            // The tab title and colour come from the swimlane of the execution's last step. If
            // that step has no design-time mapping, the session's theme colour is used.
            var swimlane = compiled.GetReverseSourceMappingOrNull(execution.State.LastStep())?.ParentSwimlane;

            DebuggerDockable.AddTab(listener, swimlane?.Name, swimlane?.BackColor ?? this.themeColor);
        }

        private void AddExecution(UserWorkflowExecution execution, string swimlaneName, AdminSession session)
        {
            AddExecution(execution,swimlaneName,compiled,session);
        }

        /// <summary>
        /// The track is added before the execution runs so that Stop can find it by control
        /// identity while MoveForward is still working.
        /// </summary>
        private async void AddExecution(UserWorkflowExecution execution, string swimlaneName, WorkflowCompilationResult compiledIncluded, AdminSession session)
        {
            var listener = GenerateListener(execution, swimlaneName, false, editor, compiledIncluded, session, null);

            if (listener == null)
            {
                return;
            }

            DebuggerDockable.StartProgress();

            tracks.Add(listener);
            SetUpDockable(execution, listener);

            try
            {
                // MoveForward runs on the thread pool. Any exception it throws is shown in a
                // message box rather than passed on, because this method is async void.
                await Task.Run(() => execution.MoveForward(listener));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            DebuggerDockable.StopProgress();

            // If Stop ran for this control while the execution was moving, the debugger is exited
            // now that the run has returned.
            lock (finishedExecutionsLock)
            {
                if (finishedExecutions.Contains(listener.DebuggerControl.Identity))
                {
                    listener.ExitDebugger();
                }
            }
        }

        /// <summary>
        /// A held execution may continue only when exactly one of its parallel siblings is still
        /// tracked. For example, with three parallel tracks the hold clears once two of them have
        /// been stopped.
        /// </summary>
        internal void UpdateHolds()
        {
            tracks.Select(x => x.Execution).ForEach(uwe =>
            {
                if (uwe.State.IsHold())
                {
                    uwe.State.AsHold().CanContinue =
                        tracks.Count(x => uwe.AllParallellExecutions.Contains(x.Execution.Identity)) == 1;
                }
            });
        }

        /// <summary>
        /// Claims and removes every trinket space stored for the group and joins them into one. It
        /// returns null when the group has nothing pending, and a second call for the same group
        /// also returns null.
        /// </summary>
        internal ITrinketSpace GetPendingTrinkets(Guid executionGroup)
        {
            if (!pendingTrinkets.ContainsKey(executionGroup))
            {
                return null;
            }
            var trinkets = pendingTrinkets[executionGroup];
            pendingTrinkets.Remove(executionGroup);
            return new JoinedTrinketSpace(trinkets);
        }

        /// <summary>
        /// An identity with no live track is only recorded as finished, so that AddExecution exits
        /// its debugger when the run returns. The editor is unlocked if no tracks remain.
        /// </summary>
        internal void Stop(Guid formIdentity, bool closeWindow)
        {
            if (tracks.All(l => l.DebuggerControl.Identity != formIdentity))
            {
                if (!HasRunningExecutions())
                {
                    editor.IsEditable = editableBeforeDebugSessionStarted;
                }

                lock (finishedExecutionsLock)
                {
                    finishedExecutions.Add(formIdentity);
                }

                return;
            }
            var removedTrack = tracks.Single(l => l.DebuggerControl.Identity == formIdentity);
            removedTrack.ExitDebugger();
            if (closeWindow)
            {
                removedTrack.DebuggerDockable.RemoveTab(removedTrack);
            }

            // The stopped track's trinkets are kept under its execution group key so that a later
            // join over that group can still collect them.
            if (removedTrack.Execution.CurrentExecutionGroupKey.HasValue)
            {
                if (pendingTrinkets.ContainsKey(removedTrack.Execution.CurrentExecutionGroupKey.Value))
                {
                    pendingTrinkets[removedTrack.Execution.CurrentExecutionGroupKey.Value].Add(
                        removedTrack.Execution.State.Trinkets);
                }
                else
                {
                    pendingTrinkets.Add(removedTrack.Execution.CurrentExecutionGroupKey.Value,
                        new List<ITrinketSpace>() { removedTrack.Execution.State.Trinkets });
                }
            }

            lock (finishedExecutionsLock)
            {
                finishedExecutions.Add(formIdentity);
            }

            // The track is removed before UpdateHolds so the sibling count no longer includes it.
            tracks.Remove(removedTrack);

            UpdateHolds();

            if (HasRunningExecutions())
            {
                return;
            }

            // Once the last track stops, the dockable either closes or stays open marked Inactive.
            // Either way the editor gets back its editability from before the session.
            if (closeWindow)
            {
                DebuggerDockable.Close();
            }
            else
            {
                DebuggerDockable.Text += " (Inactive)";
            }

            editor.IsEditable = editableBeforeDebugSessionStarted;
        }

        internal void StopAll(bool closeWindow)
        {
            // The identities are copied into an array first because Stop removes entries from
            // tracks while the loop runs.
            foreach (var key in tracks.Select(x => x.DebuggerControl.Identity).ToArray())
            {
                Stop(key, closeWindow);
            }

            DebuggerDockable.StopProgress();
        }

        internal bool HasRunningExecutions()
        {
            return tracks.Any();
        }

        public IEnumerable<ParallelTrackInfo> GetParallelTrackStatuses(Guid groupKey)
        {
            yield break;
        }

        /// <summary>
        /// The join succeeds only for a tracked execution that is the sole remaining member of its
        /// parallel group. It then hands back that execution's own trinkets.
        /// </summary>
        public bool TryJoinTracksByGroupKey(Guid groupKey, Guid executionIdentity, Guid processIdentity, out ITrinketSpace trinkets)
        {
            var track = tracks.SingleOrDefault(x => x.Execution.Identity == executionIdentity);
            if (track == null ||
                tracks.Count(x => track.Execution.AllParallellExecutions.Contains(x.Execution.Identity)) != 1)
            {
                trinkets = null;
                return false;
            }

            trinkets = track.Execution.State.Trinkets;

            return true;
        }

        public bool HasRunningSubworkflow
        {
            get
            {
                return tracks.Any(t => t.HasRunningSubworkflow);
            }
        }

        /// <summary>
        /// True when any track currently displays the given canvas as one of its active editors.
        /// </summary>
        public bool CheckActiveEditor(FlowCanvasDockable dockable)
        {
            return tracks.Any(e => e.ActiveEditors.Contains(dockable));
        }
    }


    public class StartDebugSessionArgs
    {
        public SharedWorkflowHeader Header { get; set; }
        public bool Impersonate { get; set; }
    }

    /// <summary>
    /// Event data that names the debug session being stopped.
    /// </summary>
    internal class StopDebugEventArgs : EventArgs
    {
        public DebugSession Session { get; set; }
    }

    public class IncludedWorkflowInfo
    {
        public WorkflowModelControl ModelControl { get; set; }
        public FlowCanvasDockable CurrentTab { get; set; }
    }

    public class PushStepCanvasCreationInfo
    {
        public Guid VersionIdentifier { get; set; }
        public bool IsCreationFailed { get; set; }
    }
}
