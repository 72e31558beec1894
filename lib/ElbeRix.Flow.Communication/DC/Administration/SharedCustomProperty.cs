using System;

namespace ElbeRix.Flow.Communication.DC.Administration
{

    /// <summary>
    /// A named property the environment or a package defines.
    /// </summary>
    [Serializable]
    public class SharedCustomProperty
    {
        public string Name { get; set; }
    }
}
