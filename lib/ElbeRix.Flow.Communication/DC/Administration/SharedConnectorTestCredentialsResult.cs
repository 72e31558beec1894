using System;

namespace ElbeRix.Flow.Communication.DC.Administration
{

    /// <summary>
    /// The outcome of testing a connector's credentials.
    /// </summary>
    [Serializable]
    public class SharedConnectorTestCredentialsResult
    {
        public bool Success { get; set; }

        public string Message { get; set; }

        public SharedConnectorTestResultType ResultType { get; set; }
    }
}
