/*
 * Holds one menu configuration as a single export item.
 */
using ElbeRix.Flow.Communication.DC.MenuConfiguration;

namespace ElbeRix.Flow.Designer.Presenter
{
	public class ExportMenuInformation
	{
		public SharedFlowMenuConfiguration Menu { get; set; }
	}
}
