/*
 * Runs the designer's error check and collects what it reports. Each AnalysisRunner and
 * LaneCrossingRunner method opens the app by its link, builds steps on the canvas inside Ui calls,
 * and appends each Check result and other observations to shown. The facts compare that list, in
 * order, with the expected lines. Two facts skip the UI: they call FindProblems and GetOutput on
 * user instructions directly against a WorkflowVariableCollection.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Dockables;
using ElbeRix.Flow.Designer.Forms;
using ElbeRix.Flow.Designer.StepConfiguration;
using ElbeRix.Flow.Designer.StepConfiguration.Rest;
using ElbeRix.Flow.Designer.StepConfiguration.User;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Model.Variables;
using Engine.Scripting2;
using Engine.Scripting2.Typing;
using WeifenLuo.WinFormsUI.Docking;
using Xunit;

namespace ElbeRix.Flow.Designer.Tests
{
    /// <summary>
    /// Workflow > Check for errors on the canvas of an app whose link is opened while the Welcome tab
    /// is open, once its tab is clicked: the analysis and its problems list in the Problems panel.
    /// </summary>
    public class AnalysisTests
    {
        /// <summary>
        /// The expected list pairs one to one with the shown.Add calls in AnalysisRunner.Run, in
        /// order: two tab lines, three Check results, then the panel line.
        /// </summary>
        [Fact]
        public void CheckForErrorsListsAMissingEndAndAScriptTypeErrorAndNothingOnceFixed()
        {
            var seen = Run();

            // Assert.Equal compares element by element, so an extra, missing or reordered line in
            // shown fails the fact.
            Assert.Equal(new[]
            {
                // The menus follow the tab clicked.
                "Welcome: Edit off",
                "Test App: Edit on",
                // A new app: its start step leads nowhere.
                "blocker Missing end step @ InitialStepItem",
                // start -> script -> end, the script adding text to a number.
                "blocker Expected a 'number', but the term has type 'text'. @ ScriptTaskItem",
                // The script fixed: nothing to list.
                "",
                // The Problems panel slides up with its list.
                "Problems panel shown",
            }, seen);
        }

        [Fact]
        public void ImageSelectionWhoseOldSourceIsNotATableIsABlockerAndYieldsNothing()
        {
            // The variable space holds only the number "total", so the Source path below names a
            // variable that is not a table.
            var space = new WorkflowVariableCollection(SimpleVariable.Number("total"));
            var image = new ImageSelectionInstruction { Source = new DesignerVariableUsage { Path = { "total" } }, Target = "pick" };

            // Only the problem texts are compared, so the problem's severity is not checked here.
            Assert.Equal(new[] { "Image Selection input requires a Table Variable to be selected" },
                image.FindProblems(space, null, EmptyEnvironment<IModule<Symbol>>.Instance).Select(p => p.Text).ToArray());
            // The same instruction, as the only entry of a collection, contributes no output
            // variable.
            Assert.Empty(new UserInstructionCollection { Instructions = new InstructionBase[] { image } }
                .GetOutput(null, space, null, EmptyEnvironment<IModule<Symbol>>.Instance, null));
        }

        [Fact]
        public void ListSelectionWithAnEmptySourceReferenceYieldsARowOfItsSourceTable()
        {
            // A table "orders" whose one column is the text "id".
            var space = new WorkflowVariableCollection(new TableVariable("orders", new WorkflowVariable[] { SimpleVariable.Text("id") }));
            // SourceReference is a fresh VariableOrExpression while Source names the table, so the
            // output must come from Source.
            var list = new ListSelection { SourceReference = new VariableOrExpression(), Source = new DesignerVariableUsage { Path = { "orders" } }, Target = "order" };

            var output = new UserInstructionCollection { Instructions = new InstructionBase[] { list } }
                .GetOutput(null, space, null, EmptyEnvironment<IModule<Symbol>>.Instance, null);
            // Each output is turned into "name: member keys". "order: id" therefore means one
            // record named after Target whose members are the table's columns.
            Assert.Equal(new[] { "order: id" }, output.Select(v => v.Name + ": " + string.Join(", ", ((RecordVariable)v).Members.Keys)).ToArray());
        }

        [Fact]
        public void CheckForErrorsListsATypeErrorInAPostStepsJsonBody()
        {
            Assert.Equal(new[] { "blocker Expected a 'number', but the term has type 'text'. @ RestCallItem" },
                DesignerHarness.Run<AnalysisRunner>((runner, host) => runner.RunRestBody(host)));
        }

        [Fact]
        public void CheckForErrorsListsTheProblemsOfAnArrowFromOutsideTheLanesIntoALane()
        {
            // Problems are joined with " | " so that any extra one shows up in the failure
            // message. Only the script's missing end is expected, and nothing for the arrow that
            // crosses into the lane.
            Assert.Equal("blocker Missing end step @ ScriptTaskItem",
                string.Join(" | ", DesignerHarness.Run<LaneCrossingRunner>((runner, host) => runner.Run(host))));
        }

        private static List<string> Run() =>
            DesignerHarness.Run<AnalysisRunner>((runner, host) => runner.Run(host));
    }

    public class AnalysisRunner : DesignerRunner
    {
        /// <summary>
        /// Collects two tab lines, three Check results and the panel line, matching the first fact.
        /// </summary>
        public List<string> Run(string cloudHost)
        {
            // Nothing is driven unless StartThenOpenLink returns true. Either way the result of
            // Close is returned.
            if (StartThenOpenLink(cloudHost))
            {
                try
                {
                    // The Welcome tab is clicked before the canvas tab. After each click the Edit
                    // menu's Enabled state is read, so the two lines show which tab the menus
                    // follow.
                    foreach (var tab in new IDockContent[] { Ui(() => DockPanelOf(mainForm).Contents.OfType<WelcomeDockable>().Single()), Ui(CanvasTab) })
                    {
                        ClickTab(tab);
                        shown.Add(Ui(() => tab.DockHandler.TabText + ": Edit " + (Field<ToolStripMenuItem>(mainForm, "editToolStripMenuItem").Enabled ? "on" : "off")));
                    }
                    // The problems list is bound to the canvas tab's editor.
                    WaitFor(() => Ui(() => mainForm.FrontmostWorkflowEditor != null && ErrorList().GetType().GetProperty("WorkflowEditor").GetValue(ErrorList()) == mainForm.FrontmostWorkflowEditor));
                    // The first check runs on the fresh canvas, which holds only its start step.
                    shown.Add(Check(""));
                    var canvas = mainForm.FrontmostWorkflowEditor.ObjectCanvas;
                    // ScriptTaskItem is looked up by name in the assembly that holds
                    // InitialStepItem. Activator.CreateInstance(Type) needs a public parameterless
                    // constructor.
                    var script = (ImageItem)Activator.CreateInstance(typeof(InitialStepItem).Assembly.GetType("ElbeRix.Flow.Designer.CanvasItems.ScriptTaskItem"));
                    // Adding the text 'a' to 1 is what yields the type error. TargetVariableName
                    // gives the result a target.
                    var configuration = new ScriptTaskConfiguration { Script = "return 1 + 'a'", TargetVariableName = "total" };
                    Ui(() =>
                    {
                        var start = canvas.Items.OfType<InitialStepItem>().Single();
                        script.Tag = configuration;
                        // The steps sit 150 apart on the start step's row. A start at (100, 200)
                        // puts the script at (250, 200) and the end at (400, 200).
                        script.Center = new PointF(start.Center.X + 150, start.Center.Y);
                        var end = new TerminateTaskItem { Center = new PointF(start.Center.X + 300, start.Center.Y) };
                        canvas.Add(script);
                        canvas.Add(end);
                        // Each arrow is added after both of the items it joins.
                        canvas.Add(Arrow(start, script));
                        canvas.Add(Arrow(script, end));
                    });
                    // Each later Check is handed the line recorded just before it.
                    shown.Add(Check(shown.Last()));
                    // The script item's Tag is this same configuration object, so the next Check
                    // sees "return 1 + 2" and is expected to list nothing.
                    configuration.Script = "return 1 + 2";
                    shown.Add(Check(shown.Last()));
                    // Clicks the auto-hide strip at the Problems list's tab, which slides that
                    // panel up.
                    ClickWhere(Ui(() => DockPanelOf(mainForm).Controls.OfType<AutoHideStripBase>().Single()), content => content == ErrorList());
                    // A height above zero means at least part of the list view is on screen and
                    // not cut off by a collapsed parent.
                    shown.Add(Ui(() => ShownArea(Field<ListView>(ErrorList(), "listView")).Height > 0) ? "Problems panel shown" : "Problems panel blank");
                }
                catch (Exception e) { shown.Add("failed: " + e); }
            }
            return Close();
        }

        /// <summary>start -> POST step with a JSON body adding text to a number -> end, then Check for errors.</summary>
        public List<string> RunRestBody(string cloudHost)
        {
            if (StartThenOpenLink(cloudHost))
            {
                try
                {
                    // Only the canvas tab is clicked here, so the result holds no tab lines.
                    ClickTab(Ui(CanvasTab));
                    WaitFor(() => Ui(() => mainForm.FrontmostWorkflowEditor != null && ErrorList().GetType().GetProperty("WorkflowEditor").GetValue(ErrorList()) == mainForm.FrontmostWorkflowEditor));
                    var canvas = mainForm.FrontmostWorkflowEditor.ObjectCanvas;
                    Ui(() =>
                    {
                        var start = canvas.Items.OfType<InitialStepItem>().Single();
                        var rest = new RestCallItem { Center = new PointF(start.Center.X + 150, start.Center.Y) };
                        // The JSON body "{ total: 1 + 'a' }" carries the type error. Method, URL,
                        // target, response type and result type are set as well.
                        rest.Tag = new RestCallConfiguration { Method = RestMethod.POST, UrlExpression = "/orders", TargetVariableName = "reply", BodyType = RestRequestBodyType.JsonSerialized, BodyExpression = "{ total: 1 + 'a' }", ResponseType = RestResponseType.Text, ResultTypeExpression = "{}" };
                        var end = new TerminateTaskItem { Center = new PointF(start.Center.X + 300, start.Center.Y) };
                        canvas.Add(rest);
                        canvas.Add(end);
                        canvas.Add(Arrow(start, rest));
                        canvas.Add(Arrow(rest, end));
                    });
                    // Only this one Check result is recorded, matching the single expected line.
                    shown.Add(Check(""));
                }
                catch (Exception e) { shown.Add("failed: " + e); }
            }
            return Close();
        }

        /// <summary>
        /// Builds a two-point straight arrow between the item centres. The arrow leaves SinkItem
        /// (from) and enters TargetItem (to).
        /// </summary>
        private static SequenceArrow Arrow(ImageItem from, ImageItem to)
        {
            var arrow = new SequenceArrow();
            arrow.Points.Add(from.Center);
            arrow.Points.Add(to.Center);
            arrow.SinkItem = from;
            arrow.TargetItem = to;
            return arrow;
        }

        /// <summary>The part of a control's area on the screen that no parent cuts off.</summary>
        private static Rectangle ShownArea(Control control)
        {
            // A control that is not Visible starts empty. In Windows Forms, Visible is also false
            // when any parent is hidden.
            var area = control.Visible ? control.RectangleToScreen(control.ClientRectangle) : Rectangle.Empty;
            // Each ancestor's client area, in screen coordinates, trims the rectangle. A list at
            // (0, 500, 300x200) inside a parent at (0, 0, 300x600) keeps (0, 500, 300x100).
            for (var parent = control.Parent; parent != null; parent = parent.Parent)
                area.Intersect(parent.RectangleToScreen(parent.ClientRectangle));
            return area;
        }
    }

    /// <summary>
    /// An app whose one lane (as a saved diagram may hold) lies below its start step: an arrow from the
    /// start step to a script step in the lane, then Workflow > Check for errors.
    /// </summary>
    public class LaneCrossingRunner : CanvasStepsRunner
    {
        public List<string> Run(string cloudHost)
        {
            // OpenCanvas gives null when the canvas did not open. The pattern then fails and only
            // Close runs.
            if (!(OpenCanvas(cloudHost) is PointF start))
                return Close();
            try
            {
                var script = (ImageItem)Activator.CreateInstance(typeof(InitialStepItem).Assembly.GetType("ElbeRix.Flow.Designer.CanvasItems.ScriptTaskItem"));
                Ui(() =>
                {
                    // One middle lane spans start.Y + 50 to start.Y + 200. The start step lies
                    // above it and the script, at start.Y + 100, lies inside it.
                    editor.SetupSwimlanes(new List<Canvas.Swimlanes.Swimlane> { new Canvas.Swimlanes.MiddleSwimlane(start.Y + 50, start.Y + 200, new Canvas.Swimlanes.SwimlaneButton(), Color.LightBlue, Canvas.Swimlanes.SwimlaneMode.Online) });
                    script.Tag = new ScriptTaskConfiguration { Script = "return 1", TargetVariableName = "total" };
                    script.Center = new PointF(start.X + 150, start.Y + 100);
                    canvas.Add(script);
                    // No end step is added, so the script step leads nowhere. That is the one
                    // problem expected.
                    var arrow = new SequenceArrow { SinkItem = canvas.Items.OfType<InitialStepItem>().Single(), TargetItem = script };
                    arrow.Points.Add(start);
                    arrow.Points.Add(script.Center);
                    canvas.Add(arrow);
                });
                shown.Add(Check(""));
            }
            catch (Exception e) { shown.Add("failed: " + e); }
            return Close();
        }
    }
}
