using System;

namespace ElbeRix.Flow.Communication.DC.Administration
{

    /// <summary>
    /// The OpenID Connect sign-in the environment uses.
    /// </summary>
    [Serializable]
    public class SharedUltimateOpenIdConfiguration
    {
        public string Authority { get; set; }

        public string ClientId { get; set; }
    }
}
