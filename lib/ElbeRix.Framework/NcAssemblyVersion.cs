namespace ElbeRix.Framework
{
    /// <summary>
    /// An assembly version (major.minor.build.revision) as the Flow client and server exchange it.
    /// </summary>
    public class NcAssemblyVersion
    {
        public int Major { get; set; }

        public int Minor { get; set; }

        public int Build { get; set; }

        public int Revision { get; set; }

        /// <summary>
        /// The version as text, e.g. "12.3.0.17".
        /// </summary>
        public string VersionInfo => $"{this.Major}.{this.Minor}.{this.Build}.{this.Revision}";

        public override string ToString()
        {
            return this.VersionInfo;
        }
    }
}
