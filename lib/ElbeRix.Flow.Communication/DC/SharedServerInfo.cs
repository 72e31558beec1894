using System;
using ElbeRix.Framework;

namespace ElbeRix.Flow.Communication.DC
{

    /// <summary>
    /// Which server this is: its address and version.
    /// </summary>
    [Serializable]
    public class SharedServerInfo
    {
        public string ServerAddress { get; set; }

        public NcAssemblyVersion NcAssemblyVersion { get; set; }
    }
}
