/*
 * Part of WorkflowModelControl holding a check against currentEndStep and two small nested types.
 */
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.CanvasItems;
using System;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Controls.WorkflowModel
{
	public partial class WorkflowModelControl : UserControl
	{
		private bool IsAfterCurrentEndStep(TerminateTaskItem x)
		{
			// Identity must parse as an integer or int.Parse throws; e.g. "5" with currentEndStep
			// 3 gives true.
			return int.Parse(x.Identity) > currentEndStep;
		}

		internal class HintItemEventArgs : EventArgs
		{
			public BoundedItem HintItem { get; set; }
		}

		private class ConfigurationChangeRevisionIdentifier
		{
			public string ItemText { get; set; }
		}
	}
}
