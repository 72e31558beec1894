/*
 * Application settings whose key is the fixed string Studio.
 */
using ElbeRix.Framework.DotNet.ApplicationSettings;

namespace ElbeRix.Flow.Designer.ApplicationSettings
{
	public class StudioSettings : IApplicationSettings
	{
		public string ApplicationKey => "Studio";
	}
}
