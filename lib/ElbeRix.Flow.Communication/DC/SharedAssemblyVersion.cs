using System;

namespace ElbeRix.Flow.Communication.DC
{

    /// <summary>
    /// An assembly version (major.minor.build.revision) as the contracts carry it.
    /// </summary>
    [Serializable]
    public class SharedAssemblyVersion
    {
        public int Major { get; set; }

        public int Minor { get; set; }

        public int Build { get; set; }

        public int Revision { get; set; }
    }
}
