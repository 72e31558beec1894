/*
 * Runs the real designer against a CloudStore seeded with an app, components in this package and
 * at organization level, a component of another package, and in one test a module, then asserts on
 * the lines ComponentRunner records. RunDesigner seeds the store, starts the server and runs a
 * ComponentRunner in its own domain. The runner waits for a canvas tab, describes it, then carries
 * out each action in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CloudService;
using ElbeRix.Flow.Designer.StepConfiguration;
using ElbeRix.Flow.Designer.Controls.DragFount;
using ElbeRix.Flow.Designer.Dockables;
using Xunit;

namespace ElbeRix.Flow.Designer.Tests
{
    /// <summary>
    /// Components in the real designer (started by DesignerHarness): a component link opens the component
    /// onto the canvas, and the Steps toolbox of an open app offers the package's components for use in it.
    /// </summary>
    public class ComponentTests
    {
        /// <summary>
        /// Fixed identifiers for the test component; they are seeded into the store and used in
        /// Link, so the link resolves to it.
        /// </summary>
        public const string Component = "3c4d5e6f-7081-4293-a4b5-c6d7e8f90a08";
        public const string Branch = "4d5e6f70-8192-43a4-b5c6-d7e8f90a1b09";
        public const string Version = "5e6f7081-92a3-44b5-86c7-e8f90a1b2c10";

        /// <summary>
        /// Built like DesignerHarness.Link, but with compid naming the component in place of appid.
        /// </summary>
        public const string Link = "flowapp://edit?org=" + DesignerHarness.Org + "&pkgid=" + DesignerHarness.Package + "&compid=" + Component +
            "&appv=" + Version + "&branch=" + Branch;

        [Fact]
        public void ComponentLinkOpensTheComponentOntoTheCanvas()
        {
            var shown = RunDesigner(Link);

            Assert.Contains("tab: Test Component (component)", shown);
            Assert.Contains("canvas item: InitialStepItem", shown);
        }

        [Fact]
        public void ToolboxComponentsDropOntoTheAppAsStepsShowingTheirLatestCommitOrNone()
        {
            // Editing starts before the two drops, and each drop records the component steps on
            // the canvas as they are at that moment.
            var shown = RunDesigner(DesignerHarness.Link, "edit", "drop:Global Component", "drop:Test Component");

            Assert.Contains("tab: Test App (app)", shown);
            // After the first drop there is one component step, and after the second there are
            // two.
            Assert.Equal(new[] { "component steps: 1", "component steps: 2" }, shown.Where(s => s.StartsWith("component steps")));
            // Global Component has no committed version, so its label appendix is empty and its
            // message reads "Not yet committed". Its identifier is generated, so only the start
            // and end of the line are matched.
            Assert.Contains(shown, s => s.StartsWith("component step: ") && s.EndsWith(" Global Component  \"Not yet committed\""));
            // The step shows v1 and "First version" from the committed first version, not from
            // head version 2.
            Assert.Contains("component step: " + Component + " Test Component v1 \"First version\"", shown);
        }

        [Fact]
        public void ToolboxListsOrganisationThenPackageAssetsOnlyAndOpensOneForEditing()
        {
            var shown = RunDesigner(DesignerHarness.Link, "open");

            // Assets of no package come first, each group under its header; another package's assets are left out.
            Assert.Equal(new[] { "---Organization Assets", "Global Component", "---Package Assets", "Test Component" },
                shown.Where(s => s.StartsWith("toolbox: ")).Select(s => s.Substring(9)).SkipWhile(s => !s.StartsWith("---")));
            Assert.Contains("tab: Test Component (component)", shown);
        }

        [Fact]
        public void ProblemEvaluationTogglesWhileAModuleIsOpenBesideTheApp()
        {
            var store = DesignerHarness.NewStore();
            lock (store.Sync)
            {
                // The module is placed in the test package so it appears in the Steps toolbox.
                var module = store.CreateItem(Guid.Parse(DesignerHarness.Org), Guid.Parse(DesignerHarness.Package), "module", "Test Module", "default", "#2e7d32", store.TestUser.Id);
                module.Head.Blobs["designerXml"] = new Blob(System.Text.Encoding.UTF8.GetBytes("<Module><Name>Test Module</Name><Source></Source></Module>"), "application/xml", CloudStore.NewETag());
            }
            // A single click on the menu item is expected to leave problem evaluation off while
            // the module tab is open.
            using (var server = DesignerHarness.StartServer(store))
                Assert.Equal(new[] { "module tab open", "problem evaluation: off" },
                    DesignerHarness.Run<ComponentRunner>(server, (runner, host) => runner.ToggleProblemEvaluationWithModuleOpen(host)));
        }

        private static List<string> RunDesigner(string link, params string[] actions)
        {
            var store = DesignerHarness.NewStore();
            lock (store.Sync)
            {
                var org = Guid.Parse(DesignerHarness.Org);
                var component = store.CreateItem(org, Guid.Parse(DesignerHarness.Package), "component", "Test Component", "default", "#2e7d32",
                    store.TestUser.Id, Guid.Parse(Component), Guid.Parse(Branch), Guid.Parse(Version));
                // Its first version is committed; a new head follows it.
                component.Head.Committed = true;
                component.Head.Comment = "First version";
                // The latest committed version stays the first one, while the head moves to
                // version 2 below.
                component.LatestCommittedId = component.HeadVersionId;
                var head = new ItemVersion { Id = Guid.NewGuid(), ItemId = component.Id, Number = 2, BasedOnId = component.HeadVersionId, CreatedBy = store.TestUser.Id };
                component.Versions[head.Id] = head;
                component.HeadVersionId = head.Id;
                // A null package makes this an organization asset.
                store.CreateItem(org, null, "component", "Global Component", "default", "#141635", store.TestUser.Id);
                // A component in another package, which the toolbox must not list.
                var other = new Package { Id = Guid.NewGuid(), Name = "Other Package" };
                store.Organisation(org).Packages.Add(other);
                store.CreateItem(org, other.Id, "component", "Other Component", "default", "#141635", store.TestUser.Id);
            }
            // The server is disposed once the designer run has ended.
            using (var server = DesignerHarness.StartServer(store))
                return DesignerHarness.Run<ComponentRunner>(server, (runner, host) => runner.Run(host, link, actions));
        }
    }

    /// <summary>
    /// Runs the designer on a link until its canvas tab shows; with actions, waits for the Steps toolbox to
    /// list the components, then starts editing, drops a toolbox component on the canvas as the toolbox's
    /// drag does, or uses its "Open for Editing" entry.
    /// </summary>
    public class ComponentRunner : DesignerRunner
    {
        public List<string> Run(string cloudHost, string link, string[] actions)
        {
            Start(cloudHost, link);
            FlowCanvasDockable tab = null;
            // Without a canvas tab there is nothing to describe, so the run ends with a "failed: "
            // line.
            if (!WaitForMainForm(() => (tab = CanvasTab()) != null))
            {
                shown.Add("failed: no canvas tab opened");
                return Close();
            }
            Describe(tab);
            // With no actions, only the tab and its canvas items are recorded.
            if (actions.Length == 0)
                return Close();

            // The toolbox's items live in its private dragFount field, read by reflection on the
            // UI thread.
            var toolbox = Ui(() => DockPanelOf(mainForm).Contents.OfType<FlowElementsDockable>().First());
            List<DragFountItem> items = null;
            // Waits until Test Component is listed, which shows the package's components have
            // loaded.
            if (!WaitFor(() => (items = Ui(() => Field<DragFount>(toolbox, "dragFount").Items.ToList())).Any(i => i.Text == "Test Component")))
                return Close();
            shown.AddRange(items.Select(i => "toolbox: " + i.Text));
            // This item is used by "open". A drop instead looks up the item named after "drop:",
            // since Substring(5) skips that prefix.
            var item = items.First(i => i.Text == "Test Component");
            foreach (var action in actions)
                switch (action.Split(':')[0])
                {
                    case "edit":
                        // UiAnswering closes any message box that starting the edit shows. The
                        // result of StartEdit is discarded.
                        UiAnswering(() => { _ = tab.StartEdit(false); return 0; });
                        break;
                    case "open":
                        UiAnswering(() => { item.Actions["Open for Editing"](); return 0; });
                        FlowCanvasDockable opened = null;
                        // The opened component is the canvas tab other than the app's own.
                        if (WaitFor(() => (opened = Ui(() => DockPanelOf(mainForm).Contents.OfType<FlowCanvasDockable>().FirstOrDefault(t => t != tab))) != null))
                            Describe(opened);
                        break;
                    case "drop":
                        UiAnswering(() =>
                        {
                            // As Windows Forms does: the drop (DragDrop, which the editor handles) follows only when
                            // entering and moving over the editor allowed it.
                            var xml = (string)Prop(items.First(i => i.Text == action.Substring(5)), "XmlData");
                            // The data is keyed by PasteBucket's full type name and carries the
                            // toolbox item's XML. Copy is allowed, and the effect starts at None.
                            var args = new DragEventArgs(new DataObject(typeof(PasteBucket).FullName, new PasteBucket { XmlData = xml }), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.None);
                            // OnDragEnter always runs; the later steps run only if a handler has
                            // set an effect other than None.
                            foreach (var step in new[] { "OnDragEnter", "OnDragOver", "OnDragDrop" })
                                if (step == "OnDragEnter" || args.Effect != DragDropEffects.None)
                                    typeof(Control).GetMethod(step, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tab.WorkflowEditor, new object[] { args });
                            return 0;
                        });
                        // Each step: its component, its label (with the committed version) and the commit it shows.
                        var steps = Ui(() => tab.WorkflowEditor.ObjectCanvas.Items.Where(i => i.GetType().Name == "IncludedWorkflowItem")
                            .Select(i => "component step: " + ((ComponentUsageConfiguration)Prop(i, "Configuration")).ComponentId + " " + Prop(Prop(i, "TextLabelItem"), "Text")
                                + " " + Prop(Prop(i, "TextLabelItem"), "TextAppendix") + " \"" + Prop(i, "CommitMessage") + "\"").ToList());
                        // The count comes first, so the test can follow how the steps grow from
                        // one drop to the next.
                        shown.Add("component steps: " + steps.Count);
                        shown.AddRange(steps);
                        break;
                }
            return Close();
        }

        /// <summary>Opens the app, then the toolbox's module for editing, and clicks Workflow Problem Evaluation.</summary>
        public List<string> ToggleProblemEvaluationWithModuleOpen(string cloudHost)
        {
            Start(cloudHost, DesignerHarness.Link);
            // The toolbox stays null when the main form or canvas tab never shows, and the run
            // then ends early.
            var toolbox = WaitForMainForm(() => CanvasTab() != null) ? Ui(() => DockPanelOf(mainForm).Contents.OfType<FlowElementsDockable>().First()) : null;
            DragFountItem module = null;
            if (toolbox == null || !WaitFor(() => (module = Ui(() => Field<DragFount>(toolbox, "dragFount").Items.FirstOrDefault(i => i.Text == "Test Module"))) != null))
                return Close();
            UiAnswering(() => { module.Actions["Open for Editing"](); return 0; });
            // A tab with a ModuleEditor shows that the module opened beside the app.
            if (WaitFor(() => Ui(() => DockPanelOf(mainForm).Contents.OfType<FlowCanvasDockable>().Any(t => t.ModuleEditor != null))))
                shown.Add("module tab open");
            var evaluation = Ui(() => Field<ToolStripMenuItem>(mainForm, "workflowProblemEvaluationToolStripMenuItem"));
            Ui(() => evaluation.PerformClick());
            // The menu item's checked state after the click is what gets recorded.
            shown.Add("problem evaluation: " + (Ui(() => evaluation.Checked) ? "on" : "off"));
            return Close();
        }

        /// <summary>
        /// Reads a public or non-public instance property by reflection, used for the canvas items'
        /// inner members.
        /// </summary>
        private static object Prop(object owner, string name) =>
            owner.GetType().GetProperty(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(owner);

        private void Describe(FlowCanvasDockable tab)
        {
            // The tab line tells a component from an app by the tab's AppReference.IsComponent. It
            // is followed by one line per canvas item type.
            shown.Add("tab: " + Ui(() => tab.TabText) + (Ui(() => tab.AppReference.IsComponent) ? " (component)" : " (app)"));
            shown.AddRange(Ui(() => tab.WorkflowEditor.ObjectCanvas.Items.Select(i => "canvas item: " + i.GetType().Name).ToList()));
        }
    }
}
