using System;

namespace ElbeRix.Flow.Communication.DC.Administration
{

    /// <summary>
    /// A device registered with the environment.
    /// </summary>
    [Serializable]
    public class SharedDevice
    {
        public Guid Identifier { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// The kind of device, such as its platform.
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// The id the device reports for itself.
        /// </summary>
        public string DeviceId { get; set; }

        public DateTime LastLogin { get; set; }

        /// <summary>
        /// Login of the user who signed in on the device last.
        /// </summary>
        public string LastUser { get; set; }

        public SharedDeviceStatus Status { get; set; }
    }
}
