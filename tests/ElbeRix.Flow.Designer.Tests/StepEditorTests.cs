using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ElbeRix.Controls.TypeControls;
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.StepConfiguration;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Designer.Controls;
using ElbeRix.Flow.Designer.Dockables;
using ElbeRix.Flow.Designer.Forms;
using Xunit;

namespace ElbeRix.Flow.Designer.Tests
{
    /// <summary>
    /// Edits a step's configuration in the real designer: the canvas's context menu entry "Edit"
    /// opens the step's editor form, which is changed and closed as a user would.
    /// </summary>
    public class StepEditorTests
    {
        [Fact]
        public void ScriptStepEditorOkStoresTheScriptAndMakesTheCanvasDirtyWhileCancelKeepsIt()
        {
            Assert.Equal(new[]
            {
                "Cancel: none, dirty False",
                "OK: 'return 1 + 2' -> 'result', dirty True",
            }, Run("ScriptTaskItem"));
        }

        [Fact]
        public void EndStepEditorOkStoresTheChangedMappingAndMakesTheCanvasDirtyWhileCancelOrNoChangeKeepsIt()
        {
            Assert.Equal(new[]
            {
                "Cancel: mappings result = , dirty False",
                "OK unchanged: mappings result = , dirty False",
                "OK: mappings result = 42, dirty True",
            }, Run("TerminateTaskItem"));
        }

        private static IEnumerable<string> Run(string step) =>
            DesignerHarness.Run<StepEditorRunner>((runner, host) => runner.Run(host, step)).Where(s => s.StartsWith("Cancel") || s.StartsWith("OK"));
    }

    /// <summary>
    /// Opens the app, starts editing, adds a script or end step and saves, then edits the step through its
    /// editor in rounds (Cancel, OK) and tells the step's configuration and the tab's dirtiness after each.
    /// </summary>
    public class StepEditorRunner : DesignerRunner
    {
        protected FlowCanvasDockable tab;

        public List<string> Run(string cloudHost, string stepType)
        {
            var script = stepType == "ScriptTaskItem";
            // The canvas's context menu entry "Script Step" or "End".
            var step = StartEditingAndAdd(cloudHost, script ? "scriptStepToolStripMenuItem" : "terminateStripMenuItem", stepType);
            if (step == null)
                return Close();
            // An end step linking a workflow that starts with the variable "result", as a stored design gives it.
            if (step is TerminateTaskItem end)
                UiAnswering(() => end.Configuration = new TerminateConfiguration
                {
                    LinkedVersionIdentifier = Guid.NewGuid(),
                    LinkedStartVariableMappings = new SerializableVariableMappingCollection(
                        new VariableMappingCollection(new[] { VariableMapping.FromWorkflowVariable(SimpleVariable.Text("result")) })),
                });
            Save();

            // "OK unchanged" presses OK without changing anything.
            foreach (var round in script ? new[] { "Cancel", "OK" } : new[] { "Cancel", "OK unchanged", "OK" })
            {
                Form form = script ? OpenEditor<ScriptEditorForm>(step) : OpenEditor<TerminatorEditorForm>(step);
                if (form == null)
                    break;
                // The end step's grid shows the mapping's row once the form has loaded.
                WaitFor(() => script || UiAnswering(() => Controls(form).OfType<ScriptControl>().Any()), 10);
                UiAnswering(() =>
                {
                    if (script)
                    {
                        Field<SciCodeEditorControl>(form, "editor").Text = "return 1 + 2";
                        Field<Control>(form, "variableNameTextBox").Text = "result";
                    }
                    else if (round != "OK unchanged")
                        Controls(form).OfType<ScriptControl>().Single().Controls[0].Text = "42";
                    Field<Button>(form, round == "Cancel" ? "cancelButton" : "okButton").PerformClick();
                    return 0;
                });
                WaitFor(() => UiAnswering(() => tab.WorkflowEditor.ObjectCanvas.Enabled));
                shown.Add(UiAnswering(() => round + ": " + Configuration(step) + ", dirty " + tab.IsDirty));
            }
            return Close();
        }

        private static string Configuration(BoundedItem step) =>
            step.Tag is ScriptTaskConfiguration script ? "'" + script.Script + "' -> '" + script.TargetVariableName + "'"
            : step.Tag is TerminateConfiguration end ? "mappings " + string.Join(", ", end.LinkedStartVariableMappings.VariableMappingCollection.Mappings.Select(m => m.VariableName + " = " + m.MappingExpression))
            : "none";

        protected static IEnumerable<Control> Controls(Control control) =>
            control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Controls(c)));

        /// <summary>
        /// Opens the app, starts editing and adds a step from the canvas's context menu entry (the focus
        /// ends the new label's editing); null when no canvas tab opened.
        /// </summary>
        protected BoundedItem StartEditingAndAdd(string cloudHost, string menuItem, string stepType)
        {
            Start(cloudHost, DesignerHarness.Link);
            if (!WaitForMainForm(() => (tab = CanvasTab()) != null))
            {
                shown.Add("failed: no canvas tab opened");
                return null;
            }
            UiAnswering(() => { _ = tab.StartEdit(false); return 0; });
            WaitFor(() => UiAnswering(() => tab.WorkflowEditor.IsEditable));
            return UiAnswering(() =>
            {
                Field<ToolStripMenuItem>(tab.WorkflowEditor, menuItem).PerformClick();
                tab.WorkflowEditor.ObjectCanvas.Focus();
                return tab.WorkflowEditor.ObjectCanvas.Items.OfType<BoundedItem>().Single(i => i.GetType().Name == stepType);
            });
        }

        protected void Save()
        {
            ClickFileSave();
            if (!WaitFor(() => !UiAnswering(() => tab.IsDirty)))
                shown.Add("failed: the save did not go through");
        }

        /// <summary>
        /// Selects the step and clicks the context menu's "Edit" (not waited for: the editor is modal); a
        /// form type the tests cannot name is found by its name.
        /// </summary>
        protected TForm OpenEditor<TForm>(BoundedItem step, string typeName = null) where TForm : Form
        {
            UiAnswering(() =>
            {
                tab.WorkflowEditor.ObjectCanvas.SelectItem(step, false);
                tab.WorkflowEditor.BeginInvoke((Action)Field<ToolStripMenuItem>(tab.WorkflowEditor, "editConfigurationToolStripMenuItem").PerformClick);
                return 0;
            });
            TForm form = null;
            if (!WaitFor(() => (form = Forms().OfType<TForm>().FirstOrDefault(f => f.Visible && f.GetType().Name == (typeName ?? typeof(TForm).Name))) != null))
                shown.Add("failed: " + (typeName ?? typeof(TForm).Name) + " did not open");
            return form;
        }
    }
}
