using System;

namespace ElbeRix.Flow.Communication.DC.Monitoring
{

    /// <summary>
    /// An application whose runs are monitored.
    /// </summary>
    [Serializable]
    public class SharedMonitoringApplication
    {
        public Guid ApplicationIdentifier { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// The title shown in the monitoring banner.
        /// </summary>
        public string ApplicationTitle { get; set; }

        /// <summary>
        /// The name of the icon shown with the title.
        /// </summary>
        public string IconName { get; set; }

        /// <summary>
        /// The icon's background as an HTML colour, e.g. "#00AAE5".
        /// </summary>
        public string BackgroundColor { get; set; }

        /// <summary>
        /// The public properties every run shows, in column order.
        /// </summary>
        public SharedPublicPropertyDescription[] PublicPropertyDescriptions { get; set; } = new SharedPublicPropertyDescription[0];
    }
}
