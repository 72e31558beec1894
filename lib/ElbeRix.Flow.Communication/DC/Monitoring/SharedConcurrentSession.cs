using System;

namespace ElbeRix.Flow.Communication.DC.Monitoring
{

    /// <summary>
    /// A user session open on the server.
    /// </summary>
    [Serializable]
    public class SharedConcurrentSession
    {
        public string Login { get; set; }
    }
}
