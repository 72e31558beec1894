/*
 * Reads and saves per-grid label column widths for admin detail property grids through the studio
 * user settings; a saved width wins over built-in defaults.
 */
using System.Linq;
using System.Windows.Forms;
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Flow.Designer.ApplicationSettings;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Designer.Controls.Admin.Details
{
	public class AmazingGridColumnWidthHelper
	{
		public static int GetLabelColumnWidth(string gridDataName)
		{
			// A null mapping makes this test false, so the defaults below apply.
			if (StudioCurrent.UserSettings.Settings.AdminDetailsGridColumnWidthMapping?.ContainsKey(gridDataName) == true)
			{
				return StudioCurrent.UserSettings.Settings.AdminDetailsGridColumnWidthMapping[gridDataName];
			}

			if (gridDataName == "SharedConnectorConfiguration")
			{
				return 150;
			}

			return 100;
		}


		public static void AttachResizeEndedEvents(string gridDataName, AmazingPropertyGrid amazingPropertyGrid)
		{
			if (StudioCurrent.UserSettings.Settings.AdminDetailsGridColumnWidthMapping == null)
			{
				return;
			}

			// Each row's resize writes its width under gridDataName and saves settings at once.
			amazingPropertyGrid.Controls.OfType<PropertyGridRowControl>().ForEach(row =>
			{
				row.ResizeEnded += (labelColumnWidth) =>
				{
					StudioCurrent.UserSettings.Settings.AdminDetailsGridColumnWidthMapping[gridDataName] =
						labelColumnWidth;
					StudioCurrent.UserSettings.Save();
				};
			});
		}
	}
}
