using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CloudService;
using ElbeRix.Flow.Designer.Dockables;
using ElbeRix.Flow.Designer.Forms;
using WeifenLuo.WinFormsUI.Docking;
using Xunit;

namespace ElbeRix.Flow.Designer.Tests
{
    /// <summary>
    /// Starts the designer through its own Program.Main (as its exe does) against the cloud service
    /// stand-in, then looks at the forms it shows.
    /// </summary>
    public class StartTests
    {
        private const string Org = "5e0a1b2c-3d4e-4f50-8a61-b7c8d9e0f102";
        private const string Package = "7a1b2c3d-4e5f-4a6b-8c7d-9e0f1a2b3c04";
        private const string App = "9b8a7c6d-5e4f-4321-a0b9-c8d7e6f5a405";
        private const string Branch = "1f2e3d4c-5b6a-4978-8695-a4b3c2d1e006";
        private const string Version = "2a3b4c5d-6e7f-4081-92a3-b4c5d6e7f807";

        private const string Seed = "{ 'users': [ { 'id': '0d5c2a34-6c1e-4b8e-9a51-7f1d2c3b4a01', 'name': 'Test User', 'email': 'test.user@example.invalid' } ]," +
            " 'organisations': [ { 'id': '" + Org + "', 'name': 'Test Organisation', 'packages': [ { 'id': '" + Package + "', 'name': 'Test Package'," +
            " 'items': [ { 'id': '" + App + "', 'kind': 'application', 'name': 'Test App', 'branch': '" + Branch + "', 'version': '" + Version + "' } ] } ] } ] }";

        [Fact]
        public void StartShowsTheMainFormWithItsWelcomeTab()
        {
            var shown = RunDesigner(new string[0], "WelcomeDockable:Welcome");

            Assert.DoesNotContain(shown, s => s.StartsWith("FlowCanvasDockable"));
        }

        [Fact]
        public void AppLinkOpensTheAppFromTheCloudOntoTheCanvas()
        {
            var link = $"flowapp://edit?org={Org}&pkgid={Package}&appid={App}&appv={Version}&branch={Branch}";

            var shown = RunDesigner(new[] { link }, "FlowCanvasDockable:Test App");

            // The app has no design data yet, so the designer opens it as a new workflow: its start step.
            Assert.Contains("canvas item: InitialStepItem", shown);
            Assert.DoesNotContain("WelcomeDockable:Welcome", shown);
        }

        [Fact]
        public void MalformedLinkShowsAnErrorAndOpensNothing()
        {
            var shown = RunDesigner(new[] { "flowapp://edit?org=not-a-guid" }, "Bad link: The link you clicked is malformed.");

            Assert.DoesNotContain(shown, s => s.StartsWith("FlowCanvasDockable"));
        }

        /// <summary>
        /// Runs Program.Main in an application domain of its own (Mono's Windows Forms keeps its
        /// synchronization context per domain, bound to the first UI thread), the designer pointed at a
        /// fresh stand-in, until the main form's documents (type:tab text, and a canvas tab's items) or a
        /// message box (caption: text, closed) show the awaited entry. Gives all that was shown.
        /// </summary>
        private static List<string> RunDesigner(string[] arguments, string awaited)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var store = new CloudStore();
            store.Seed(Seed);
            using (var server = new CloudServer(store, port))
            {
                server.Start();
                var domain = AppDomain.CreateDomain("designer", null, AppDomain.CurrentDomain.SetupInformation);
                try
                {
                    var runner = (DesignerRunner)domain.CreateInstanceAndUnwrap(typeof(DesignerRunner).Assembly.FullName, typeof(DesignerRunner).FullName);
                    var shown = runner.Run(arguments, server.BaseUrl, awaited);
                    Assert.Contains(awaited, shown);
                    Assert.DoesNotContain(shown, s => s.StartsWith("failed: "));
                    return shown;
                }
                finally
                {
                    AppDomain.Unload(domain);
                }
            }
        }
    }

    public class DesignerRunner : MarshalByRefObject
    {
        public List<string> Run(string[] arguments, string cloudHost, string awaited)
        {
            Environment.SetEnvironmentVariable("ELBERIX_CLOUD_HOST", cloudHost);
            Exception failure = null;
            var ui = new Thread(() =>
            {
                try { typeof(MainForm).Assembly.EntryPoint.Invoke(null, new object[] { arguments }); }
                catch (Exception e) { failure = e; }
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();

            var shown = new List<string>();
            MainForm mainForm = null;
            var deadline = DateTime.Now.AddSeconds(90);
            while (DateTime.Now < deadline && failure == null && !(shown.Contains(awaited) && mainForm != null))
            {
                Thread.Sleep(500);
                var forms = OpenForms();
                // Mono's message box keeps its text in this field.
                var box = forms.FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
                if (box != null)
                {
                    box.Invoke((Action)(() =>
                    {
                        shown.Add(box.Text + ": " + box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                        box.Close();
                    }));
                    continue;
                }

                mainForm = forms.OfType<MainForm>().FirstOrDefault(f => f.Visible);
                mainForm?.Invoke((Action)(() => shown.AddRange(DockPanelOf(mainForm).Contents.SelectMany(Describe).Except(shown).ToList())));
            }

            mainForm?.Invoke((Action)mainForm.Close);
            if (!ui.Join(TimeSpan.FromSeconds(30)))
                shown.Add("failed: the designer did not end when its main form closed");
            if (failure != null)
                shown.Add("failed: " + failure);
            return shown;
        }

        private static IEnumerable<string> Describe(IDockContent content)
        {
            yield return content.GetType().Name + ":" + content.DockHandler.TabText;
            if (content is FlowCanvasDockable canvas && canvas.WorkflowEditor != null)
                foreach (var item in canvas.WorkflowEditor.ObjectCanvas.Items)
                    yield return "canvas item: " + item.GetType().Name;
        }

        private static List<Form> OpenForms()
        {
            try { return Application.OpenForms.Cast<Form>().ToList(); }
            catch (InvalidOperationException) { return new List<Form>(); }
        }

        private static DockPanel DockPanelOf(Control control) =>
            control as DockPanel ?? control.Controls.Cast<Control>().Select(DockPanelOf).FirstOrDefault(p => p != null);
    }
}
