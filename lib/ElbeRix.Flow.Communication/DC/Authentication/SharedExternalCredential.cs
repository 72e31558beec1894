using System;

namespace ElbeRix.Flow.Communication.DC.Authentication
{
    /// <summary>
    /// A credential for an outside system that the client hands to the server when a session starts.
    /// </summary>
    [Serializable]
    public class SharedExternalCredential
    {
    }
}
