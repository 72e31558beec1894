/*
 * Process-wide holder of at most one current debug session tied to an admin session and a main
 * dock panel. Initialize creates the singleton and replaces it when called with a different
 * session or panel, but refuses while a debug session is running. StartNewSession announces the
 * start, opens a debugger dockable at the bottom of the tab's dock panel and builds the
 * DebugSession. EndCurrentSession stops all tracks, closes the dockable and announces the end.
 */
using System;
using ElbeRix.Flow.Client.Admin;
using ElbeRix.Flow.Designer.Dockables;
using ElbeRix.Flow.Designer.Util.PublishSubscribeData.TestBenchBreakpoint;
using ElbeRix.Flow.Designer.Presenter;
using WeifenLuo.WinFormsUI.Docking;
using System.Threading.Tasks;
using System.Drawing;
using ElbeRix.Framework;
using ElbeRix.Framework.Util;
using PublishSubscribe.Extension;

namespace ElbeRix.Flow.Designer.Debugging
{
    class DebuggingService
    {
        private readonly AdminSession adminSession;
        private readonly DockPanel mainDockPanel;
        private DebugSession CurrentDebugSession { get; set; }
        private FlowDebuggerDockable CurrentDebuggerDockable { get; set; }
        internal static DebuggingService Instance { get; private set; }

        private DebuggingService(AdminSession adminSession, DockPanel mainDockPanel)
        {
            this.adminSession = adminSession;
            this.mainDockPanel = mainDockPanel;
        }
        internal static DebuggingService Initialize(AdminSession adminSession, DockPanel mainDockPanel)
        {
            if (Instance == null)
            {
                Instance = new DebuggingService(adminSession, mainDockPanel);
            }

            // The instance is compared by reference. A new session or panel replaces the
            // singleton, but throws ProgrammerSanityException while a debug session is in
            // progress.
            if (Instance.adminSession != adminSession || Instance.mainDockPanel != mainDockPanel)
            {
                if (Instance.CurrentDebugSession != null)
                {
                    throw new ProgrammerSanityException("Cannot init new instance while debug session in progress");
                }

                Instance = new DebuggingService(adminSession, mainDockPanel);
            }
            return Instance;
        }

        internal async Task<DebugSession> StartNewSession(Guid rootWorkflowIdentifier, WorkflowDocumentPresenter presenter, FlowCanvasDockable tab, bool impersonate)
        {
            await this.PublishAsync(new PubSubTestBenchSessionStarted(tab.Key));

            // The theme colour is looked up on the thread pool. A null or empty result becomes
            // "#dfdfdf" before it is parsed as an HTML colour.
            Color themeColor = ColorTranslator.FromHtml(await Task.Run(() =>
            {
                return presenter.GetWorkflowThemeColor(rootWorkflowIdentifier).IfNullOrEmpty("#dfdfdf");
            }));

            var debuggerDockable = new FlowDebuggerDockable();

            var debugSession = new DebugSession(adminSession, themeColor, mainDockPanel, debuggerDockable, tab, impersonate);

            CurrentDebugSession = debugSession;
            CurrentDebuggerDockable = debuggerDockable;

            debuggerDockable.Show(tab.DockPanel);
            debuggerDockable.DockState = DockState.DockBottom;

            // Closing the debugger dockable ends the whole current session through
            // EndCurrentSession.
            debuggerDockable.DebuggerDockableClosing += OnDebuggerDockableClosing;

            return debugSession;
        }

        private void OnDebuggerDockableClosing(object sender, StopDebugEventArgs eventArgs)
        {
            EndCurrentSession();
        }

        /// <summary>
        /// CurrentDebugSession is cleared before the dockable is closed, so a call that re-enters
        /// through the closing handler stops at the null check.
        /// </summary>
        internal void EndCurrentSession(bool closeWindow = false)
        {
            if (CurrentDebugSession == null)
            {
                return;
            }

            CurrentDebugSession.StopAll(closeWindow);

            CurrentDebugSession = null;

            CurrentDebuggerDockable.Close();
            this.PublishAsync(new PubSubTestBenchSessionEnded());
        }

        internal bool IsActiveSession()
        {
            return CurrentDebugSession != null;
        }

        /// <summary>
        /// Returns false when there is no session. Otherwise it asks the session whether any of its
        /// tracks shows the given canvas.
        /// </summary>
        internal bool CheckActiveSession(FlowCanvasDockable canvas)
        {
            if (CurrentDebugSession == null)
            {
                return false;
            }
            return CurrentDebugSession.CheckActiveEditor(canvas);
        }
    }
}
