/*
 * Drives the real designer through the editor form of each step kind and checks, in order, the
 * lines the runner records. Each test goes through DesignerHarness to a StepEditorInputRunner,
 * whose list of recorded strings is compared with the expected array. Run adds the step from the
 * canvas menu and saves. It then opens the editor, lets Enter type values and press OK, and
 * records the step's Tag and the tab's dirtiness once the form is gone. After saving again,
 * ShowAgain reopens the editor and records what its controls show before cancelling. Controls are
 * looked up by their field names, such as "okButton", so these tests depend on those names.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using CloudService;
using ElbeRix.Controls.Localization;
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.Forms;
using ElbeRix.Flow.Designer.StepConfiguration;
using ElbeRix.Flow.Designer.StepConfiguration.Rest;
using ElbeRix.Flow.Designer.StepConfiguration.User;
using ElbeRix.Flow.Designer.VisualEditor;
using Xunit;

namespace ElbeRix.Flow.Designer.Tests
{
    /// <summary>
    /// What a user enters in a step's editor is taken: entered, OK, saved, then shown again when the
    /// editor is opened anew; message boxes shown on the way are listed where they came.
    /// </summary>
    public class StepEditorInputTests
    {
        [Fact]
        public void ExternalSystemChecksOnlyOnOkAndAFailedCheckKeepsTheDialogOpen()
        {
            var store = DesignerHarness.NewStore();
            // The connector's name must match the text that Enter picks from the connector combo
            // box, or Single there throws.
            store.Organisations[Guid.Parse(DesignerHarness.Org)].Connectors.Add(new CloudService.Connector { Id = Guid.NewGuid(), Name = "Orders database", Type = "Database.MicrosoftSqlServer" });
            // The error line sits between "connector chosen" and the still-open line, so it comes
            // from pressing OK without a command, not from choosing the connector.
            using (var server = DesignerHarness.StartServer(store))
                Assert.Equal(new[]
                {
                    "connector chosen",
                    "Error: Missing connector configuration.",
                    "OK without a command: still open",
                    "OK: connector 'Orders database', dirty True",
                    "reopened: Orders database, 'select 1'",
                }, DesignerHarness.Run<StepEditorInputRunner>(server, (runner, host) => runner.Run(host, "MachineTaskItem")));
        }

        [Fact]
        public void UserInteractionKeepsANewPromptAndListsOnlySettableProperties()
        {
            Assert.Equal(new[]
            {
                "rows without getter-only internals",
                "OK: 'custName' asks 'Your name?', dirty True",
                "reopened: 'Your name?'",
            }, Run("UserTaskItem"));
        }

        [Fact]
        public void CheckpointTextsCanBeTypedAndAreKept()
        {
            Assert.Equal(new[]
            {
                "OK: 'Stage one' / 'Reached', dirty True",
                "reopened: 'Stage one' / 'Reached'",
            }, Run("CheckpointItem"));
        }

        [Fact]
        public void TableOkWhileACellIsStillEditedKeepsItsValue()
        {
            Assert.Equal(new[]
            {
                "OK: 'prices' holds 42, dirty True",
                "reopened: 42",
            }, Run("TableItem"));
        }

        [Fact]
        public void HttpRequestEditorTakesItsUrlAndTarget()
        {
            Assert.Equal(new[]
            {
                "OK: GET '/orders' -> 'reply', dirty True",
                "reopened: '/orders'",
            }, Run("RestCallItem"));
        }

        [Fact]
        public void AssignmentRowsAddedWithThePlusButtonAreKept()
        {
            Assert.Equal(new[]
            {
                "OK: total = 1 + 2; double = total * 2, dirty True",
                "reopened: total = 1 + 2; double = total * 2",
            }, Run("AssignmentItem"));
        }

        [Fact]
        public void AssertionMessageIsShownAgainWhenTheAppIsOpenedAnew()
        {
            using (var server = DesignerHarness.StartServer(DesignerHarness.NewStore()))
            {
                // The first run saves the step with its message; only the second run, started
                // afresh on the same server, is asserted, so the message must come back from the
                // saved design.
                DesignerHarness.Run<StepEditorInputRunner>(server, (runner, host) => runner.Run(host, "AssertTaskItem"));
                Assert.Equal(new[] { "reopened: 'No user'" }, DesignerHarness.Run<StepEditorInputRunner>(server, (runner, host) => runner.Reopen(host, "AssertTaskItem")));
            }
        }

        /// <summary>
        /// Used by tests that need no connector or other extra content on the server.
        /// </summary>
        private static IEnumerable<string> Run(string step) => DesignerHarness.Run<StepEditorInputRunner>((runner, host) => runner.Run(host, step));
    }

    /// <summary>
    /// Adds a step of the given kind from the canvas's menu, enters values in its editor and presses OK,
    /// saves, and opens the editor again to tell what it shows.
    /// </summary>
    public class StepEditorInputRunner : StepEditorRunner
    {
        /// <summary>
        /// Keys are step class names, compared with GetType().Name of canvas items; values are the
        /// menu item field that adds the step and the editor form's type name. An unknown step type
        /// throws KeyNotFoundException at the first lookup.
        /// </summary>
        private static readonly Dictionary<string, (string MenuItem, string Form)> Kinds = new Dictionary<string, (string, string)>
        {
            ["MachineTaskItem"] = ("machineTaskToolStripMenuItem", "MachineStepEditorForm"),
            ["UserTaskItem"] = ("userTaskToolStripMenuItem", nameof(VisualUserStepEditorForm)),
            ["CheckpointItem"] = ("checkpointToolStripMenuItem", nameof(CheckPointEditorForm)),
            ["TableItem"] = ("tableItemToolStripMenuItem", nameof(TableEditorForm)),
            ["RestCallItem"] = ("restCallToolStripMenuItem", nameof(SimpleHttpEditorForm)),
            ["AssignmentItem"] = ("assignmentToolStripMenuItem", nameof(AssignmentEditorForm)),
            ["AssertTaskItem"] = ("assertionTaskToolStripMenuItem", nameof(AssertionEditorForm)),
        };

        /// <summary>
        /// Hides the base Run, which runs Cancel/OK rounds for script and end steps. Saving before
        /// the editor opens clears the dirty flag, so the "dirty True" recorded later comes from
        /// the editor's OK alone.
        /// </summary>
        public new List<string> Run(string cloudHost, string stepType)
        {
            var step = StartEditingAndAdd(cloudHost, Kinds[stepType].MenuItem, stepType);
            if (step == null)
                return Close();
            Save();

            var form = OpenEditor<Form>(step, Kinds[stepType].Form);
            if (form == null)
                return Close();
            Enter(form, stepType);
            // Tag and IsDirty are read only after the form is hidden and the canvas is enabled
            // again, so they show the state after OK has finished.
            WaitFor(() => UiAnswering(() => !form.Visible && tab.WorkflowEditor.ObjectCanvas.Enabled));
            shown.Add(UiAnswering(() => "OK: " + Configuration(step.Tag) + ", dirty " + tab.IsDirty));
            Save();

            return ShowAgain(step, stepType);
        }

        /// <summary>Opens the app saved by an earlier run and its step's editor, and tells what the editor shows.</summary>
        public List<string> Reopen(string cloudHost, string stepType)
        {
            Start(cloudHost, DesignerHarness.Link);
            // The wait also assigns tab, which OpenEditor and the cancel wait in ShowAgain rely
            // on.
            if (!WaitForMainForm(() => (tab = CanvasTab()) != null && tab.WorkflowEditor.ObjectCanvas.Items.Any(i => i.GetType().Name == stepType)))
            {
                shown.Add("failed: the saved step did not open");
                return Close();
            }
            // Single throws if the saved design holds no item of this type or more than one.
            return ShowAgain(UiAnswering(() => tab.WorkflowEditor.ObjectCanvas.Items.OfType<BoundedItem>().Single(i => i.GetType().Name == stepType)), stepType);
        }

        private List<string> ShowAgain(BoundedItem step, string stepType)
        {
            var form = OpenEditor<Form>(step, Kinds[stepType].Form);
            if (form == null)
                return Close();
            WaitFor(() => UiAnswering(() => form.IsHandleCreated), 10);
            shown.Add(UiAnswering(() => "reopened: " + Shown(form, stepType)));
            // Cancel closes the editor without changing the step, and no Save follows, so
            // reopening leaves the stored design as it was.
            UiAnswering(() => { Field<Button>(form, "cancelButton").PerformClick(); return 0; });
            WaitFor(() => UiAnswering(() => !form.Visible));
            return Close();
        }

        /// <summary>Enters values as a user does and presses OK (for the external system twice: first without a command).</summary>
        private void Enter(Form form, string stepType)
        {
            // The lambda returns 0 only because UiAnswering needs a result.
            void Ok() => UiAnswering(() => { Field<Button>(form, "okButton").PerformClick(); return 0; });
            switch (stepType)
            {
                case "MachineTaskItem":
                    UiAnswering(() =>
                    {
                        var connectors = Field<ComboBox>(MachineEditor(form), "connectorTypeComboBox");
                        // Selecting the item is the user's choice of connector; Single throws
                        // unless exactly one entry reads "Orders database".
                        return connectors.SelectedItem = connectors.Items.Cast<object>().Single(i => i.ToString() == "Orders database");
                    });
                    AnswerDialogs();
                    shown.Add("connector chosen");
                    Ok();
                    // Visibility right after the first OK shows whether the failed check kept the
                    // dialog open; the test expects "still open".
                    shown.Add("OK without a command: " + (UiAnswering(() => form.Visible) ? "still open" : "closed"));
                    // The command is filled in only now, so the second OK passes the check that
                    // failed before.
                    UiAnswering(() => SqlEditor(form).Text = "select 1");
                    Ok();
                    break;
                case "UserTaskItem":
                    UiAnswering(() =>
                    {
                        var userStep = Field<Control>(form, "editor");
                        var toolbox = Field<ListBox>(userStep, "toolboxList");
                        toolbox.SelectedItem = toolbox.Items.Cast<object>().Single(i => i.ToString() == "Text Input");
                        Field<Button>(userStep, "addButton").PerformClick();
                        var rows = Rows(form);
                        // If any of these four names appears as a property row, every row name is
                        // recorded instead of the expected line, so a failing assertion shows the
                        // full list.
                        shown.Add(rows.Any(r => new[] { "IsReadOnly", "InvalidConfiguration", "NonSupportedClients", "WantedColumnSpan" }.Contains(r.PropertyInfo.Name))
                            ? "rows: " + string.Join(", ", rows.Select(r => r.PropertyInfo.Name)) : "rows without getter-only internals");
                        // Single throws if the new text input has no Target or Prompt row.
                        rows.Single(r => r.PropertyInfo.Name == "Target").Control.Text = "custName";
                        rows.Single(r => r.PropertyInfo.Name == "Prompt").Control.Text = "Your name?";
                        return 0;
                    });
                    Ok();
                    break;
                case "CheckpointItem":
                    // Both text boxes must exist before typing. The first one found by the
                    // depth-first Controls walk takes the title and the second the text, matching
                    // the order Configuration prints.
                    WaitFor(() => UiAnswering(() => Controls(form).OfType<LocalizedStringTextBox2>().Count() == 2), 10);
                    UiAnswering(() =>
                    {
                        var texts = Controls(form).OfType<LocalizedStringTextBox2>().ToList();
                        texts[0].Text = "Stage one";
                        return texts[1].Text = "Reached";
                    });
                    Ok();
                    break;
                case "TableItem":
                    UiAnswering(() =>
                    {
                        Field<Control>(form, "targetTextBox").Text = "prices";
                        var grid = Field<DataGridView>(form, "grid");
                        grid.Focus();
                        grid.CurrentCell = grid.Rows[0].Cells[0];
                        // The cell is put into edit mode and marked dirty, but editing is never
                        // ended, so OK is pressed while the cell is still being edited; the
                        // expected "holds 42" shows the value still reaches the configuration.
                        grid.BeginEdit(true);
                        grid.EditingControl.Text = "42";
                        grid.NotifyCurrentCellDirty(true);
                        return 0;
                    });
                    Ok();
                    break;
                case "AssignmentItem":
                    UiAnswering(() =>
                    {
                        // The editor starts with exactly one row, so Single finds it here and
                        // again before the plus button is pressed. Last then picks the row the
                        // button added.
                        SetRow(Controls(form).OfType<ListEditorRowControl>().Single(), "total", "1 + 2");
                        Field<Button>(Controls(form).OfType<ListEditorRowControl>().Single(), "addButton").PerformClick();
                        SetRow(Controls(form).OfType<ListEditorRowControl>().Last(), "double", "total * 2");
                        return 0;
                    });
                    Ok();
                    break;
                case "AssertTaskItem":
                    UiAnswering(() => Message(form).Text = "No user");
                    Ok();
                    break;
                case "RestCallItem":
                    UiAnswering(() =>
                    {
                        var http = Field<Control>(form, "editor");
                        Field<Control>(http, "urlEditor").Text = "/orders";
                        return Field<Control>(http, "targetTextBox").Text = "reply";
                    });
                    Ok();
                    break;
            }
        }

        /// <summary>
        /// Formats a step's Tag by its runtime type. A user step matches only when it holds exactly
        /// one instruction and that one is a TextInputInstruction. A table lists every cell of
        /// every row separated by spaces, so one row holding 42 gives "'prices' holds 42". Any
        /// other Tag gives "none".
        /// </summary>
        private static string Configuration(object tag) =>
            tag is MachineStepConfiguration machine ? "connector '" + machine.ConnectorInstanceName + "'"
            : tag is UserInstructionCollection user && user.Instructions.SingleOrDefault() is TextInputInstruction input ? "'" + input.Target + "' asks '" + input.Prompt + "'"
            : tag is CheckpointConfiguration checkpoint ? "'" + checkpoint.Title + "' / '" + checkpoint.Text + "'"
            : tag is TableCreationConfiguration table ? "'" + table.Target + "' holds " + string.Join(" ", table.Data.Rows.Cast<DataRow>().SelectMany(r => r.ItemArray))
            : tag is AssignmentConfiguration assignment ? string.Join("; ", assignment.Assignments.Select(a => a.TargetVariable + " = " + a.Expression))
            : tag is RestCallConfiguration rest ? rest.Method + " '" + rest.UrlExpression + "' -> '" + rest.TargetVariableName + "'"
            : "none";

        /// <summary>
        /// Reads back what the reopened editor shows, using the same controls Enter typed into.
        /// </summary>
        private static string Shown(Form form, string stepType)
        {
            switch (stepType)
            {
                case "MachineTaskItem":
                    return Field<ComboBox>(MachineEditor(form), "connectorTypeComboBox").Text + ", '" + SqlEditor(form).Text + "'";
                case "UserTaskItem":
                    return "'" + Rows(form).Single(r => r.PropertyInfo.Name == "Prompt").Control.Text + "'";
                case "CheckpointItem":
                    return string.Join(" / ", Controls(form).OfType<LocalizedStringTextBox2>().Select(t => "'" + t.Text + "'"));
                case "TableItem":
                    // Value?.ToString() yields null for an empty cell, so the line then ends after
                    // "reopened: ".
                    return Field<DataGridView>(form, "grid").Rows[0].Cells[0].Value?.ToString();
                case "AssignmentItem":
                    // Joined like the assignment branch of Configuration, so the reopened line
                    // matches the OK line when both hold the same rows.
                    return string.Join("; ", Controls(form).OfType<ListEditorRowControl>().Select(r => Field<Control>(r.ContentControl, "nameBox").Text + " = " + Field<Control>(r.ContentControl, "rvalueBox").Text));
                case "AssertTaskItem":
                    return "'" + Message(form).Text + "'";
                // Covers RestCallItem, and any step type not listed above also lands here.
                default:
                    return "'" + Field<Control>(Field<Control>(form, "editor"), "urlEditor").Text + "'";
            }
        }

        private static Control Message(Form form) => Field<Control>(Field<Control>(form, "editor"), "errorMessageEditor");

        private static void SetRow(ListEditorRowControl row, string name, string expression)
        {
            Field<Control>(row.ContentControl, "nameBox").Text = name;
            Field<Control>(row.ContentControl, "rvalueBox").Text = expression;
        }

        /// <summary>The external system's editor, on a form the tests cannot name.</summary>
        private static Control MachineEditor(Form form) => (Control)form.GetType().GetProperty("Editor").GetValue(form);

        /// <summary>The database connector's command editor, inside the external system editor's panel.</summary>
        private static Control SqlEditor(Form form)
        {
            var panel = Field<Control>(MachineEditor(form), "commandEditorPanel");
            // Takes the panel's first child as the database command editor.
            return Field<Control>(panel.Controls[0], "scintilla");
        }

        /// <summary>
        /// The cast throws InvalidCastException if the grid uses another adapter type; ToList takes
        /// the rows created at the time of the call.
        /// </summary>
        private static List<ReflectingPropertyGridAdapter.PropertyItem> Rows(Form form) =>
            ((ReflectingPropertyGridAdapter)Field<AmazingPropertyGrid>(Field<Control>(form, "editor"), "grid").PropertyGridAdapter).CreatedItems.ToList();
    }
}
