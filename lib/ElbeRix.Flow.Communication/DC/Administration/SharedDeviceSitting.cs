using System;

namespace ElbeRix.Flow.Communication.DC.Administration
{

    /// <summary>
    /// A user's session on a device.
    /// </summary>
    [Serializable]
    public class SharedDeviceSitting
    {
        public string Login { get; set; }

        public Guid DeviceIdentifier { get; set; }
    }
}
