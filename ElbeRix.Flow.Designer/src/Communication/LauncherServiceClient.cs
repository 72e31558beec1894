using ElbeRix.Flow.Designer.Properties;
using System.ServiceModel;
using Elberix.Flow.Studio.Common.Communication;

namespace ElbeRix.Flow.Designer.Communication
{
    /// <summary>
    /// Establishes communication between designer and launcher.
    /// </summary>
    public class LauncherServiceClient : ILauncherService
    {
        private readonly ILauncherService service;

        public LauncherServiceClient()
        {
            // Per-user address ending in "/Launcher", distinct from the "/Studio" address used by
            // LauncherClient.
            service = new ChannelFactory<ILauncherService>("ElberixFlowStudioLauncherClient").CreateChannel(new EndpointAddress($"{Settings.Default.HostBaseAddress}/{System.Environment.UserName}/Launcher"));
        }

        public void LauncherOpened(StartParameters parameters)
        {
            // The supplied parameters are forwarded to the launcher.
            service.LauncherOpened(parameters);
        }
    }
}
