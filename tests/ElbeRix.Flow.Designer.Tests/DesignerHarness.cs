using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CloudService;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.Dockables;
using ElbeRix.Flow.Designer.Forms;
using WeifenLuo.WinFormsUI.Docking;
using Xunit;

// The designer is a single-instance application: a second one started while another runs (in
// another test class's domain) hands its link over to the first and ends, so no two may run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ElbeRix.Flow.Designer.Tests
{
    /// <summary>
    /// Starts the real designer through its own Program.Main (as its exe does) against the cloud
    /// service stand-in, each run in an application domain of its own: Mono's Windows Forms keeps its
    /// synchronization context per domain, bound to the first UI thread.
    /// </summary>
    public static class DesignerHarness
    {
        public const string Org = "5e0a1b2c-3d4e-4f50-8a61-b7c8d9e0f102";
        public const string Package = "7a1b2c3d-4e5f-4a6b-8c7d-9e0f1a2b3c04";
        public const string App = "9b8a7c6d-5e4f-4321-a0b9-c8d7e6f5a405";
        public const string Branch = "1f2e3d4c-5b6a-4978-8695-a4b3c2d1e006";
        public const string Version = "2a3b4c5d-6e7f-4081-92a3-b4c5d6e7f807";

        public const string Link = "flowapp://edit?org=" + Org + "&pkgid=" + Package + "&appid=" + App + "&appv=" + Version + "&branch=" + Branch;

        private const string Seed = "{ 'users': [ { 'id': '0d5c2a34-6c1e-4b8e-9a51-7f1d2c3b4a01', 'name': 'Test User', 'email': 'test.user@example.invalid' } ]," +
            " 'organisations': [ { 'id': '" + Org + "', 'name': 'Test Organisation', 'packages': [ { 'id': '" + Package + "', 'name': 'Test Package'," +
            " 'items': [ { 'id': '" + App + "', 'kind': 'application', 'name': 'Test App', 'branch': '" + Branch + "', 'version': '" + Version + "' } ] } ] } ] }";

        /// <summary>A store holding one user and the app "Test App" (no design data yet) in its organisation and package.</summary>
        public static CloudStore NewStore()
        {
            var store = new CloudStore();
            store.Seed(Seed);
            return store;
        }

        /// <summary>Starts the stand-in on a free port.</summary>
        public static CloudServer StartServer(CloudStore store)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var server = new CloudServer(store, port);
            server.Start();
            return server;
        }

        /// <summary>Runs the designer once against a fresh stand-in.</summary>
        public static List<string> Run<TRunner>(Func<TRunner, string, List<string>> run) where TRunner : DesignerRunner
        {
            using (var server = StartServer(NewStore()))
                return Run(server, run);
        }

        /// <summary>
        /// Gives a runner made in a new domain, and the stand-in's address, to run; checks that nothing
        /// failed and gives what the runner saw.
        /// </summary>
        public static List<string> Run<TRunner>(CloudServer server, Func<TRunner, string, List<string>> run, bool keepAutosaves = false) where TRunner : DesignerRunner
        {
            // An autosave left by an earlier run would be offered first, in a "Restore Unsaved" box.
            var autosaves = Path.Combine(Path.GetTempPath(), "FlowConnectAutoSave");
            if (!keepAutosaves && Directory.Exists(autosaves))
                Directory.Delete(autosaves, true);
            // Mono's file dialogs start in the folder last used; one deleted since (an earlier test's) makes them refuse a typed path.
            var dialogSettings = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ".mono", "mwf_config");
            if (File.Exists(dialogSettings))
                File.Delete(dialogSettings);
            // The domain is not unloaded: after earlier designer domains were unloaded, Mono ended the
            // test host with a SIGSEGV in mono_metadata_type_hash when a later one made a generic type
            // (a Dictionary made, a failure reported).
            var domain = AppDomain.CreateDomain("designer", null, AppDomain.CurrentDomain.SetupInformation);
            var runner = (TRunner)domain.CreateInstanceAndUnwrap(typeof(TRunner).Assembly.FullName, typeof(TRunner).FullName);
            var shown = run(runner, server.BaseUrl);
            Assert.False(shown.Any(s => s.StartsWith("failed: ")), string.Join(" | ", shown));
            return shown;
        }
    }

    /// <summary>
    /// Runs the designer's Program.Main on a UI thread of its own in the designer's domain, and tells
    /// what was shown: message boxes (caption: text, closed while waiting) and what each runner adds.
    /// </summary>
    public abstract class DesignerRunner : MarshalByRefObject
    {
        protected readonly List<string> shown = new List<string>();
        protected MainForm mainForm;
        private Thread ui;
        private Exception failure;

        /// <summary>Whether Program.Main threw or ended.</summary>
        protected bool Ended => failure != null || !ui.IsAlive;

        protected void Start(string cloudHost, params string[] arguments)
        {
            Environment.SetEnvironmentVariable("ELBERIX_CLOUD_HOST", cloudHost);
            ui = new Thread(() =>
            {
                try { typeof(MainForm).Assembly.EntryPoint.Invoke(null, new object[] { arguments }); }
                catch (Exception e) { failure = e; }
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
        }

        /// <summary>
        /// Starts the designer again in a domain of its own, as a second launch (a link clicked while it
        /// runs) does: it hands its arguments over to the running designer and ends.
        /// </summary>
        protected static void StartAgain(params string[] arguments)
        {
            // Not unloaded either (see DesignerHarness.Run).
            AppDomain.CreateDomain("second start", null, AppDomain.CurrentDomain.SetupInformation).ExecuteAssembly(typeof(MainForm).Assembly.Location, arguments);
        }

        /// <summary>
        /// Starts the designer as a user does, with its Welcome tab, then opens the app's link as a click
        /// on it does (a second start); false unless the app's tab opened.
        /// </summary>
        protected bool StartThenOpenLink(string cloudHost)
        {
            Start(cloudHost);
            if (!WaitForMainForm(() => DockPanelOf(mainForm).Contents.OfType<WelcomeDockable>().Any()))
                return false;
            StartAgain(DesignerHarness.Link);
            return WaitFor(() => Ui(CanvasTab) != null);
        }

        /// <summary>
        /// Clicks a control through its own mouse handlers where its own hit test finds what is wanted
        /// (as a user clicks what is drawn there), the pointer moved there first: the dock panel's
        /// handlers ask where it is.
        /// </summary>
        protected void ClickWhere(Control control, Func<object, bool> wanted) => Ui(() =>
        {
            var hitTest = control.GetType().GetMethod("HitTest", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(Point) }, null);
            var at = Enumerable.Range(0, control.Height).SelectMany(y => Enumerable.Range(0, control.Width).Select(x => new Point(x, y)))
                .First(point => wanted(hitTest.Invoke(control, new object[] { point })));
            Cursor.Position = control.PointToScreen(at);
            var click = new MouseEventArgs(MouseButtons.Left, 1, at.X, at.Y, 0);
            foreach (var handler in new[] { "OnMouseDown", "OnMouseUp" })
                typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { click });
        });

        /// <summary>Clicks a document's tab in its pane's tab strip.</summary>
        protected void ClickTab(IDockContent content)
        {
            var pane = Ui(() => content.DockHandler.Pane);
            ClickWhere(pane.TabStripControl, index => (int)index == pane.DisplayingContents.IndexOf(content));
        }

        /// <summary>Waits up to 90 seconds for the main form to show and ready (run on its UI thread) to hold.</summary>
        protected bool WaitForMainForm(Func<bool> ready) =>
            WaitFor(() => Ended || (mainForm = Forms().OfType<MainForm>().FirstOrDefault(f => f.Visible)) != null && Ui(ready), 90) && !Ended;

        /// <summary>Clicks File, then Save, in the main form's menu.</summary>
        protected void ClickFileSave() => UiAnswering(() =>
        {
            var file = Field<ToolStripMenuItem>(mainForm, "fileToolStripMenuItem");
            file.ShowDropDown();
            Field<ToolStripMenuItem>(mainForm, "saveToolStripMenuItem").PerformClick();
            file.HideDropDown();
            return 0;
        });

        /// <summary>Clicks Workflow > Check for errors and gives the problems list (text @ item) once it differs from the last one.</summary>
        protected string Check(string last)
        {
            Ui(() => Field<ToolStripMenuItem>(mainForm, "checkForErrorsToolStripMenuItem").PerformClick());
            var listed = last;
            for (var i = 0; i < 20 && listed == last; i++)
            {
                Thread.Sleep(500);
                listed = Ui(() =>
                {
                    var problems = (IEnumerable<Problem>)ErrorList()?.GetType().GetProperty("Problems").GetValue(ErrorList());
                    return string.Join("; ", (problems ?? Enumerable.Empty<Problem>()).Select(p =>
                        (p.IsBlocker ? "blocker " : "warning ") + p.Text + " @ " + ((p as WorkflowProblem)?.ImageItemOrNull?.GetType().Name ?? "-")));
                });
            }
            return listed;
        }

        protected object ErrorList() =>
            DockPanelOf(mainForm).Contents.FirstOrDefault(c => c.GetType().Name == "FlowErrorListDockable");

        /// <summary>
        /// Closes what is still open over the main form (as a user would) and then the main form, waits for
        /// Program.Main to end, and gives what was shown. Mono drops a close sent to a disabled form, and the
        /// main form is disabled while a dialog's modal loop runs (a dialog closed from code leaves its loop
        /// only at the next window event), so the main form's close is sent again while it is still shown.
        /// </summary>
        protected List<string> Close()
        {
            if (!WaitFor(() =>
            {
                var dialogs = Forms().Where(f => f.Modal).ToList();
                foreach (var dialog in dialogs)
                    dialog.BeginInvoke((Action)dialog.Close);
                try
                {
                    if (dialogs.Count == 0 && mainForm != null && mainForm.Visible)
                        mainForm.BeginInvoke((Action)mainForm.Close);
                }
                catch (InvalidOperationException)
                {
                    // Its handle went away meanwhile: it is closing.
                }
                return !ui.IsAlive;
            }, 30))
                shown.Add("failed: the designer did not end when its main form closed");
            if (failure != null)
                shown.Add("failed: " + failure);
            return shown;
        }

        /// <summary>Waits (60 seconds unless told otherwise), answering dialogs meanwhile.</summary>
        protected bool WaitFor(Func<bool> done, int seconds = 60)
        {
            var deadline = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < deadline)
            {
                AnswerDialogs();
                if (done())
                    return true;
                Thread.Sleep(300);
            }
            return false;
        }

        /// <summary>Notes each message box shown (caption: text) and closes it.</summary>
        protected virtual void AnswerDialogs()
        {
            foreach (var box in Forms().Where(f => f.GetType().Name == "MessageBoxForm"))
                box.Invoke((Action)(() =>
                {
                    shown.Add(box.Text + ": " + MessageText(box));
                    box.Close();
                }));
        }

        /// <summary>Mono's message box keeps its text in this field.</summary>
        protected static string MessageText(Form box) => Field<string>(box, "msgbox_text");

        protected T Ui<T>(Func<T> func) => (T)mainForm.Invoke(func);

        protected void Ui(Action action) => mainForm.Invoke(action);

        /// <summary>Like Ui, but answers dialogs meanwhile: a message box shown by the call holds it up until it is closed.</summary>
        protected T UiAnswering<T>(Func<T> func)
        {
            AnswerDialogs();
            var call = mainForm.BeginInvoke(func);
            if (!WaitFor(() => call.IsCompleted))
                throw new TimeoutException("The designer's UI thread did not answer.");
            return (T)mainForm.EndInvoke(call);
        }

        /// <summary>The main form's canvas tab, once its editor shows the app's items.</summary>
        protected FlowCanvasDockable CanvasTab() =>
            DockPanelOf(mainForm).Contents.OfType<FlowCanvasDockable>().FirstOrDefault(t => t.WorkflowEditor != null && t.WorkflowEditor.ObjectCanvas.Items.Any());

        protected static DockPanel DockPanelOf(Control control) =>
            control as DockPanel ?? control.Controls.Cast<Control>().Select(DockPanelOf).FirstOrDefault(p => p != null);

        protected static T Field<T>(object owner, string name) =>
            (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);

        protected static List<Form> Forms()
        {
            try { return Application.OpenForms.Cast<Form>().ToList(); }
            catch (InvalidOperationException) { return new List<Form>(); }
        }
    }
}
