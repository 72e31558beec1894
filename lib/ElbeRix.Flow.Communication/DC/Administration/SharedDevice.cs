using System;

namespace ElbeRix.Flow.Communication.DC.Administration
{

    /// <summary>
    /// A device registered with the environment.
    /// </summary>
    [Serializable]
    public class SharedDevice
    {
        public Guid Identifier { get; set; }

        public string Name { get; set; }
    }
}
