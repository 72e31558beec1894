/*
 * Builds a vertical stack of tester rows for a sub-task list item and rebuilds it when a
 * sub-workflow finishes. Bind clears the children, resets Height to 0 and picks one sub-task kind
 * in a fixed priority: a verb sub-task first, then a checklist, then an item-creation sub-task;
 * only the first sub-task of the chosen kind is shown. Each row is placed at the current Height,
 * which then grows by that row's height. OnFinishedSubworkflow rebinds the same item and then
 * calls checkInputAcceptable.
 */
using ElbeRix.Flow.Engine.Runtime.UI;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.DebugClient.UI.Controls
{
	public partial class SubTaskListTesterControl : UserControl
	{
		private readonly DebugExecutionHandlers executionHandlers;
		private readonly Action checkInputAcceptable;
		private SubTaskListItem subTaskListItem;

		private SubTaskListTesterControl()
		{
			InitializeComponent();
		}

		public SubTaskListTesterControl(SubTaskListItem subTaskListItem, DebugExecutionHandlers executionHandlers, Action checkInputAcceptable) : this()
		{
			this.executionHandlers = executionHandlers;
			this.checkInputAcceptable = checkInputAcceptable;
			Bind(subTaskListItem);
		}

		private void Bind(SubTaskListItem model)
		{
			subTaskListItem = model;
			Controls.Clear();
			Height = 0;

			if (subTaskListItem.SubTasks.Any(x => x is VerbSubTask))
			{
				// Takes the first verb sub-task, wherever it sits in the list.
				if (!(subTaskListItem.SubTasks.First(x => x is VerbSubTask) is VerbSubTask subTask))
					return;
				var control = new SubTaskTesterControl(executionHandlers).Bind(subTask, Color.AliceBlue);
				control.Width = Width;
				control.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
				control.Top = Height;
				Controls.Add(control);
				Height = control.Height;
				// Subscribes only while no handler is attached, so later rebinds of the same item
				// never stack a second handler on the sub-task.
				if (subTask.OnFinishedSubworkflow == null)
					subTask.OnFinishedSubworkflow += OnFinishedSubworkflow;
			}
			else if (subTaskListItem.SubTasks.Any(x => x is CheckListSubTask))
			{
				if (!(subTaskListItem.SubTasks.First(x => x is CheckListSubTask) is CheckListSubTask subTask))
					return;
				foreach (var item in subTask.Items)
				{
					var control = new SubTaskBlurbTesterControl(executionHandlers).Bind(item, Color.AliceBlue);
					control.Width = Width;
					control.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
					control.Top = Height;
					Controls.Add(control);
					// Rows sit 3 pixels apart; three 60-pixel rows give a Height of 189.
					Height += control.Height + 3;
				}
				if (subTask.OnFinishedSubworkflow == null)
					subTask.OnFinishedSubworkflow += OnFinishedSubworkflow;
				Margin = new Padding(3);
			}
			else if (subTaskListItem.SubTasks.Any(x => x is ItemCreationSubTask))
			{
				if (!(subTaskListItem.SubTasks.First(x => x is ItemCreationSubTask) is ItemCreationSubTask subTask))
					return;
				Margin = new Padding(3);

				foreach (var item in subTask.Items)
				{
					var control = new SubTaskBlurbTesterControl(executionHandlers).Bind(item, Color.AliceBlue);
					control.Width = Width;
					control.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
					control.Top = Height;
					control.Margin = new Padding(3);
					// Item rows are disabled, so only the add row placed below them can start a
					// run.
					control.Enabled = false;
					Controls.Add(control);
					Height += control.Height + 3;
				}
				var taskControl = new SubTaskTesterControl(executionHandlers).Bind(subTask, Color.AliceBlue);
				taskControl.Width = Width;
				taskControl.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
				taskControl.Top = Height;
				Controls.Add(taskControl);
				Height += taskControl.Height;
				if (subTask.OnFinishedSubworkflow == null)
					subTask.OnFinishedSubworkflow += OnFinishedSubworkflow;
			}
		}

		private void OnFinishedSubworkflow(object sender, EventArgs eventArgs)
		{
			// Invoke runs the rebuild and the callback on the control's thread and waits for both
			// to finish.
			Invoke((Action)(() =>
			{
				Bind(subTaskListItem);
				checkInputAcceptable.Invoke();
			}));
		}
    }
}
