using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using CloudService;
using ElbeRix.Flow.Designer.Cloud;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Dockables;
using ElbeRix.Flow.Designer.Forms;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ElbeRix.Flow.Designer.Tests
{
    /// <summary>
    /// Workflow > Output Variables in the real designer (started by DesignerHarness): the dialog lists
    /// the variables in scope, the organisation's variables (from the cloud service stand-in) among them
    /// as the record "environment" (the variables form at a step shows them by name); the names chosen
    /// reach the workflow header and, saved, the server. And the organisation's variables when the
    /// service fails, through the designer's VariableStateManager and StudioApiClient.
    /// </summary>
    public class VariablesTests
    {
        [Fact]
        public void OutputVariablesListTheOrganisationsVariablesAndTheChoiceIsSaved()
        {
            var store = DesignerHarness.NewStore();
            lock (store.Sync)
                store.Organisation(Guid.Parse(DesignerHarness.Org)).Variables.AddRange(new[] { "region", "costCentre" });
            using (var server = DesignerHarness.StartServer(store))
            {
                var shown = DesignerHarness.Run<VariablesRunner>(server, (runner, host) => runner.Run(host, "environment"));

                Assert.Equal(new[] { "environment: region", "environment: costCentre" }, shown.Where(s => s.StartsWith("environment: ")));
                Assert.Contains("listed: environment", shown);
                Assert.Contains("output variables: environment", shown);
                Assert.Contains("saved", shown);
                string xml;
                lock (store.Sync)
                    xml = Encoding.UTF8.GetString(store.Items[Guid.Parse(DesignerHarness.App)].Head.Blobs["designerXml"].Content);
                Assert.Contains("<string>environment</string>", xml);
            }
        }

        [Fact]
        public async Task AFailedReloadKeepsTheNamesItHadAndTheNextReloadAsksAgain()
        {
            var store = DesignerHarness.NewStore();
            var org = Guid.Parse(DesignerHarness.Org);
            lock (store.Sync)
                store.Organisation(org).Variables.Add("region");
            using (var server = DesignerHarness.StartServer(store))
            using (var http = new HttpClient())
            {
                string token = null;
                async Task<string> Token()
                {
                    var form = new FormUrlEncodedContent(new[] { new KeyValuePair<string, string>("grant_type", "client_credentials") });
                    return token = token ?? (string)JObject.Parse(await (await http.PostAsync(server.BaseUrl + "/connect/token", form)).Content.ReadAsStringAsync())["access_token"];
                }
                var client = new StudioApiClient(server.BaseUrl + "/admin/application", server.BaseUrl + "/admin/version", server.BaseUrl + "/admin/security",
                    server.BaseUrl + "/admin/organization", server.BaseUrl + "/admin/variables", http, Token);
                var variables = new VariableStateManager(client);
                Assert.Empty(variables.GetVariables(org));
                await variables.Reload(org);

                // The service no longer knows the organisation: the reload fails (404), the names stay.
                Organisation kept;
                lock (store.Sync)
                {
                    kept = store.Organisation(org);
                    store.Organisations.Remove(org);
                }
                await Assert.ThrowsAsync<HttpRequestException>(() => variables.Reload(org));
                Assert.Equal(new[] { "region" }, variables.GetVariables(org));

                lock (store.Sync)
                {
                    kept.Variables.Add("costCentre");
                    store.Organisations[org] = kept;
                }
                await variables.Reload(org);
                Assert.Equal(new[] { "region", "costCentre" }, variables.GetVariables(org));
            }
        }
    }

    /// <summary>
    /// Opens the app by its edit link, shows the variables at its start step, opens Workflow > Output Variables, checks one name
    /// and presses OK; tells the names listed, the header's output variables
    /// after, and "saved" once File > Save went through.
    /// </summary>
    public class VariablesRunner : DesignerRunner
    {
        public List<string> Run(string cloudHost, string check)
        {
            Start(cloudHost, DesignerHarness.Link);
            FlowCanvasDockable tab = null;
            WaitForMainForm(() => (tab = CanvasTab()) != null);
            if (tab == null)
            {
                shown.Add("failed: no canvas tab opened");
                return Close();
            }

            // The canvas's "view contract here" on the start step: the variables there, with the
            // organisation's under the record "environment".
            UiAnswering(() =>
            {
                var form = new VariablesForm();
                form.Bind(tab.WorkflowEditor, tab.WorkflowEditor.ObjectCanvas.Items.OfType<InitialStepItem>().First());
                form.Show();
                var environment = Field<TreeView>(form, "variableTreeView").Nodes.Cast<TreeNode>().FirstOrDefault(n => n.Text == "environment");
                environment?.Expand();
                shown.AddRange(environment?.Nodes.Cast<TreeNode>().Select(n => "environment: " + n.Text) ?? Enumerable.Empty<string>());
                form.Close();
                return 0;
            });

            // The Workflow menu is opened first, as that sets which entries are enabled.
            var click = mainForm.BeginInvoke((Action)(() => Menu("serverToolStripMenuItem", "outputVariablesToolStripMenuItem")));
            OutputVariablesEditorForm dialog = null;
            if (!WaitFor(() => (dialog = Forms().OfType<OutputVariablesEditorForm>().FirstOrDefault()) != null || click.IsCompleted) || dialog == null)
                shown.Add("failed: no output variables dialog");
            else
                dialog.Invoke((Action)(() =>
                {
                    var list = Field<CheckedListBox>(dialog, "variablesList");
                    shown.AddRange(list.Items.Cast<string>().Select(n => "listed: " + n));
                    list.SetItemChecked(list.Items.IndexOf(check), true);
                    var ok = (Button)typeof(ConfigurationGridForm).GetField("okButton", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog);
                    ok.PerformClick();
                    if (dialog.Visible)
                        dialog.Close();
                }));
            WaitFor(() => click.IsCompleted);
            shown.Add("output variables: " + UiAnswering(() => string.Join(",", OutputVariableNames(tab) ?? new List<string>())));
            UiAnswering(() => { Menu("fileToolStripMenuItem", "saveToolStripMenuItem"); return 0; });
            if (WaitFor(() => !UiAnswering(() => tab.IsDirty)))
                shown.Add("saved");
            return Close();
        }

        // The workflow header is internal to the designer.
        private static List<string> OutputVariableNames(FlowCanvasDockable tab)
        {
            var header = tab.WorkflowEditor.GetType().GetProperty("WorkflowHeader", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tab.WorkflowEditor);
            return (List<string>)header.GetType().GetProperty("OutputVariableNames").GetValue(header);
        }

        private void Menu(string menu, string entry)
        {
            var drop = Field<ToolStripMenuItem>(mainForm, menu);
            drop.ShowDropDown();
            Field<ToolStripMenuItem>(mainForm, entry).PerformClick();
            drop.HideDropDown();
        }
    }
}
