using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ElbeRix.Flow.Client;
using ElbeRix.Flow.Designer.Dockables;
using ElbeRix.Flow.Designer.Forms;
using ElbeRix.Flow.Designer.Startup;
using ElbeRix.Framework.Util;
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
        [Fact]
        public void StartShowsTheMainFormWithItsWelcomeTab()
        {
            var shown = RunDesigner(new string[0], "WelcomeDockable:Welcome");

            Assert.DoesNotContain(shown, s => s.StartsWith("FlowCanvasDockable"));
        }

        [Fact]
        public void AppLinkOpensTheAppFromTheCloudOntoTheCanvas()
        {
            var shown = RunDesigner(new[] { DesignerHarness.Link }, "FlowCanvasDockable:Test App");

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

        [Fact]
        public void LoginThatFailsWithoutAUserMessageShowsTheError()
        {
            var shown = DesignerHarness.Run<StartRunner>((runner, host) => runner.RunLogin(host));

            Assert.Contains(shown, s => s.StartsWith("Error occurred: "));
        }

        /// <summary>
        /// Runs the designer until the main form's documents (type:tab text, and a canvas tab's items)
        /// or a message box (caption: text, closed) show the awaited entry. Gives all that was shown.
        /// </summary>
        private static List<string> RunDesigner(string[] arguments, string awaited)
        {
            var shown = DesignerHarness.Run<StartRunner>((runner, host) => runner.Run(arguments, host, awaited));
            Assert.Contains(awaited, shown);
            return shown;
        }
    }

    public class StartRunner : DesignerRunner
    {
        public List<string> Run(string[] arguments, string cloudHost, string awaited)
        {
            Start(cloudHost, arguments);
            WaitForMainForm(() =>
            {
                shown.AddRange(DockPanelOf(mainForm).Contents.SelectMany(Describe).Except(shown).ToList());
                return shown.Contains(awaited);
            });
            return Close();
        }

        /// <summary>
        /// Presses Login in a login form naming a known server whose sign-in server does not answer,
        /// so the login fails with a network error; notes the message boxes shown.
        /// </summary>
        public List<string> RunLogin(string cloudHost)
        {
            Start(cloudHost);
            if (WaitForMainForm(() => true))
            {
                FlowServerRepository.Servers["http://flow.test"] = new FlowServerRepository { NcAssemblyVersion = AssemblyUtil.GetAssemblyVersion(typeof(MainForm)) };
                Environment.SetEnvironmentVariable(SignInServer.HostSetting, "http://127.0.0.1:1");
                var login = UiAnswering(() =>
                {
                    var form = new LoginFormMinimal();
                    Field<TextBox>(form, "serverBox").Text = "flow.test";
                    Field<TextBox>(form, "loginBox").Text = "tester";
                    form.Show();
                    Field<Button>(form, "loginButton").PerformClick();
                    return form;
                });
                Environment.SetEnvironmentVariable(SignInServer.HostSetting, cloudHost);
                Ui(login.Close);
            }
            return Close();
        }

        private static IEnumerable<string> Describe(IDockContent content)
        {
            yield return content.GetType().Name + ":" + content.DockHandler.TabText;
            if (content is FlowCanvasDockable canvas && canvas.WorkflowEditor != null)
                foreach (var item in canvas.WorkflowEditor.ObjectCanvas.Items)
                    yield return "canvas item: " + item.GetType().Name;
        }
    }
}
