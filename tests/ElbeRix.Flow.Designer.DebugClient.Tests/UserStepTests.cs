/*
 * Binds UserStepTesterControl to a hand-built UserStepInstance. The first test checks that the
 * control lists a label per item, keeps its button disabled until required input is there, writes
 * the input back to the item and raises Done. The second checks that an item with no tester
 * control makes Bind throw.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using ElbeRix.Flow.Designer.DebugClient.Exceptions;
using ElbeRix.Flow.Designer.DebugClient.UI.Controls;
using ElbeRix.Flow.Engine.Runtime.Step;
using ElbeRix.Flow.Engine.Runtime.UI;
using Xunit;

namespace ElbeRix.Flow.Designer.DebugClient.Tests
{
    public class UserStepTests
    {
        [Fact]
        public void UserStepShowsItsItemsAndIsDoneOnceRequiredFieldsAreFilled()
        {
            var name = new TextInputItem { Prompt = "Name" };
            var time = new TimePickerItem { Prompt = "Arrival", Value = "08:15" };
            var step = new UserStepInstance(new object[] { name, time });
            var done = 0;
            var control = new UserStepTesterControl(new DebugExecutionHandlers()).Bind(step);
            control.Done += (s, e) => done++;
            var panel = control.Controls.OfType<FlowLayoutPanel>().Single();
            var button = control.Controls.OfType<Button>().Single();

            Assert.Equal(new[] { "Name", "Arrival" }, panel.Controls.OfType<Label>().Select(l => l.Text));
            // Name has no value yet, while the time item starts at "08:15", so the button starts
            // disabled.
            Assert.False(button.Enabled);

            panel.Controls.OfType<TextInputTesterControl>().Single().Controls.OfType<TextBox>().Single().Text = "Ada";
            Assert.True(button.Enabled);
            TesterControlTests.Click(button);
            Assert.Equal(1, done);
            Assert.Equal("Ada", name.Value);
        }

        [Fact]
        public void ItemsWithoutTesterControlCannotBeShown()
        {
            var step = new UserStepInstance(new object[] { new TextInputItem(), new Uri("http://127.0.0.1/") });

            var error = Assert.Throws<BinderNotFoundException>(() => new UserStepTesterControl(new DebugExecutionHandlers()).Bind(step));
            // The TextInputItem before it binds, so the exception names the Uri as the item that
            // failed.
            Assert.IsType<Uri>(error.Item);
        }
    }
}
