using System;

namespace ElbeRix.Flow.Communication.DC.CustomConnectors
{

    /// <summary>
    /// A connector written by the customer, known by its species and assembly.
    /// </summary>
    [Serializable]
    public class SharedCustomConnector
    {
        public string Species { get; set; }

        public string DisplayName { get; set; }

        public string AssemblyName { get; set; }
    }
}
