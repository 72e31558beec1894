using System;

namespace ElbeRix.Flow.Communication.DC.Administration
{

    /// <summary>
    /// An external sign-in provider the environment accepts.
    /// </summary>
    [Serializable]
    public class SharedExternalProvider
    {
        public SharedExternalProvider()
        {
        }

        public SharedExternalProvider(System.Collections.Generic.List<SharedScope> scopes)
        {
            this.Scopes = scopes;
        }

        public Guid Identifier { get; set; }

        public string Name { get; set; }

        public string AuthorizationURL { get; set; }

        /// <summary>
        /// The scopes asked of the provider.
        /// </summary>
        public System.Collections.Generic.List<SharedScope> Scopes { get; set; } = new System.Collections.Generic.List<SharedScope>();
    }
}
