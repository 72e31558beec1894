/*
 * Drives the designer's canvas the way a user's clicks would. The runners invoke its protected
 * mouse handlers through reflection and click entries of the context menus those handlers show.
 * CanvasStepsRunner opens the app by its link, keeps its editor and canvas, and gives Click and
 * MenuItem to its subclasses. RestoreRunner starts a second run against the same server to see
 * whether unsaved changes come back. SubProcessRunner opens a sub-process and swaps editor and
 * canvas over to it. Every runner appends lines to shown and returns Close's list, which the facts
 * compare.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.Canvas;
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.Canvas.Swimlanes;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Controls.WorkflowModel;
using ElbeRix.Flow.Designer.StepConfiguration;
using ElbeRix.Flow.Designer.StepConfiguration.User;
using Xunit;

namespace ElbeRix.Flow.Designer.Tests
{
    /// <summary>
    /// Steps added and connected on the canvas of an app opened by its link, through the canvas's own
    /// mouse handlers and the context menus they show, as a user's clicks reach them.
    /// </summary>
    public class CanvasStepsTests
    {
        [Fact]
        public void StepsCreatedFromTheCanvasMenuAreNamedWhereTheyStandAndConnectFromTheirMenus()
        {
            // The first two lines describe the created steps and the last two the arrows, in the
            // order CanvasStepsRunner.Run adds them.
            Assert.Equal(new[]
            {
                "ScriptTaskItem 'Compute sum' at the click, label under it",
                "TerminateTaskItem at the click",
                "InitialStepItem -> ScriptTaskItem",
                "ScriptTaskItem -> TerminateTaskItem",
            }, DesignerHarness.Run<CanvasStepsRunner>((runner, host) => runner.Run(host)));
        }

        [Fact]
        public void TheLastUnsavedChangeIsOfferedAndRestoredOnTheNextStart()
        {
            // One server serves both runs, so the second run starts from what the first one left
            // behind.
            using (var server = DesignerHarness.StartServer(DesignerHarness.NewStore()))
            {
                // The first run's lines are ignored. It only serves to leave unsaved changes.
                DesignerHarness.Run<CanvasStepsRunner>(server, (runner, host) => runner.Run(host));
                // keepAutosaves is passed only to the second run. The restored canvas must hold
                // the three steps and two arrows the first run built.
                Assert.Equal(new[] { "Restore Unsaved answered Yes", "InitialStepItem, ScriptTaskItem, TerminateTaskItem, 2 arrows" },
                    DesignerHarness.Run<RestoreRunner>(server, (runner, host) => runner.Run(host), keepAutosaves: true));
            }
        }

        [Fact]
        public void ARestoredUnsavedChangeOpensItsTabAsUnsaved()
        {
            using (var server = DesignerHarness.StartServer(DesignerHarness.NewStore()))
            {
                DesignerHarness.Run<CanvasStepsRunner>(server, (runner, host) => runner.Run(host));
                Assert.Equal(new[] { "Restore Unsaved answered Yes", "unsaved" },
                    DesignerHarness.Run<RestoreRunner>(server, (runner, host) => runner.RunForDirty(host), keepAutosaves: true));
            }
        }

        [Fact]
        public void ASubProcessWhoseItemLiesInAMachineLaneOpensWithItsStepsInThatLanesMode()
        {
            // The "lane" path is chosen, which records the sub-process start step's lane mode.
            Assert.Equal(new[] { "sub-process start step: Machine" },
                DesignerHarness.Run<SubProcessRunner>((runner, host) => runner.Run(host, "lane")));
        }

        [Fact]
        public void TheSubProcessCanvasMenuOffersNoUserStepCheckpointOrEventStep()
        {
            // Only the script entry stays on in the sub-process canvas menu.
            Assert.Equal(new[] { "Create User Step: off", "Create Checkpoint: off", "Create Event Step: off", "Create Script Step: on" },
                DesignerHarness.Run<SubProcessRunner>((runner, host) => runner.Run(host, "menu")));
        }

        [Fact]
        public void AnAssetEditedInASubProcessOpenedTwiceFromTheProblemsListOpensOnce()
        {
            var store = DesignerHarness.NewStore();
            // Seeds a component whose id is SubProcessRunner.Component, so the component step
            // inside the sub-process refers to an existing asset.
            lock (store.Sync)
                store.CreateItem(Guid.Parse(DesignerHarness.Org), Guid.Parse(DesignerHarness.Package), "component", "Test Component", "default", "#2e7d32",
                    store.TestUser.Id, SubProcessRunner.Component);
            using (var server = DesignerHarness.StartServer(store))
                Assert.Equal(new[] { "asset opened 1 time(s)" },
                    DesignerHarness.Run<SubProcessRunner>(server, (runner, host) => runner.Run(host, "asset")));
        }
    }

    /// <summary>Opens the app again after a run that left changes unsaved, and answers Yes to restoring them.</summary>
    public class RestoreRunner : DesignerRunner
    {
        public List<string> Run(string cloudHost)
        {
            Start(cloudHost, DesignerHarness.Link);
            // Waits until the front editor shows a start step before reading the canvas.
            if (WaitForMainForm(() => mainForm.FrontmostWorkflowEditor?.ObjectCanvas.Items.OfType<InitialStepItem>().Any() == true))
                shown.Add(Ui(() =>
                {
                    var items = mainForm.FrontmostWorkflowEditor.ObjectCanvas.Items;
                    // Type names are sorted, so the order of the canvas items does not change the
                    // line.
                    return string.Join(", ", items.OfType<ImageItem>().Select(i => i.GetType().Name).OrderBy(n => n)) + ", " + items.OfType<SequenceArrow>().Count() + " arrows";
                }));
            return Close();
        }

        /// <summary>Tells whether the restored app's tab counts as unsaved (closing it then asks before its changes go).</summary>
        public List<string> RunForDirty(string cloudHost)
        {
            Start(cloudHost, DesignerHarness.Link);
            if (WaitForMainForm(() => mainForm.FrontmostWorkflowEditor?.ObjectCanvas.Items.OfType<InitialStepItem>().Any() == true))
                shown.Add(Ui(() => mainForm.FrontmostWorkflowEditor.IsDirty ? "unsaved" : "saved"));
            return Close();
        }

        protected override void AnswerDialogs()
        {
            // Looks only for a MessageBoxForm titled "Restore Unsaved". Any other dialog goes to
            // the base answer.
            var box = Forms().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm" && f.Text == "Restore Unsaved");
            // Removing "&" strips the mnemonic marker, so "&Yes" matches "Yes".
            var yes = box == null ? null : Field<Button[]>(box, "buttons").FirstOrDefault(b => b != null && b.Text.Replace("&", "") == "Yes");
            if (yes != null)
            {
                // The click runs through Invoke on the box's own thread.
                box.Invoke((Action)yes.PerformClick);
                shown.Add("Restore Unsaved answered Yes");
            }
            else
                base.AnswerDialogs();
        }
    }

    public class CanvasStepsRunner : DesignerRunner
    {
        /// <summary>
        /// Set by OpenCanvas. SubProcessRunner replaces both with the sub-process's editor and
        /// canvas, and Click and MenuItem act on whatever they hold at the time.
        /// </summary>
        protected WorkflowModelControl editor;
        protected ObjectCanvas canvas;

        public List<string> Run(string cloudHost)
        {
            if (!(OpenCanvas(cloudHost) is PointF start))
                return Close();
            // Workspace points, as the view may still move: steps to the upper left and right of the start.
            var scriptAt = new PointF(start.X - 150, start.Y - 100);
            // A start at (400, 300) gives the script at (250, 200), the end at (550, 200) and the
            // empty point at (400, 450).
            var endAt = new PointF(start.X + 150, start.Y - 100);
            // A spot below the start with nothing on it. Left clicks there end a label edit or an
            // arrow gesture.
            var empty = new PointF(start.X, start.Y + 150);
            try
            {
                // Right click on empty canvas, the menu's entry, the name typed, a click elsewhere.
                Click(MouseButtons.Right, scriptAt);
                MenuItem("createScriptStepToolStripMenuItem");
                // The name goes into the canvas's text box that the script entry opened. The next
                // left click elsewhere ends the edit.
                Ui(() => canvas.GetTextBox.Text = "Compute sum");
                Click(MouseButtons.Left, empty);
                Click(MouseButtons.Right, endAt);
                MenuItem("createTerminateItemToolStripMenuItem");
                Click(MouseButtons.Left, empty);
                // "At the click" means within one unit on both axes. Otherwise the actual centre
                // is printed.
                string Where(BoundedItem item, PointF at) => Math.Abs(item.Center.X - at.X) < 1 && Math.Abs(item.Center.Y - at.Y) < 1 ? " at the click" : " at " + item.Center;
                shown.Add(Ui(() =>
                {
                    var script = canvas.Items.OfType<ImageItem>().Single(i => i.GetType().Name == "ScriptTaskItem");
                    var label = canvas.GetTextLabelOrNull(script);
                    // The label counts as under the step when it is centred on X within one unit
                    // and its top lies below the step's bottom by less than 20.
                    return "ScriptTaskItem '" + label.Text + "'" + Where(script, scriptAt)
                        + (Math.Abs(label.Center.X - script.Center.X) < 1 && label.Bounds.Top > script.Bounds.Bottom && label.Bounds.Top < script.Bounds.Bottom + 20 ? ", label under it" : ", label at " + label.Center);
                }));
                shown.Add(Ui(() => "TerminateTaskItem" + Where(canvas.Items.OfType<TerminateTaskItem>().Single(), endAt)));

                // Right click on a step, "Add sequence arrow", a click on the next step.
                foreach (var (from, to) in new[] { (start, scriptAt), (scriptAt, endAt) })
                {
                    Click(MouseButtons.Right, from);
                    MenuItem("addSequenceArrowToolStripMenuItem");
                    Click(MouseButtons.Left, to);
                }
                // A missing TargetItem prints an empty name after the arrow.
                shown.AddRange(Ui(() => canvas.Items.OfType<SequenceArrow>().Select(a => a.SinkItem.GetType().Name + " -> " + a.TargetItem?.GetType().Name).ToList()));
            }
            catch (TargetInvocationException e)
            {
                shown.Add("failed: " + (e.InnerException?.ToString() ?? e.Message));
            }
            return Close();
        }

        /// <summary>Opens the app's canvas and gives its start step's centre (a workspace point); null when it did not open.</summary>
        protected PointF? OpenCanvas(string cloudHost)
        {
            Start(cloudHost, DesignerHarness.Link);
            // The predicate also assigns editor, so it holds the front editor once the wait
            // succeeds.
            if (!WaitForMainForm(() => (editor = mainForm.FrontmostWorkflowEditor) != null && editor.ObjectCanvas.Items.OfType<InitialStepItem>().Any()))
                return null;
            canvas = editor.ObjectCanvas;
            // The display's pointer off the canvas: its own moves would reach the canvas's handlers too.
            Ui(() => Cursor.Position = mainForm.PointToScreen(Point.Empty));
            // The centre is read on the UI thread and returned as a workspace point.
            return Ui(() => canvas.Items.OfType<InitialStepItem>().Single().Center);
        }

        /// <summary>
        /// The canvas's mouse handlers for a move to the point, a press and a release there, at once (a
        /// press held half a second on empty canvas starts panning it).
        /// </summary>
        protected void Click(MouseButtons button, PointF workspacePoint) =>
            Ui(() =>
            {
                // The workspace point is mapped to the point the canvas's mouse handlers receive.
                var at = canvas.ScreenPointAtWorkspacePoint(workspacePoint);
                // Move, press and release follow each other. The move carries no button and a
                // click count of 0, the press and release the given button and a count of 1.
                foreach (var (handler, buttons) in new[] { ("OnMouseMove", MouseButtons.None), ("OnMouseDown", button), ("OnMouseUp", button) })
                    typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(canvas, new object[] { new MouseEventArgs(buttons, buttons == MouseButtons.None ? 0 : 1, at.X, at.Y, 0) });
            });

        /// <summary>Clicks an entry of the context menu the canvas's handlers showed.</summary>
        protected void MenuItem(string name) =>
            Ui(() =>
            {
                var item = Field<ToolStripMenuItem>(editor, name);
                // Throws so that the runner's catch records a "failed" line instead of clicking an
                // entry that is not shown.
                if (!item.Owner.Visible)
                    throw new TargetInvocationException(name + "'s menu is not shown", null);
                item.PerformClick();
                // Hides the menu so that it does not stay open for the next click.
                item.Owner.Hide();
            });
    }

    /// <summary>
    /// An app whose user step has a sub-process holding a component step: the start and user steps in
    /// an online lane, the sub-process's item in the machine lane below it. The sub-process is opened
    /// with a double-click on its item, or twice from the Problems list.
    /// </summary>
    public class SubProcessRunner : CanvasStepsRunner
    {
        /// <summary>
        /// The id of the seeded component, shared with the fact that creates it in the store.
        /// </summary>
        public static readonly Guid Component = Guid.Parse("6f708192-a3b4-45c6-97d8-f90a1b2c3d11");

        public List<string> Run(string cloudHost, string what)
        {
            if (!(OpenCanvas(cloudHost) is PointF start))
                return Close();
            // parent keeps the app's editor, because editor is reassigned to the sub-process
            // editor once that opens.
            var parent = editor;
            // 250 below the start, past the lane boundary at start.Y + 100, so the sub-process
            // item lies in the machine lane.
            var subAt = new PointF(start.X + 150, start.Y + 250);
            try
            {
                // IncludedWorkflowItem is looked up by name, like the script item elsewhere.
                var component = (ImageItem)Activator.CreateInstance(typeof(InitialStepItem).Assembly.GetType("ElbeRix.Flow.Designer.CanvasItems.IncludedWorkflowItem"));
                var subItem = Ui(() =>
                {
                    editor.SetupSwimlanes(new List<Swimlane>
                    {
                        new TopSwimlane(start.Y + 100, new SwimlaneButton(), Color.LightBlue, SwimlaneMode.Online),
                        new BottomSwimlane(start.Y + 100, new SwimlaneButton(), Color.LightGray, SwimlaneMode.Machine),
                    });
                    // The same id links the user step's VerbSubTaskItem (VersionIdentifier) to the
                    // sub-process (SubworkflowIdentifier).
                    var id = Guid.NewGuid();
                    var user = new UserTaskItem
                    {
                        Center = new PointF(start.X + 150, start.Y),
                        Configuration = new UserInstructionCollection { Instructions = new InstructionBase[] { new VerbSubTaskItem { VersionIdentifier = id } } },
                    };
                    var sub = new SubworkflowItem { Center = subAt, Configuration = new SubworkflowConfiguration { SubworkflowIdentifier = id } };
                    component.Tag = new ComponentUsageConfiguration { ComponentId = Component };
                    // The component step and the sub-process's start step take positions inside
                    // the sub-process's own canvas.
                    component.Center = new PointF(300, 300);
                    sub.Configuration.Items.Add(new InitialStepItem { Size = new SizeF(48f, 48f), Center = new PointF(100, 300), Tag = new InitialStepConfiguration() });
                    sub.Configuration.Items.Add(component);
                    canvas.Add(user);
                    canvas.Add(sub);
                    // An AssociationArrow joins the sub-process item to its user step.
                    var arrow = new AssociationArrow { SinkItem = sub, TargetItem = user };
                    arrow.Points.Add(sub.Center);
                    arrow.Points.Add(user.Center);
                    canvas.Add(arrow);
                    var flow = new SequenceArrow { SinkItem = canvas.Items.OfType<InitialStepItem>().Single(), TargetItem = user };
                    flow.Points.Add(start);
                    flow.Points.Add(user.Center);
                    canvas.Add(flow);
                    return sub;
                });
                if (what == "asset")
                {
                    // Check for errors, the Problems panel slid up, and the sub-process's problem
                    // double-clicked there twice.
                    ClickTab(Ui(CanvasTab));
                    // Its result is not recorded. The check only fills the Problems list.
                    Check("");
                    ClickWhere(Ui(() => DockPanelOf(mainForm).Controls.OfType<WeifenLuo.WinFormsUI.Docking.AutoHideStripBase>().Single()), content => content == ErrorList());
                    var list = Field<ListView>(ErrorList(), "listView");
                    // The problem row is double-clicked twice, so the sub-process is asked to open
                    // twice.
                    for (var i = 0; i < 2; i++)
                        Ui(() =>
                        {
                            // Takes the first row whose problem belongs to an item inside the
                            // sub-process.
                            var row = list.Items.Cast<ListViewItem>().First(r => subItem.Configuration.Items.Contains(((WorkflowProblem)r.Tag).ImageItemOrNull));
                            // Clearing the selection first leaves only that row selected for the
                            // double-click.
                            list.SelectedItems.Clear();
                            row.Selected = true;
                            typeof(Control).GetMethod("OnMouseDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance)
                                .Invoke(list, new object[] { new MouseEventArgs(MouseButtons.Left, 2, row.Bounds.X + 1, row.Bounds.Y + 1, 0) });
                        });
                }
                else
                {
                    // The left click selects the sub-process item.
                    Click(MouseButtons.Left, subAt);
                    // The double-click is queued with BeginInvoke, so Ui returns before it runs
                    // and the opened editor is then waited for.
                    Ui(() => canvas.BeginInvoke((Action)(() => typeof(Control).GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(canvas, new object[] { EventArgs.Empty }))));
                }
                // Waits for a WorkflowModelControl among the parent editor's controls that shows a
                // start step, and takes it as editor.
                if (!WaitFor(() => Ui(() => (editor = parent.Controls.OfType<WorkflowModelControl>().FirstOrDefault()) != null && editor.ObjectCanvas.Items.OfType<InitialStepItem>().Any()), 20))
                {
                    shown.Add("failed: the sub-process did not open");
                    return Close();
                }
                canvas = editor.ObjectCanvas;
                var subStart = Ui(() => canvas.Items.OfType<InitialStepItem>().Single());
                switch (what)
                {
                    case "lane":
                        // Expected to be Machine, after the lane the sub-process item lies in.
                        shown.Add("sub-process start step: " + Ui(() => subStart.SwimlaneMode));
                        break;
                    case "menu":
                        // A right click on empty canvas, 100 right of and 100 above the
                        // sub-process's start step.
                        Click(MouseButtons.Right, new PointF(subStart.Center.X + 100, subStart.Center.Y - 100));
                        shown.AddRange(Ui(() =>
                        {
                            var entries = new[] { "createUserTaskToolStripMenuItem", "createCheckpointToolStripMenuItem", "createEventStepToolStripMenuItem", "createScriptStepToolStripMenuItem" }
                                .Select(EditorField<ToolStripMenuItem>).ToList();
                            // When the first entry's menu is not visible, a single failed line
                            // replaces the four entries.
                            var texts = entries[0].Owner.Visible ? entries.Select(e => e.Text + ": " + (e.Enabled ? "on" : "off")).ToList() : new List<string> { "failed: no menu shown" };
                            entries[0].Owner.Hide();
                            return texts;
                        }));
                        break;
                    case "asset":
                        var opened = 0;
                        // Counts each ComponentOpened the parent editor raises. The handler is
                        // added on the UI thread.
                        Ui(() => parent.ComponentOpened += (sender, asset) => opened++);
                        Click(MouseButtons.Right, Ui(() => component.Center));
                        shown.Add(Ui(() =>
                        {
                            // The step's menu: the item menu's entries merged into the connectable item menu.
                            var menu = EditorField<ContextMenuStrip>("connectableItemContextMenu");
                            var entry = EditorField<ToolStripMenuItem>("editComponentToolStripMenuItem");
                            // The Edit entry must sit in the shown menu and be Available before it
                            // is clicked.
                            if (!menu.Visible || !menu.Items.Contains(entry) || !entry.Available)
                                return "failed: no Edit entry shown";
                            entry.PerformClick();
                            menu.Hide();
                            // A count of 1 means the two openings from the Problems list did not
                            // open the asset again.
                            return "asset opened " + opened + " time(s)";
                        }));
                        break;
                }
            }
            catch (TargetInvocationException e)
            {
                shown.Add("failed: " + (e.InnerException?.ToString() ?? e.Message));
            }
            return Close();
        }

        /// <summary>A field the editor's designer code made (the sub-process editor is a kind of editor).</summary>
        private T EditorField<T>(string name) =>
            (T)typeof(WorkflowModelControl).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(editor);
    }
}
