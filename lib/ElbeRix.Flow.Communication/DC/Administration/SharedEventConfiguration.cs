using System;

namespace ElbeRix.Flow.Communication.DC.Administration
{

    /// <summary>
    /// Which workflow the server starts on a system event.
    /// </summary>
    [Serializable]
    public class SharedEventConfiguration
    {
        public Guid Identifier { get; set; }

        public Guid WorkflowVersionIdentifier { get; set; }
    }
}
