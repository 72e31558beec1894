using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using ElbeRix.Flow.Designer.DebugClient.Exceptions;
using ElbeRix.Flow.Designer.DebugClient.UI.Controls.DataGrid;
using ElbeRix.Flow.Designer.DebugClient.UI.Controls.ImageSelectionList;
using ElbeRix.Flow.Engine.Runtime.Step;
using ElbeRix.Flow.Engine.Runtime.UI;
using GridItem = ElbeRix.Flow.Engine.Runtime.UI.Grid.GridItem;

namespace ElbeRix.Flow.Designer.DebugClient.UI.Controls
{
    /// <summary>
    /// Shows a user step in the debugger: one tester control per item of the step, top to bottom,
    /// each with its prompt above it where it wants one, and a Done button that is enabled while
    /// the input is acceptable. Done hands the step back to the run.
    /// </summary>
    public class UserStepTesterControl : UserControl
    {
        private readonly DebugExecutionHandlers handlers;
        private readonly FlowLayoutPanel itemsPanel;
        private readonly Button doneButton;
        private UserStepInstance stepInstance;

        public event EventHandler Done;

        public UserStepTesterControl(DebugExecutionHandlers handlers)
        {
            this.handlers = handlers;
            itemsPanel = new FlowLayoutPanel
            {
                Dock = DockStyle.Fill,
                FlowDirection = FlowDirection.TopDown,
                WrapContents = false,
                AutoScroll = true
            };
            doneButton = new Button { Text = "Done", Dock = DockStyle.Bottom, Height = 28 };
            doneButton.Click += (sender, args) => Done?.Invoke(this, EventArgs.Empty);
            Controls.Add(itemsPanel);
            Controls.Add(doneButton);
            Font = new Font("Segoe UI", 8.25F);
        }

        /// <summary>
        /// Throws BinderNotFoundException for an item no tester control shows.
        /// </summary>
        public UserStepTesterControl Bind(UserStepInstance instance)
        {
            stepInstance = instance;
            itemsPanel.Controls.Clear();
            foreach (var item in instance.Items)
            {
                var control = CreateTesterControl(item);
                if (control is IWantASeparatePrompt prompted && !string.IsNullOrEmpty(prompted.Prompt))
                {
                    itemsPanel.Controls.Add(new Label { Text = prompted.Prompt, AutoSize = true, Margin = new Padding(3, 6, 3, 0) });
                }
                control.Width = Math.Max(itemsPanel.ClientSize.Width - 25, control.Width);
                itemsPanel.Controls.Add(control);
            }
            UpdateInputAcceptable();
            return this;
        }

        private Control CreateTesterControl(object item)
        {
            switch (item)
            {
                case TextInputItem textInput:
                    return new TextInputTesterControl(textInput, UpdateInputAcceptable);
                case TimePickerItem timePicker:
                    return new TimePickerTesterControl(timePicker, UpdateInputAcceptable);
                case ImageSelectionItem imageSelection:
                    return new ImageSelectionItemTesterControl(imageSelection, UpdateInputAcceptable);
                case GridItem grid:
                    return new GridTesterControl(grid, UpdateInputAcceptable);
                case SubTaskListItem subTaskList:
                    return new SubTaskListTesterControl(subTaskList, handlers, UpdateInputAcceptable);
                default:
                    throw new BinderNotFoundException(item);
            }
        }

        /// <summary>
        /// The step may be done once every text field that must be filled is filled.
        /// </summary>
        private void UpdateInputAcceptable()
        {
            doneButton.Enabled = stepInstance != null && stepInstance.Items.OfType<TextInputItem>().All(i => i.IsOutputAcceptable);
        }
    }
}
