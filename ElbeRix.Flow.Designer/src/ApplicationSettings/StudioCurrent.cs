/*
 * Gives static access to the studio user settings by resolving them from the dependency resolver
 * on every read.
 */
using ElbeRix.Framework.DependencyInjection;
using ElbeRix.Framework.DotNet.ApplicationSettings;
using ElbeRix.Framework.DotNet.UserSettings;

namespace ElbeRix.Flow.Designer.ApplicationSettings
{
	public class StudioCurrent
	{
		public static IUserSettings<StudioUserSettings> UserSettings => NcDependencyResolver.Instance.Resolve<IUserSettings<StudioUserSettings>>(); 
	}
}
