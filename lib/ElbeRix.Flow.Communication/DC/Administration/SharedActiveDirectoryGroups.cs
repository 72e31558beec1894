using System;

namespace ElbeRix.Flow.Communication.DC.Administration
{

    /// <summary>
    /// A group of a user directory.
    /// </summary>
    [Serializable]
    public class SharedActiveDirectoryGroups
    {
        public string DistinguishedName { get; set; }
    }
}
