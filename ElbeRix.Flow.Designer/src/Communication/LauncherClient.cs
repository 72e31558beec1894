/*
 * Forwards each ILauncherBroadcast call through a WCF channel to an endpoint under the host base
 * address, scoped by the current Windows user name. Calls pass straight through, so communication
 * failures reach the caller. The exceptions are Logout, which swallows them, and Close, which
 * sends nothing.
 */
using ElbeRix.Flow.Designer.Properties;
using ElbeRix.Framework;
using System;
using System.ServiceModel;
using Elberix.Flow.Studio.Common.Communication;

namespace ElbeRix.Flow.Designer.Communication
{
    /// <summary>
    /// Communicates with launcher to manage its stuff. Allows the launcher to manage running Designer instances, which would otherwise not be
    /// a part of launcher's logic.
    /// </summary>
    public class LauncherClient : ILauncherBroadcast
    {
        private readonly ILauncherBroadcast broadcast;

        public LauncherClient()
        {
            // Uses the client endpoint configuration named "ElberixFlowStudioLauncher" but
            // overrides its address with "{base}/{user}/Studio", so each Windows user reaches a
            // different endpoint. The channel is created once and reused for every call.
            broadcast = new ChannelFactory<ILauncherBroadcast>("ElberixFlowStudioLauncher").CreateChannel(new EndpointAddress($"{Settings.Default.HostBaseAddress}/{Environment.UserName}/Studio"));
        }

        public RegisterResponse Register(Guid id)
        {
            return broadcast.Register(id);
        }

        public RegisterResponse Restore(Guid id, string server, string login, NcAssemblyVersion frameworkAssemblyVersion)
        {
            return broadcast.Restore(id, server, login, frameworkAssemblyVersion);
        }

        public void StartupFailed(Guid id, string exMessage)
        {
            broadcast.StartupFailed(id, exMessage);
        }

        public void Crashed(Guid id)
        {
            broadcast.Crashed(id);
        }

        public void Close(Guid id)
        {
        }

        public void Logout(Guid id)
        {
            try
            {
                // Any exception from the call is discarded, so Logout returns normally even when
                // the remote side cannot be reached.
                broadcast.Logout(id);
            }
            catch (Exception)
            {
            }
        }

        public void HideSplash()
        {
            broadcast.HideSplash();
        }
    }
}
