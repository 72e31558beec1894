/*
 * Serializable title and value pair of localized strings, used as the pre- and post-blurbs of
 * sub-task items.
 */
using System;
using ElbeRix.Flow.Designer.Util;

namespace ElbeRix.Flow.Designer.StepConfiguration.User
{
	[Serializable]
	public class SubTaskItemBlurb
	{
		public DesignerLocalizedString Title { get; set; }
		public DesignerLocalizedString Value { get; set; }
	}
}
