using System;

namespace ElbeRix.Flow.Communication.DC.Administration
{

    /// <summary>
    /// Whether a user is locked out after failed sign-ins.
    /// </summary>
    [Serializable]
    public class SharedLockedOutInfo
    {
        public bool IsLockedOut { get; set; }
    }
}
