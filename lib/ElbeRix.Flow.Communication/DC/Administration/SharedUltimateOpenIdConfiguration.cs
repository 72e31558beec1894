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

        /// <summary>
        /// Whether users sign in through the OpenID provider.
        /// </summary>
        public bool IsActive { get; set; }

        /// <summary>
        /// Whether signing in with user name and password stays allowed beside OpenID.
        /// </summary>
        public bool AllowUserPasswordLogin { get; set; }
    }
}
