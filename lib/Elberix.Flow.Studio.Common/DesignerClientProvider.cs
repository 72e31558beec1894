using System;

namespace Elberix.Flow.Studio.Common
{
    /// <summary>
    /// Describes the designer as a client of the server: the device it runs on and the interval (in
    /// milliseconds) at which its server client is kept alive.
    /// </summary>
    public class DesignerClientProvider
    {
        public DesignerClientProvider(Guid deviceId, string deviceName, int serverClientInterval)
        {
            DeviceId = deviceId;
            DeviceName = deviceName;
            ServerClientInterval = serverClientInterval;
        }

        public Guid DeviceId { get; }

        public string DeviceName { get; }

        public int ServerClientInterval { get; }
    }
}
