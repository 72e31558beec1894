using System;
using System.Threading.Tasks;
using ElbeRix.Flow.Client;
using ElbeRix.Flow.Communication.DC.Administration;

namespace Elberix.Flow.Studio.Common.Presenter
{
    /// <summary>
    /// External sign-in (OpenID or Azure) and unwrapping of login failures. The external sign-in
    /// asks the sign-in server stand-in (see SignInServer) for the identity token, as the client the
    /// server's configuration names.
    /// </summary>
    public static class LoginPresenter
    {
        public static Task<string> GetExternalCredentials(SharedUltimateOpenIdConfiguration configuration)
        {
            return Task.Run(() => SignInServer.RequestIdentityToken(configuration.ClientId));
        }

        public static Task<string> GetExternalCredentials(Guid clientId, string tenant)
        {
            return Task.Run(() => SignInServer.RequestIdentityToken(clientId.ToString()));
        }

        /// <summary>
        /// The innermost exception of the chain, which holds the real cause.
        /// </summary>
        public static Exception GetMostInnerException(Exception exception)
        {
            while (exception.InnerException != null)
                exception = exception.InnerException;
            return exception;
        }
    }
}
