using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ElbeRix.Flow.Designer.Canvas;
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Controls.WorkflowModel;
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
            using (var server = DesignerHarness.StartServer(DesignerHarness.NewStore()))
            {
                DesignerHarness.Run<CanvasStepsRunner>(server, (runner, host) => runner.Run(host));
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
    }

    /// <summary>Opens the app again after a run that left changes unsaved, and answers Yes to restoring them.</summary>
    public class RestoreRunner : DesignerRunner
    {
        public List<string> Run(string cloudHost)
        {
            Start(cloudHost, DesignerHarness.Link);
            if (WaitForMainForm(() => mainForm.FrontmostWorkflowEditor?.ObjectCanvas.Items.OfType<InitialStepItem>().Any() == true))
                shown.Add(Ui(() =>
                {
                    var items = mainForm.FrontmostWorkflowEditor.ObjectCanvas.Items;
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
            var box = Forms().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm" && f.Text == "Restore Unsaved");
            var yes = box == null ? null : Field<Button[]>(box, "buttons").FirstOrDefault(b => b != null && b.Text.Replace("&", "") == "Yes");
            if (yes != null)
            {
                box.Invoke((Action)yes.PerformClick);
                shown.Add("Restore Unsaved answered Yes");
            }
            else
                base.AnswerDialogs();
        }
    }

    public class CanvasStepsRunner : DesignerRunner
    {
        protected WorkflowModelControl editor;
        protected ObjectCanvas canvas;

        public List<string> Run(string cloudHost)
        {
            if (!(OpenCanvas(cloudHost) is PointF start))
                return Close();
            // Workspace points, as the view may still move: steps to the upper left and right of the start.
            var scriptAt = new PointF(start.X - 150, start.Y - 100);
            var endAt = new PointF(start.X + 150, start.Y - 100);
            var empty = new PointF(start.X, start.Y + 150);
            try
            {
                // Right click on empty canvas, the menu's entry, the name typed, a click elsewhere.
                Click(MouseButtons.Right, scriptAt);
                MenuItem("createScriptStepToolStripMenuItem");
                Ui(() => canvas.GetTextBox.Text = "Compute sum");
                Click(MouseButtons.Left, empty);
                Click(MouseButtons.Right, endAt);
                MenuItem("createTerminateItemToolStripMenuItem");
                Click(MouseButtons.Left, empty);
                string Where(BoundedItem item, PointF at) => Math.Abs(item.Center.X - at.X) < 1 && Math.Abs(item.Center.Y - at.Y) < 1 ? " at the click" : " at " + item.Center;
                shown.Add(Ui(() =>
                {
                    var script = canvas.Items.OfType<ImageItem>().Single(i => i.GetType().Name == "ScriptTaskItem");
                    var label = canvas.GetTextLabelOrNull(script);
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
            if (!WaitForMainForm(() => (editor = mainForm.FrontmostWorkflowEditor) != null && editor.ObjectCanvas.Items.OfType<InitialStepItem>().Any()))
                return null;
            canvas = editor.ObjectCanvas;
            // The display's pointer off the canvas: its own moves would reach the canvas's handlers too.
            Ui(() => Cursor.Position = mainForm.PointToScreen(Point.Empty));
            return Ui(() => canvas.Items.OfType<InitialStepItem>().Single().Center);
        }

        /// <summary>
        /// The canvas's mouse handlers for a move to the point, a press and a release there, at once (a
        /// press held half a second on empty canvas starts panning it).
        /// </summary>
        protected void Click(MouseButtons button, PointF workspacePoint) =>
            Ui(() =>
            {
                var at = canvas.ScreenPointAtWorkspacePoint(workspacePoint);
                foreach (var (handler, buttons) in new[] { ("OnMouseMove", MouseButtons.None), ("OnMouseDown", button), ("OnMouseUp", button) })
                    typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(canvas, new object[] { new MouseEventArgs(buttons, buttons == MouseButtons.None ? 0 : 1, at.X, at.Y, 0) });
            });

        /// <summary>Clicks an entry of the context menu the canvas's handlers showed.</summary>
        protected void MenuItem(string name) =>
            Ui(() =>
            {
                var item = Field<ToolStripMenuItem>(editor, name);
                if (!item.Owner.Visible)
                    throw new TargetInvocationException(name + "'s menu is not shown", null);
                item.PerformClick();
                item.Owner.Hide();
            });
    }
}
