/*
 * Tests the debug client's tester controls, which show a step's input item (free text, a time, a
 * picture selection, subtask lists) and write the user's choice back into that item. The controls
 * are built directly, without a form. Clicks and mouse presses are simulated by invoking the
 * protected OnClick and OnMouseDown through reflection. Each control gets a callback that the
 * tests count: it asks the step to recheck its input, or to show the list afresh.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using ElbeRix.Flow.Designer.DebugClient.UI.Controls;
using ElbeRix.Flow.Designer.DebugClient.UI.Controls.ImageSelectionList;
using ElbeRix.Flow.Engine.Runtime.UI;
using Xunit;

namespace ElbeRix.Flow.Designer.DebugClient.Tests
{
    public class TesterControlTests
    {
        /// <summary>
        /// Raises the control's Click handlers without a real mouse or a visible window.
        /// </summary>
        internal static void Click(Control control) =>
            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { EventArgs.Empty });

        [Fact]
        public void TextInputHandsTheTypedTextToTheStep()
        {
            var item = new TextInputItem { Prompt = "Remark", Multiline = true };
            var checks = 0;
            // checks counts the control's requests to recheck the step's input.
            var control = new TextInputTesterControl(item, () => checks++);
            var textBox = control.Controls.OfType<TextBox>().Single();

            Assert.Equal("Remark", control.Prompt);
            // The text mixes "\n" and "\r\n" line breaks.
            textBox.Text = "first\nsecond\r\nthird";

            // Each kind of break is stored as a single "\r": "first\nsecond\r\nthird" becomes
            // "first\rsecond\rthird".
            Assert.Equal("first\rsecond\rthird", item.Value);
            Assert.True(checks > 0);

            // Emptying a field that must be filled shows the error and makes the input unacceptable.
            textBox.Text = "";
            Assert.False(item.IsOutputAcceptable);
        }

        [Fact]
        public void TimePickerHandsTheChosenTimeToTheStep()
        {
            var item = new TimePickerItem { Value = "07:05" };
            var control = new TimePickerTesterControl(item, () => { });
            var picker = control.Controls.OfType<DateTimePicker>().Single();

            // The stored "07:05" is parsed into the picker, giving hour 7.
            Assert.Equal(7, picker.Value.Hour);
            picker.Value = picker.Value.Date.AddHours(14).AddMinutes(30);
            // The picker's time is written back in "HH:mm" form, so 14 hours 30 minutes becomes
            // "14:30".
            Assert.Equal("14:30", item.Value);

            // A stored value not in "HH:mm" form cannot be shown.
            Assert.Throws<FormatException>(() => new TimePickerTesterControl(new TimePickerItem { Value = "7.5" }, () => { }));
        }

        [Fact]
        public void BlankTimePickerStoresNoTime()
        {
            var item = new TimePickerItem { AllowEmpty = true };
            var picker = new TimePickerTesterControl(item, () => { }).Controls.OfType<DateTimePicker>().Single();
            Action<MouseButtons> mouseDown = button => typeof(Control).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(picker, new object[] { new MouseEventArgs(button, 1, 0, 0, 0) });

            // With AllowEmpty and no value, the item starts empty. A left press fills in "00:00",
            // and a right press clears it again.
            Assert.Equal(string.Empty, item.Value);
            mouseDown(MouseButtons.Left);
            Assert.Equal("00:00", item.Value);
            mouseDown(MouseButtons.Right);
            Assert.Equal(string.Empty, item.Value);
        }

        [Fact]
        public void ImageSelectionKeepsOnePictureSelectedUnlessMultiSelect()
        {
            var item = new ImageSelectionItem { Prompt = "Damage" };
            for (var i = 0; i < 3; i++)
                item.Cells.Add(new ImageSelectionItemCell { Index = i, Text = "Picture " + i });
            var checks = 0;
            var control = new ImageSelectionItemTesterControl(item, () => checks++);
            // The cell controls sit inside the control's first child, not directly under it.
            var cells = control.Controls[0].Controls.OfType<ImageSelectionItemCellTesterControl>().ToList();

            Click(cells[0]);
            Click(cells[2]);
            // In single-select mode, clicking cell 2 deselects cell 0, and each of the two clicks
            // rechecks the input once.
            Assert.Equal(new[] { false, false, true }, item.Cells.Select(c => c.IsSelected));
            Assert.Equal(2, checks);

            // MultiSelect is changed after the control is built, so the control reads it at click
            // time: clicking cell 0 now adds to the selection.
            item.Template.MultiSelect = true;
            Click(cells[0]);
            Assert.Equal(new[] { true, false, true }, item.Cells.Select(c => c.IsSelected));
        }

        [Fact]
        public void ImageSelectionRechecksTheInputOnDeselectAndInMultiSelect()
        {
            var item = new ImageSelectionItem { Prompt = "Damage" };
            for (var i = 0; i < 2; i++)
                item.Cells.Add(new ImageSelectionItemCell { Index = i, Text = "Picture " + i });
            var checks = 0;
            var control = new ImageSelectionItemTesterControl(item, () => checks++);
            var cells = control.Controls[0].Controls.OfType<ImageSelectionItemCellTesterControl>().ToList();

            Click(cells[0]);
            // Clicking the selected cell again deselects it and still rechecks the input, giving 2
            // checks.
            Click(cells[0]);
            Assert.False(item.Cells[0].IsSelected);
            Assert.Equal(2, checks);

            item.Template.MultiSelect = true;
            Click(cells[1]);
            // A multi-select click is also rechecked, giving 3 checks.
            Assert.Equal(3, checks);
        }

        [Fact]
        public void CheckListRowsStartTheSubworkflowOfOpenItemsOnly()
        {
            // There are two errands: an open one with a "Room" blurb of 101, and a completed one.
            var checkList = new CheckListSubTask { Text = "Inspect", WorkflowVersion = Guid.NewGuid() };
            var open = new CheckListSubTaskErrand(checkList);
            open.Blurbs.Add(new System.Collections.Generic.KeyValuePair<string, string>("Room", "101"));
            var done = new CheckListSubTaskErrand(checkList) { IsCompleted = true };
            checkList.Items.Add(open);
            checkList.Items.Add(done);
            var list = new SubTaskListItem();
            list.SubTasks.Add(checkList);
            var started = new System.Collections.Generic.List<CheckListSubTaskErrand>();
            // The handler records which errand each row asks to run.
            var handlers = new DebugExecutionHandlers { RunSubworkflow = (task, errand) => { started.Add(errand); return Task.FromResult(true); } };
            var rebinds = 0;

            var control = new SubTaskListTesterControl(list, handlers, () => rebinds++);
            var rows = control.Controls.OfType<SubTaskBlurbTesterControl>().ToList();

            Assert.Equal(2, rows.Count);
            // Each row adds its height plus 3, so two rows of height h make the list 2h + 6 high.
            Assert.Equal(rows.Sum(r => r.Height + 3), control.Height);
            Assert.Equal("Room: 101", rows[0].Controls.OfType<TextBox>().Single().Text);
            Click(rows[0]);
            Click(rows[1]);
            // Only the open errand starts a subworkflow; clicking the completed row starts
            // nothing.
            Assert.Equal(new[] { open }, started);

            // When the subworkflow ends the list is shown afresh and the step checks its input.
            open.IsCompleted = true;
            // Reading Handle creates the control's window handle before the finish event is
            // raised.
            var handle = control.Handle;
            // The finish event calls the rebind callback once.
            checkList.OnFinishedSubworkflow(checkList, EventArgs.Empty);
            Assert.Equal(1, rebinds);
            // The first row's errand is now completed, so clicking it starts nothing and the count
            // stays at one.
            Click(control.Controls.OfType<SubTaskBlurbTesterControl>().First());
            Assert.Single(started);
        }

        [Fact]
        public void VerbStartsItsSubworkflowOnlyWhenItMayRun()
        {
            var verb = new VerbSubTask { Text = "Call customer", CanRunSubTask = false };
            var list = new SubTaskListItem();
            list.SubTasks.Add(verb);
            var started = new System.Collections.Generic.List<SubTask>();
            var handlers = new DebugExecutionHandlers { RunSubworkflow = (task, errand) => { started.Add(task); return Task.FromResult(errand == null); } };

            // A verb that may not run repeatedly still runs once.
            var once = new SubTaskListTesterControl(list, handlers, () => { }).Controls.OfType<SubTaskTesterControl>().Single();
            Click(once);
            Click(once);
            Assert.Single(started);

            verb.CanRunSubTask = true;
            // A new list control is built after CanRunSubTask is set to true.
            var row = new SubTaskListTesterControl(list, handlers, () => { }).Controls.OfType<SubTaskTesterControl>().Single();
            Click(row);
            Click(row);
            // The one earlier start plus two starts from this row gives three entries, all for the
            // same verb.
            Assert.Equal(new SubTask[] { verb, verb, verb }, started);
        }
    }
}
