/*
 * Shows a single clickable sub-task row with an icon and text and runs the sub-task's sub-workflow
 * when clicked. Bind fills the row and wires clicks; OnClick awaits the run and decides whether
 * later clicks may run it again. OnPaint fills the background with the brush Bind creates.
 */
using ElbeRix.Flow.Engine.Runtime.UI;
using ElbeRix.Flow.Icons;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.DebugClient.UI.Controls
{
    public partial class SubTaskTesterControl : UserControl
    {
        private readonly DebugExecutionHandlers handlers;
        private Brush themeColorBrush;
        private SubTask subTask;
        private bool canRunSubTask = true;
        /// <summary>
        /// Stays true unless a verb sub-task reports that it can't run more than once.
        /// </summary>
        private bool verbCanMultipleRun = true;
		
        private SubTaskTesterControl()
        {
            InitializeComponent();
        }

        public SubTaskTesterControl(DebugExecutionHandlers handlers)
        {
            this.handlers = handlers;
            InitializeComponent();
        }

        public SubTaskTesterControl Bind(SubTask task, Color themeColor)
        {
            subTask = task;
            var newIcon = IconBuilderFactory.GetWorkflowItemIcon(task.IconString, new Bitmap(1, 1), iconPictureBox.Width);
            iconPictureBox.Image = newIcon;
            var backColor = ControlPaint.Dark(themeColor, 15);
            themeColorBrush = new SolidBrush(backColor);
            BackColor = backColor;
            taskTextLabel.Text = task.Text;
            Margin = new Padding(3);
			
            if (subTask is VerbSubTask verbTask)
            {
                verbCanMultipleRun = verbTask.CanRunSubTask;
            }

            // Item-creation rows drop the icon and show the new-item text after a plus sign, e.g.
            // "+ Order".
            if (subTask is ItemCreationSubTask itemCreationTask)
            {
                iconPictureBox.Image = null;
                taskTextLabel.Text = "+ " + itemCreationTask.NewText;
            }
            Click += OnClick;
            iconPictureBox.Click += OnClick;
            taskTextLabel.Click += OnClick;
            return this;
        }

        private async void OnClick(object sender, EventArgs eventArgs)
        {
            var result = false;
			if (canRunSubTask)
    		{
	            var task = handlers?.RunSubworkflow?.Invoke(subTask, null);
				if (task != null)
					result =  await task;
			}
            // Only a successful run can disable the row: a verb that can't run again sets
            // canRunSubTask to false, any other sub-task keeps it true. A null task or a false
            // result leaves it unchanged.
            if (result)
                canRunSubTask = verbCanMultipleRun;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.FillRectangle(themeColorBrush, ClientRectangle);
        }
    }
}
