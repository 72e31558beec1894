using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Controls;
using ElbeRix.Flow.Designer.Controls.DragFount;
using ElbeRix.Flow.Designer.Dockables;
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
            // A single step is added; copy and paste give two steps with two distinct keys, undo
            // takes the copy back, and redo brings it again with its keys still distinct.
            Assert.Equal(new[] { "steps 1", "steps 2, keys 2", "steps 1", "steps 2, keys 2" }, Run(nameof(EditingRunner.CopyPaste)));
        }

        [Fact]
        public void PlaygroundRunsAScriptOnCtrlReturnAndShowsItsResultOrItsErrorWithItsPlace()
        {
            // The second script adds text to a number, so its run shows a message box with the
            // coercion error, and the editor then marks 'a' with a type message.
            Assert.Equal(new[] { "result: 3", "error: Could not coerce value to number", "marked 'a': Expected a 'number', but the term has type 'text'." },
                Run(nameof(EditingRunner.Playground)));
        }

        [Fact]
        public void PlaygroundResultSavedWithCtrlSIsAVariableALaterScriptReads()
        {
            // Ctrl+S after the first run saves its result 3 under the name x, so the later script
            // "return x * 2" gives 6.
            Assert.Equal(new[] { "result: 3", "saved: x", "result: 6" }, Run(nameof(EditingRunner.PlaygroundSavedVariable)));
        }

        [Fact]
        public void SelectAllCopyPasteLeavesTheStartStepSingleAndAnEmptyPasteKeepsTheUndoHistory()
        {
            // The start step copied alone pastes nothing, and that paste leaves the undo history as it was.
            Assert.Equal(new[] { "start steps 1, steps 2, undo Paste Item, redo ", "start steps 1, steps 1, undo , redo Paste Item", "start steps 1, steps 1, undo , redo Paste Item" },
                Run(nameof(EditingRunner.StartStepStaysSingle)));
        }

        [Fact]
        public void AnEndStepDroppedFromTheStepsPanelIsTakenBackByUndo()
        {
            // The drop adds one terminate step, recorded as "Create Item"; undo removes it and
            // leaves the undo text empty.
            Assert.Equal(new[] { "end steps 1, undo Create Item", "end steps 0, undo " }, Run(nameof(EditingRunner.DropEndStep)));
        }

        /// <summary>
        /// The scenario name must match a public method of EditingRunner that takes no arguments
        /// and returns a List&lt;string&gt;.
        /// </summary>
        private static List<string> Run(string scenario) =>
            DesignerHarness.Run<EditingRunner>((runner, host) => runner.Run(host, scenario));
    }

    public class EditingRunner : DesignerRunner
    {
        /// <summary>Opens the link in the designer, plays the scenario on its UI thread, and gives what it saw.</summary>
        public List<string> Run(string cloudHost, string scenario)
        {
            // With the link as its argument, the designer opens the app itself, without a second
            // start.
            Start(cloudHost, DesignerHarness.Link);
            // If the editor never shows, no scenario runs, but Close still runs and reports an
            // exception thrown by Program.Main.
            if (WaitForMainForm(() => mainForm.FrontmostWorkflowEditor != null))
            {
                // Reflection wraps a scenario's exception; its inner one becomes a "failed: "
                // entry, which DesignerHarness.Run asserts against.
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
                // The step is selected so that Copy takes it.
                canvas.SelectItem(step, false);
                canvas.Focus();
            });
            seen.Add(Steps());
            Click("copyToolStripMenuItem");
            Click("pasteToolStripMenuItem");
            // The count of distinct keys tells whether the pasted step got a key of its own: 2 for
            // two steps means it did, 1 would mean both share one.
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
            // Gives lines such as "start steps 1, steps 2, undo Paste Item, redo ".
            string State() => Ui(() => "start steps " + canvas.Items.OfType<InitialStepItem>().Count() + ", steps " + canvas.Items.OfType<UserTaskItem>().Count() + ", undo " + canvas.UndoText + ", redo " + canvas.RedoText);
            Ui(() =>
            {
                canvas.Add(new UserTaskItem { Center = new PointF(300, 200) });
                canvas.Focus();
            });
            // Select All takes the start step as well; the expected result still has one start
            // step after the paste, with two user steps.
            Click("selectAllMenuItem");
            Click("copyToolStripMenuItem");
            Click("pasteToolStripMenuItem");
            seen.Add(State());
            Click("undoToolStripMenuItem");
            seen.Add(State());
            // The start step alone is copied; the expected results show this paste changes neither
            // the items nor the undo and redo texts.
            Ui(() => canvas.SelectItem(canvas.Items.OfType<InitialStepItem>().Single(), false));
            Click("copyToolStripMenuItem");
            Click("pasteToolStripMenuItem");
            seen.Add(State());
            return seen;
        }

        public List<string> DropEndStep()
        {
            var seen = new List<string>();
            var tab = Ui(CanvasTab);
            var canvas = Ui(() => tab.WorkflowEditor.ObjectCanvas);
            string State() => Ui(() => "end steps " + canvas.Items.OfType<TerminateTaskItem>().Count() + ", undo " + canvas.UndoText);
            // Called through UiAnswering so that a message box StartEdit shows is closed instead
            // of holding up the UI thread; its returned value is dropped.
            UiAnswering(() => { _ = tab.StartEdit(false); return 0; });
            WaitFor(() => Ui(() => canvas.InEditMode));
            var steps = Ui(() => DockPanelOf(mainForm).Contents.OfType<FlowElementsDockable>().First());
            // The End row is found by its text among the items of the Steps panel's private drag
            // source.
            var end = Ui(() => Field<DragFount>(steps, "dragFount").Items.First(i => i.Text == "End"));
            Ui(() =>
            {
                // The End row's drag as the Steps panel hands it over, entering and moving over the editor before the drop.
                var xml = (string)end.GetType().GetProperty("XmlData").GetValue(end);
                // The data is stored under the full name of PasteBucket, Copy is the only effect
                // allowed, and the effect starts as None.
                var args = new DragEventArgs(new DataObject(typeof(PasteBucket).FullName, new PasteBucket { XmlData = xml }), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.None);
                // Enter always runs; Over and Drop run only once the editor has set an effect, as
                // a real drag stops where its target refuses it.
                foreach (var step in new[] { "OnDragEnter", "OnDragOver", "OnDragDrop" })
                    if (step == "OnDragEnter" || args.Effect != DragDropEffects.None)
                        typeof(Control).GetMethod(step, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tab.WorkflowEditor, new object[] { args });
            });
            seen.Add(State());
            Click("undoToolStripMenuItem");
            seen.Add(State());
            return seen;
        }

        public List<string> Playground()
        {
            var playground = OpenPlayground();
            var seen = new List<string> { RunScript(playground, "return 1 + 2"), RunScript(playground, "return 1 + 'a'") };
            // The editor marks the error's place in red and tells its message when the mouse rests there.
            var editor = Field<SciCodeEditorControl>(playground, "_editor");
            // The error marks may come after the message box was answered, so they are waited for.
            WaitFor(() => Ui(() => editor.CurrentErrors.Any()));
            // Start and Length cut the marked text out of the editor's text, e.g. 'a' in "return 1
            // + 'a'".
            seen.AddRange(Ui(() => editor.CurrentErrors.Select(e => "marked " + editor.Text.Substring(e.Start, e.Length) + ": " + e.Item.Message).ToList()));
            return seen;
        }

        public List<string> PlaygroundSavedVariable()
        {
            var playground = OpenPlayground();
            var seen = new List<string> { RunScript(playground, "return 1 + 2") };
            Press(playground, "^s");
            // Null when the name dialog does not show within 60 seconds; then no "saved" line is
            // added and the list lacks it.
            var dialog = WaitFor(() => Forms().OfType<VariableNameForm>().Any(f => f.Visible)) ? Forms().OfType<VariableNameForm>().Single() : null;
            if (dialog != null)
            {
                // The name typed, then OK clicked (Cancel if the name did not go in, so that the dialog does not stay open).
                Press(dialog, Field<TextBox>(dialog, "nameTextBox"), "x");
                // OK becomes enabled only once the typed name is in the box.
                var typed = WaitFor(() => Ui(() => Field<Button>(dialog, "okButton").Enabled));
                Ui(() => Field<Button>(dialog, typed ? "okButton" : "cancelButton").PerformClick());
                // The saved variable shows as a control in this panel; waiting for it keeps the
                // later script from running before x exists.
                WaitFor(() => Ui(() => Field<FlowLayoutPanel>(playground, "savedVarsLayout").Controls.Count > 0));
                seen.Add("saved: " + Ui(() => string.Join(", ", Field<FlowLayoutPanel>(playground, "savedVarsLayout").Controls.OfType<PlaygroundVariableControl>().Select(c => c.VariableName))));
            }
            seen.Add(RunScript(playground, "return x * 2"));
            return seen;
        }

        private PlaygroundForm OpenPlayground()
        {
            Click("flowScriptPlaygroundToolStripMenuItem");
            // Single throws unless exactly one playground is open, and Run records that as a
            // failure.
            return Forms().OfType<PlaygroundForm>().Single();
        }

        /// <summary>Puts the script in the playground's editor and presses Ctrl+Return there; gives the result shown or the message box's text.</summary>
        private string RunScript(PlaygroundForm playground, string script)
        {
            var results = Ui(() =>
            {
                // The results view is emptied first, so that any text it holds later is this
                // script's result.
                Field<SciCodeEditorControl>(playground, "_editor").Text = script;
                var view = Field<Control>(playground, "_resultsView");
                view.Text = "";
                return view;
            });
            // SendKeys notation for Ctrl+Return.
            Press(playground, "^{ENTER}");
            // Polls every 200 ms for up to 30 seconds; a result text is taken before a message
            // box.
            var deadline = DateTime.Now.AddSeconds(30);
            while (DateTime.Now < deadline)
            {
                Thread.Sleep(200);
                var text = Ui(() => results.Text);
                var box = Forms().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
                if (text != "")
                    return "result: " + text;
                if (box != null)
                    return "error: " + Ui(() =>
                    {
                        // The box is closed on the UI thread; its text is still read from its
                        // field afterwards.
                        box.Close();
                        return MessageText(box);
                    });
            }
            return "nothing shown for " + script;
        }

        /// <summary>
        /// The keys go to the inner scintilla control of the playground's editor, which takes
        /// keyboard input.
        /// </summary>
        private static void Press(PlaygroundForm playground, string keys) =>
            Press(playground, Field<Control>(Field<SciCodeEditorControl>(playground, "_editor"), "scintilla"), keys);

        /// <summary>
        /// Types keys (written as for SendKeys) into a control of a window, clicked into first, as the user does. Not waited
        /// for: a key may open a modal box.
        /// </summary>
        private static void Press(Form window, Control control, string keys) =>
            window.BeginInvoke((Action)(() =>
            {
                // Activation and focus come first so that Mono's input reaches this control.
                window.Activate();
                control.Focus();
                // Mono's SendKeys.Send, but into this window: SendKeys types into the window a window manager marks active,
                // and the test display has none. The keys go through Mono's keyboard input to the focused control.
                typeof(SendKeys).GetMethod("Parse", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { keys });
                // Parse fills SendKeys' private static queue; SendInput delivers it to the
                // control's handle, and the queue is cleared so that a later Press does not type
                // these keys again.
                var queue = (Queue)typeof(SendKeys).GetField("keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                typeof(Form).Assembly.GetType("System.Windows.Forms.XplatUI").GetMethod("SendInput", BindingFlags.NonPublic | BindingFlags.Static)
                    .Invoke(null, new object[] { control.Handle, queue });
                queue.Clear();
            }));

        /// <summary>
        /// Waits for the click's handlers to return, so it suits items that open no modal box;
        /// Press is the path for keys that may.
        /// </summary>
        private void Click(string menuItem) =>
            Ui(() => Field<ToolStripMenuItem>(mainForm, menuItem).PerformClick());
    }
}
