/*
 * Shows one row for a sub-task or for one errand of it: icon, task text, the errand's first blurb
 * and, for checklist errands, a run or tick icon. Either Bind overload fills the row and sends
 * clicks on the row and its children to OnClick, which runs the sub-workflow through the
 * constructor's handlers only while _canRunSubTask is true. OnPaint fills the client area with the
 * brush Bind creates, so Bind must run before the first paint.
 */
using ElbeRix.Flow.Engine.Runtime.UI;
using ElbeRix.Flow.Icons;
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.DebugClient.UI.Controls
{
	public partial class SubTaskBlurbTesterControl : UserControl
	{
		/// <summary>
		/// Null after the private constructor; OnClick then does nothing.
		/// </summary>
		private readonly DebugExecutionHandlers _handlers;
		private Brush _themeColorBrush;
		private SubTask _subTask;
		private Errand _errand;
		private bool _canRunSubTask = true;

		private SubTaskBlurbTesterControl()
		{
			InitializeComponent();
		}

		public SubTaskBlurbTesterControl(DebugExecutionHandlers handlers)
		{
			_handlers = handlers;
			InitializeComponent();
		}

		public SubTaskBlurbTesterControl Bind(SubTask task, Color themeColor)
		{
			_subTask = task;
			// A completed sub-task can't be run from this row.
			_canRunSubTask = !task.IsComplete;
			execPictureBox.Image = null;
			var newIcon = IconBuilderFactory.GetWorkflowItemIcon(task.IconString, new Bitmap(1, 1), iconPictureBox.Width);
			iconPictureBox.Image = newIcon;
			var backColor = ControlPaint.Dark(themeColor, 15);
			_themeColorBrush = new SolidBrush(backColor);
			BackColor = backColor;
			taskTextLabel.Text = task.Text;
			Margin = new Padding(3);
			Click += OnClick;
			iconPictureBox.Click += OnClick;
			taskTextLabel.Click += OnClick;
			execPictureBox.Click += OnClick;
			return this;
		}

		public SubTaskBlurbTesterControl Bind(Errand errand, Color themeColor)
		{
			_errand = errand;
			_subTask = errand.ParentSubTask;
			execPictureBox.Image = null;
			var newIcon = IconBuilderFactory.GetWorkflowItemIcon(_subTask.IconString, new Bitmap(1, 1), iconPictureBox.Width);
			iconPictureBox.Image = newIcon;
			var backColor = Color.LightSkyBlue;
			_themeColorBrush = new SolidBrush(backColor);
			this.blurbsTextBox.BackColor = Color.DeepSkyBlue;
			BackColor = backColor;
			taskTextLabel.Text = _subTask.Text;
			Margin = new Padding(3);
			// Only item-creation and checklist sub-tasks replace the designer's placeholder text.
			if (_subTask is ItemCreationSubTask)
			{
				// Only the first blurb is shown; key Name with value Box shows "Name: Box", and no
				// blurbs leave the text as it was.
				if (_errand.Blurbs.Any()) blurbsTextBox.Text = _errand.Blurbs.First().Key + ": " + _errand.Blurbs.First().Value;
			}
			if (_subTask is CheckListSubTask)
			{
				// Errands of any other type keep _canRunSubTask at its current value.
				if (_errand is CheckListSubTaskErrand errand1)
				{
					_canRunSubTask = !errand1.IsCompleted;
				}
				if (_canRunSubTask)
				{
					var resource = Assembly.GetExecutingAssembly()
						.GetManifestResourceStream("ElbeRix.Flow.Designer.DebugClient.Resources.icon-exec.png");
					// A missing embedded icon throws rather than leaving the box empty.
					if (resource == null)
					{
						throw new Exception("Unable to load embedded resource 'ElbeRix.Flow.Designer.DebugClient.Resources.icon-exec.png'. The resource is missing.");
					}
					var execIcon = new Bitmap(resource);
					execPictureBox.Image = execIcon;
				}
				else
				{
					var resource = Assembly.GetExecutingAssembly()
						.GetManifestResourceStream("ElbeRix.Flow.Designer.DebugClient.Resources.icon-tick.png");
					if (resource == null)
					{
						throw new Exception("Unable to load embedded resource 'ElbeRix.Flow.Designer.DebugClient.Resources.icon-tick.png'. The resource is missing.");
					}
					var execIcon = new Bitmap(resource);
					execPictureBox.Image = execIcon;
				}
				if (_errand.Blurbs.Any()) blurbsTextBox.Text = _errand.Blurbs.First().Key + ": " + _errand.Blurbs.First().Value;
			}
			SetOnClick(OnClick);
			return this;
		}

		public void SetOnClick(EventHandler func)
		{
			Click += func;
			iconPictureBox.Click += func;
			taskTextLabel.Click += func;
			execPictureBox.Click += func;
		}

		private void OnClick(object sender, EventArgs eventArgs)
		{
			// The errand is passed only when it is a checklist errand; otherwise, and after the
			// sub-task Bind, the second argument is null.
			if (_canRunSubTask)
				_handlers?.RunSubworkflow?.Invoke(_subTask, _errand as CheckListSubTaskErrand);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.FillRectangle(_themeColorBrush, ClientRectangle);
		}
	}
}
