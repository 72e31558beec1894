using System;

namespace ElbeRix.Flow.Communication.DC.Administration
{

    /// <summary>
    /// A kind of connector the server can run.
    /// </summary>
    [Serializable]
    public class SharedConnectorSpecies
    {
        public string Species { get; set; }
    }
}
