using System;

namespace ElbeRix.Flow.Communication.DC.Environment
{

    /// <summary>
    /// One way in which the server's use exceeds its licence.
    /// </summary>
    [Serializable]
    public class SharedLicenseViolation
    {
    }
}
