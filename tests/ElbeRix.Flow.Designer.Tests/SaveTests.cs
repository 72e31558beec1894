using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using CloudService;
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Dockables;
using ElbeRix.Flow.Designer.Forms;
using ElbeRix.Flow.Designer.StepConfiguration;
using ElbeRix.Flow.Engine.Model.Variables;
using Xunit;

namespace ElbeRix.Flow.Designer.Tests
{
    /// <summary>
    /// Opens an app from the cloud service stand-in in the real designer (started by DesignerHarness),
    /// changes its canvas through the designer's own menu handlers, saves or commits it from the File
    /// menu, and opens it again.
    /// </summary>
    public class SaveTests
    {
        [Fact]
        public void SaveStoresTheChangedCanvasAndReopeningShowsIt()
        {
            var store = DesignerHarness.NewStore();
            using (var server = DesignerHarness.StartServer(store))
            {
                var shown = RunDesigner(server, "edit", "insert end step", "save");

                Assert.Contains("saved", shown);
                string xml;
                lock (store.Sync)
                    xml = Encoding.UTF8.GetString(store.Items[Guid.Parse(DesignerHarness.App)].Head.Blobs["designerXml"].Content);
                // The designer XML keeps an end step as an EndItem.
                Assert.Contains("EndItem", xml);

                var reopened = RunDesigner(server);
                Assert.Contains("canvas item: TerminateTaskItem", reopened);
                Assert.Contains("canvas item: InitialStepItem", reopened);
            }
        }

        [Fact]
        public void CommitLocksTheSavedDesignAndLaterSavesGoToTheNewHead()
        {
            var store = DesignerHarness.NewStore();
            using (var server = DesignerHarness.StartServer(store))
            {
                // The commit saves the unsaved end step first.
                var shown = RunDesigner(server, "edit", "insert end step", "commit", "insert end step", "save");

                Assert.Contains("committed", shown);
                Assert.Contains("saved", shown);
                Assert.DoesNotContain(shown, s => s.StartsWith("Save failed") || s.StartsWith("Commit failed"));
                lock (store.Sync)
                {
                    var app = store.Items[Guid.Parse(DesignerHarness.App)];
                    var committed = app.Versions[app.LatestCommittedId.Value];
                    Assert.Equal(Guid.Parse(DesignerHarness.Version), committed.Id);
                    Assert.Equal("First version", committed.Comment);
                    Assert.NotEqual(committed.Id, app.HeadVersionId);
                    Assert.Equal(1, EndSteps(committed));
                    Assert.Equal(2, EndSteps(app.Head));
                }
            }
        }

        [Fact]
        public void ASavedVoiceStepReopens()
        {
            using (var server = DesignerHarness.StartServer(DesignerHarness.NewStore()))
            {
                Assert.Contains("saved", RunDesigner(server, "edit", "insert voice step", "save"));
                Assert.Contains("canvas item: VoiceTaskItem", RunDesigner(server));
            }
        }

        [Fact]
        public void AnEndStepWhoseMappingHasNoChildListIsSaved()
        {
            var shown = DesignerHarness.Run<SaveRunner>((runner, host) => runner.Run(host, new[] { "edit", "insert end step", "map end step", "save" }));
            Assert.Contains("saved", shown);
            Assert.DoesNotContain(shown, s => s.StartsWith("Save failed"));
        }

        [Fact]
        public void TheTabsToolbarShowsItsButtons()
        {
            var shown = DesignerHarness.Run<SaveRunner>((runner, host) => runner.Run(host, new[] { "look at the toolbar" }));
            Assert.Contains("drawn: Commit", shown);
            Assert.Contains("drawn: Refresh components", shown);
        }

        private static int EndSteps(ItemVersion version) =>
            Encoding.UTF8.GetString(version.Blobs["designerXml"].Content).Split(new[] { "EndItem" }, StringSplitOptions.None).Length - 1;

        private static List<string> RunDesigner(CloudServer server, params string[] actions) =>
            DesignerHarness.Run<SaveRunner>(server, (runner, host) => runner.Run(host, actions));
    }

    /// <summary>
    /// Runs the designer on the app link until its canvas tab shows, then does the actions on the UI
    /// thread as a user would, and tells what was shown: the tab's canvas items, message boxes, and
    /// "saved" or "committed" once File > Save or File > Commit went through.
    /// </summary>
    public class SaveRunner : DesignerRunner
    {
        public List<string> Run(string cloudHost, string[] actions)
        {
            Start(cloudHost, DesignerHarness.Link);
            FlowCanvasDockable tab = null;
            WaitForMainForm(() => (tab = CanvasTab()) != null);

            foreach (var action in actions.TakeWhile(a => tab != null && !Ended))
            {
                UiAnswering(() => Do(action, mainForm, tab));
                if (action == "save" && WaitFor(() => !UiAnswering(() => tab.IsDirty)))
                    shown.Add("saved");
                if (action == "commit")
                {
                    var before = UiAnswering(() => tab.EditorPresenter.HeadVersionNumber);
                    Form commitForm = null;
                    WaitFor(() => (commitForm = Forms().FirstOrDefault(f => f is CommitForm)) != null);
                    if (commitForm != null)
                        UiAnswering(() =>
                        {
                            Field<TextBox>(commitForm, "messageTextBox").Text = "First version";
                            Field<Button>(commitForm, "commitButton").PerformClick();
                            return 0;
                        });
                    if (WaitFor(() => UiAnswering(() => tab.EditorPresenter.HeadVersionNumber) != before))
                        shown.Add("committed");
                }
            }

            if (tab != null)
                UiAnswering(() => { shown.AddRange(tab.WorkflowEditor.ObjectCanvas.Items.Select(i => "canvas item: " + i.GetType().Name)); return 0; });
            else
                shown.Add("failed: no canvas tab opened");
            return Close();
        }

        private int Do(string action, MainForm mainForm, FlowCanvasDockable tab)
        {
            switch (action)
            {
                case "look at the toolbar":
                    // Each shown button of the tab's toolbar whose text is drawn dark on the light strip.
                    var strip = Field<ToolStrip>(tab, "toolStrip");
                    using (var picture = new Bitmap(strip.Width, strip.Height))
                    {
                        strip.DrawToBitmap(picture, new Rectangle(Point.Empty, strip.Size));
                        foreach (var item in strip.Items.Cast<ToolStripItem>().Where(i => i.Visible))
                            if (Enumerable.Range(item.Bounds.Left, item.Bounds.Width).Any(x =>
                                    Enumerable.Range(item.Bounds.Top, item.Bounds.Height).Any(y => picture.GetPixel(x, y).GetBrightness() < 0.5f)))
                                shown.Add("drawn: " + item.Text);
                    }
                    break;
                case "edit":
                    _ = tab.StartEdit(false);
                    break;
                case "insert end step":
                    // The canvas's context menu entry "End".
                    Field<ToolStripMenuItem>(tab.WorkflowEditor, "terminateStripMenuItem").PerformClick();
                    break;
                case "insert voice step":
                    // No menu entry adds one; a stored design from elsewhere holds it.
                    tab.WorkflowEditor.ObjectCanvas.Add((CanvasItem)Activator.CreateInstance(typeof(InitialStepItem).Assembly.GetType("ElbeRix.Flow.Designer.CanvasItems.VoiceTaskItem")));
                    break;
                case "map end step":
                    // A linked workflow's mapping as a design stored without child lists loads it.
                    tab.WorkflowEditor.ObjectCanvas.Items.OfType<TerminateTaskItem>().Single().Configuration = new TerminateConfiguration
                    {
                        LinkedVersionIdentifier = Guid.NewGuid(),
                        LinkedStartVariableMappings = new SerializableVariableMappingCollection(new VariableMappingCollection(new[]
                            { new VariableMapping { VariableName = "result", VariableType = WorkflowVariable.VariableType.Text, MappingExpression = "'done'", Childs = null } })),
                    };
                    break;
                default:
                    // File > Save, File > Commit: the menu is opened first, as that sets which entries are enabled.
                    var file = Field<ToolStripMenuItem>(mainForm, "fileToolStripMenuItem");
                    file.ShowDropDown();
                    Field<ToolStripMenuItem>(mainForm, action + "ToolStripMenuItem").PerformClick();
                    file.HideDropDown();
                    break;
            }
            return 0;
        }
    }
}
