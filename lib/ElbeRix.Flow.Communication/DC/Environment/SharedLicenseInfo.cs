using System;

namespace ElbeRix.Flow.Communication.DC.Environment
{

    /// <summary>
    /// The licence the server runs under.
    /// </summary>
    [Serializable]
    public class SharedLicenseInfo
    {
    }
}
