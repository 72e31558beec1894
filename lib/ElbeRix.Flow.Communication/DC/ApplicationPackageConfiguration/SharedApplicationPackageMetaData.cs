using System;

namespace ElbeRix.Flow.Communication.DC.ApplicationPackageConfiguration
{

    /// <summary>
    /// Who made an application package, when, where and with which server version.
    /// </summary>
    [Serializable]
    public class SharedApplicationPackageMetaData
    {
        public SharedApplicationPackageMetaData()
        {
        }

        public SharedApplicationPackageMetaData(string createdBy, DateTime created, string environmentOrigin, string flowVersion, string type)
        {
            this.CreatedBy = createdBy;
            this.Created = created;
            this.EnvironmentOrigin = environmentOrigin;
            this.FlowVersion = flowVersion;
            this.Type = type;
        }

        public string CreatedBy { get; set; }

        public DateTime Created { get; set; }

        public string EnvironmentOrigin { get; set; }

        public string FlowVersion { get; set; }

        public string Type { get; set; }

        /// <summary>
        /// The package's own entries (owner, business segment, customer process, colour, image),
        /// by name.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, string> ApplicationMetaData { get; set; } = new System.Collections.Generic.Dictionary<string, string>();
    }
}
