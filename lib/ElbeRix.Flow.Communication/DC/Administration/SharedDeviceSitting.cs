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

        /// <summary>
        /// The device of the sitting, filled in when the sittings are read.
        /// </summary>
        public SharedDevice Device { get; set; }

        /// <summary>
        /// True while the user is the one signed in on the device.
        /// </summary>
        public bool IsActive { get; set; }
    }
}
