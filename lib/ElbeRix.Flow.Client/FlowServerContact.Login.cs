using System;
using System.Collections.Generic;
using System.Linq;
using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Flow.Communication.DC.Authentication;

namespace ElbeRix.Flow.Client
{
    /// <summary>
    /// Signing in to the server: the external sign-in it offers, and starting and restoring sessions.
    /// The identity comes from the sign-in server stand-in (see SignInServer).
    /// </summary>
    public partial class FlowServerContact
    {
        /// <summary>
        /// The sessions started through a contact, by sitting key, so a sitting can be restored.
        /// </summary>
        private static readonly Dictionary<Guid, FlowSession> Sittings = new Dictionary<Guid, FlowSession>();

        public SharedUltimateOpenIdConfiguration OpenIdConfiguration => this.Repository.OpenIdConfiguration;

        public bool HasOpenIdConfiguration => this.OpenIdConfiguration?.IsActive == true;

        public string AzureClientId => this.Repository.AdAzureConfig?.ClientId;

        public string AzureTenant => this.Repository.AdAzureConfig?.Tenant;

        /// <summary>
        /// Signs the user in. With an external login token the user is the one the token names;
        /// without it the login must name the user the sign-in server vouches for (by e-mail or
        /// name). The stand-in sign-in server checks no password.
        /// </summary>
        public FlowSession StartSession(string login, string password, IEnumerable<SharedExternalCredential> externalCredentials, string externalLoginToken)
        {
            if (externalCredentials != null && externalCredentials.Any())
                throw new FlowClientUserMessageException("The sign-in server takes no external credentials.");

            var external = !string.IsNullOrEmpty(externalLoginToken);
            var claims = SignInServer.ReadClaims(external ? externalLoginToken : SignInServer.RequestIdentityToken("designer"));
            var email = (string)claims["email"];
            var name = (string)claims["name"];
            if (!external && !string.Equals(login, email, StringComparison.OrdinalIgnoreCase) && !string.Equals(login, name, StringComparison.OrdinalIgnoreCase))
                throw new FlowClientUserMessageException($"Login failed: {login} is not a known user.");

            var userLogin = email ?? name ?? login;
            lock (this.Repository.LockedOutLogins)
            {
                if (this.Repository.LockedOutLogins.Contains(userLogin))
                    throw new FlowClientUserMessageException($"The user {userLogin} is locked out.");
            }

            var session = new FlowSession(this, userLogin) { UserFullName = name ?? userLogin };
            lock (Sittings)
            {
                Sittings[session.SittingKey] = session;
            }
            return session;
        }

        /// <summary>
        /// The session of a sitting started earlier on this server.
        /// </summary>
        public FlowSession RestoreSession(string sittingKey)
        {
            FlowSession session = null;
            lock (Sittings)
            {
                if (Guid.TryParse(sittingKey, out var key))
                    Sittings.TryGetValue(key, out session);
            }
            if (session == null || session.FlowServerContact.Repository != this.Repository)
                throw new FlowClientUserMessageException($"The server keeps no sitting {sittingKey}.");
            return session;
        }
    }
}
