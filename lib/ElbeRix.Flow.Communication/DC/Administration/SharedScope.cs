using System;

namespace ElbeRix.Flow.Communication.DC.Administration
{

    /// <summary>
    /// A scope an external provider grants.
    /// </summary>
    [Serializable]
    public class SharedScope
    {
        public string Name { get; set; }
    }
}
