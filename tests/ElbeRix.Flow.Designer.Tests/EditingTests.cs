using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Controls;
using ElbeRix.Flow.Designer.Forms;
using Xunit;

namespace ElbeRix.Flow.Designer.Tests
{
    /// <summary>
    /// The Edit menu on the canvas of an app opened by its link, and Tools > FlowScript Playground, in the
    /// designer started through Program.Main (by DesignerHarness).
    /// </summary>
    public class EditingTests
    {
        [Fact]
        public void CopyAndPasteGiveASecondStepWithANewKeyThatUndoTakesBackAndRedoBringsAgain()
        {
            Assert.Equal(new[] { "steps 1", "steps 2, keys 2", "steps 1", "steps 2, keys 2" }, Run(nameof(EditingRunner.CopyPaste)));
        }

        [Fact]
        public void PlaygroundRunsAScriptAndShowsItsResultOrItsError()
        {
            Assert.Equal(new[] { "result: 9", "error: Unknown member 'b'" }, Run(nameof(EditingRunner.Playground)));
        }

        [Fact]
        public void SelectAllCopyPasteLeavesTheStartStepSingleAndAnEmptyPasteKeepsTheUndoHistory()
        {
            // The start step copied alone pastes nothing, and that paste leaves the undo history as it was.
            Assert.Equal(new[] { "start steps 1, steps 2, undo Paste Item, redo ", "start steps 1, steps 1, undo , redo Paste Item", "start steps 1, steps 1, undo , redo Paste Item" },
                Run(nameof(EditingRunner.StartStepStaysSingle)));
        }

        private static List<string> Run(string scenario) =>
            DesignerHarness.Run<EditingRunner>((runner, host) => runner.Run(host, scenario));
    }

    public class EditingRunner : DesignerRunner
    {
        /// <summary>Opens the link in the designer, plays the scenario on its UI thread, and gives what it saw.</summary>
        public List<string> Run(string cloudHost, string scenario)
        {
            Start(cloudHost, DesignerHarness.Link);
            if (WaitForMainForm(() => mainForm.FrontmostWorkflowEditor != null))
            {
                try { shown.AddRange((IEnumerable<string>)GetType().GetMethod(scenario).Invoke(this, null)); }
                catch (TargetInvocationException e) { shown.Add("failed: " + e.InnerException); }
            }
            return Close();
        }

        public List<string> CopyPaste()
        {
            var seen = new List<string>();
            var canvas = Ui(() => mainForm.FrontmostWorkflowEditor.ObjectCanvas);
            var step = new UserTaskItem { Center = new PointF(300, 200) };
            string Steps() => Ui(() => "steps " + canvas.Items.OfType<UserTaskItem>().Count());
            Ui(() =>
            {
                canvas.Add(step);
                canvas.SelectItem(step, false);
                canvas.Focus();
            });
            seen.Add(Steps());
            Click("copyToolStripMenuItem");
            Click("pasteToolStripMenuItem");
            seen.Add(Steps() + ", keys " + Ui(() => canvas.Items.OfType<UserTaskItem>().Select(i => i.Key).Distinct().Count()));
            Click("undoToolStripMenuItem");
            seen.Add(Steps());
            Click("redoToolStripMenuItem");
            seen.Add(Steps() + ", keys " + Ui(() => canvas.Items.OfType<UserTaskItem>().Select(i => i.Key).Distinct().Count()));
            return seen;
        }

        public List<string> StartStepStaysSingle()
        {
            var seen = new List<string>();
            var canvas = Ui(() => mainForm.FrontmostWorkflowEditor.ObjectCanvas);
            string State() => Ui(() => "start steps " + canvas.Items.OfType<InitialStepItem>().Count() + ", steps " + canvas.Items.OfType<UserTaskItem>().Count() + ", undo " + canvas.UndoText + ", redo " + canvas.RedoText);
            Ui(() =>
            {
                canvas.Add(new UserTaskItem { Center = new PointF(300, 200) });
                canvas.Focus();
            });
            Click("selectAllMenuItem");
            Click("copyToolStripMenuItem");
            Click("pasteToolStripMenuItem");
            seen.Add(State());
            Click("undoToolStripMenuItem");
            seen.Add(State());
            Ui(() => canvas.SelectItem(canvas.Items.OfType<InitialStepItem>().Single(), false));
            Click("copyToolStripMenuItem");
            Click("pasteToolStripMenuItem");
            seen.Add(State());
            return seen;
        }

        public List<string> Playground()
        {
            var seen = new List<string>();
            Click("flowScriptPlaygroundToolStripMenuItem");
            var playground = Forms().OfType<PlaygroundForm>().Single();
            foreach (var script in new[] { "let x = 1 + 2\nreturn x * 3", "let r = { a: 1 }\nreturn r.b" })
            {
                var results = Ui(() =>
                {
                    Field<SciCodeEditorControl>(playground, "_editor").Text = script;
                    var view = Field<Control>(playground, "_resultsView");
                    view.Text = "";
                    return view;
                });
                // Not waited for: an error shows a modal message box.
                playground.BeginInvoke((Action)Field<Button>(playground, "runButton").PerformClick);
                var deadline = DateTime.Now.AddSeconds(30);
                while (DateTime.Now < deadline)
                {
                    Thread.Sleep(200);
                    var text = Ui(() => results.Text);
                    var box = Forms().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
                    if (text != "")
                        seen.Add("result: " + text);
                    else if (box != null)
                        seen.Add("error: " + Ui(() =>
                        {
                            box.Close();
                            return MessageText(box);
                        }));
                    else
                        continue;
                    break;
                }
            }
            return seen;
        }

        private void Click(string menuItem) =>
            Ui(() => Field<ToolStripMenuItem>(mainForm, menuItem).PerformClick());
    }
}
