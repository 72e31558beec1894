/*
 * Gets and renews hub access tokens for the designer. GetToken obtains a fresh token bag and
 * returns none only when the user cancels login; it throws on other errors. UpdateToken renews a
 * bag from its refresh token and returns none on any error, so its caller can fall back to a new
 * login. When _standInHost is set, both methods send plain OAuth requests to its token route.
 * Otherwise each call builds an OidcClient for the chosen Installation, which runs an interactive
 * login in a WinForms web view. NullLogger and NullLoggerFactory provide a logger factory that
 * drops all output.
 */
using IdentityModel.Client;
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Results;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using ElbeRix.Flow.Designer.Cloud;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using ElbeRix.Flow.Designer;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Designer.Hub
{
    class HubTokenUpdater : ITokenUpdater
    {
        /// <summary>
        /// Selects which OidcClient configuration GetOidcClient builds; it is fixed for the
        /// lifetime of the object.
        /// </summary>
        private readonly Installation _installation;
        private readonly string _standInHost;

        /// <summary>
        /// standInHost, when given (see Program: ELBERIX_CLOUD_HOST), is a stand-in cloud service whose
        /// /connect/token route hands out the tokens instead of the hub login.
        /// </summary>
        public HubTokenUpdater(Installation installation, string standInHost = null)
        {
            _installation = installation;
            _standInHost = standInHost;
        }

        /// <summary>
        /// A null refreshToken selects the client credentials grant, and any other value selects
        /// the refresh-token grant. Both are sent with client id "designer". Trailing slashes are
        /// trimmed from _standInHost, so a host ending in "/" still yields a single slash before
        /// "connect/token". A new HttpClient is created and disposed for each request.
        /// </summary>
        private async Task<TokenResponse> RequestStandInToken(string refreshToken)
        {
            using (var http = new HttpClient())
            {
                var address = _standInHost.TrimEnd('/') + "/connect/token";
                return refreshToken == null
                    ? await http.RequestClientCredentialsTokenAsync(new ClientCredentialsTokenRequest { Address = address, ClientId = "designer" })
                    : await http.RequestRefreshTokenAsync(new RefreshTokenRequest { Address = address, ClientId = "designer", RefreshToken = refreshToken });
            }
        }

        /// <summary>
        /// Expiry is counted from the local clock at conversion time. With ExpiresIn 3600, a
        /// response handled at 10:00:00 expires at 11:00:00 local time.
        /// </summary>
        private static TokenBag ToTokenBag(TokenResponse response)
        {
            return new TokenBag(response.AccessToken, response.IdentityToken, response.RefreshToken, DateTimeOffset.Now.AddSeconds(response.ExpiresIn));
        }

        public async Task<IMaybe<TokenBag>> GetToken()
        {
            if (_standInHost != null)
            {
                // There is no refresh token yet, so this requests a client credentials token. An
                // error here is thrown, because this path has no cancel case.
                var standIn = await RequestStandInToken(null);
                if (standIn.IsError)
                    throw new Exception(standIn.ErrorDescription ?? standIn.Error);
                return ToTokenBag(standIn).ToSome();
            }

            var client = GetOidcClient(_installation);
            // The select_account prompt is sent on the front channel so the login page asks the
            // user to pick an account.
            var result = await client.LoginAsync(new LoginRequest() { FrontChannelExtraParameters = new Parameters { { "prompt", "select_account" } } });
            if (result.IsError)
            {
                // A user closing the login window is reported as "UserCancel", and that is the
                // only failure that yields none. Any other failure is thrown with its description,
                // or with its error code when there is no description.
                if (result.Error == "UserCancel")
                {
                    return Actually.No<TokenBag>();
                }

                throw new Exception(result.ErrorDescription ?? result.Error);
            }

            return new TokenBag(result.AccessToken, result.IdentityToken, result.RefreshToken, result.AccessTokenExpiration).ToSome();
        }

        public async Task<IMaybe<TokenBag>> UpdateToken(TokenBag token)
        {
            if (_standInHost != null)
            {
                var standIn = await RequestStandInToken(token.RefreshToken);
                // A renewal failure yields none instead of an exception. If token.RefreshToken is
                // null, RequestStandInToken makes a client credentials request instead.
                return standIn.IsError ? Actually.No<TokenBag>() : ToTokenBag(standIn).ToSome();
            }

            // Any refresh error becomes none, so callers such as TokenProvider can then start a
            // new login through GetToken.
            var result = await GetOidcClient(_installation).RefreshTokenAsync(token.RefreshToken);
            if (result.IsError)
            {
                //refreshing token failed
                return Actually.No<TokenBag>();
            }

            return new TokenBag(result.AccessToken, result.IdentityToken, result.RefreshToken, result.AccessTokenExpiration).ToSome();
        }

        /// <summary>
        /// Each Installation value maps to one fixed configuration. Any other value throws
        /// NotImplementedException, so a new Installation member needs a case here.
        /// </summary>
        OidcClient GetOidcClient(Installation installation)
        {
            return installation switch
            {
                Installation.Trunk => GetOidcClientDev(),
                Installation.QA => GetOidcClientTest(),
                Installation.Stage => GetOidcClientStage(),
                Installation.Live => GetOidcClientLive(),
                _ => throw new NotImplementedException()
            };
        }

        /// <summary>
        /// All four factories have this shape and differ only in base path, client id and API
        /// scope. Authority is basePath plus "/v2.0", and offline_access asks for the refresh token
        /// that UpdateToken relies on. Discovery skips the endpoint and issuer-name checks and
        /// lists GetAdditionalPaths as extra endpoint base addresses; token issuer names are not
        /// validated either. LoadProfile false skips the user info call. NullLoggerFactory here
        /// resolves to the class in this namespace, which takes precedence over the imported one.
        /// </summary>
        OidcClient GetOidcClientDev()
        {
            const string RedirectUri = "hubapp://openid";

            var basePath = "https://trunk.login.example/trunk-tenant.example/b2c_1a_signin";
            return new OidcClient(new OidcClientOptions()
            {
                Authority = basePath + "/v2.0",
                ClientId = "<trunk-client-id>",
                Scope = "openid profile email offline_access https://trunk-tenant.example/hub/api",
                RedirectUri = RedirectUri,
                PostLogoutRedirectUri = RedirectUri,
                Browser = new WinFormsWebView("Authenticating ...", 1024, 768),
                LoggerFactory = new NullLoggerFactory(),
                Policy = new Policy
                {
                    Discovery = new DiscoveryPolicy()
                    {
                        ValidateEndpoints = false,
                        ValidateIssuerName = false,
                        AdditionalEndpointBaseAddresses = GetAdditionalPaths(basePath)
                    },
                    ValidateTokenIssuerName = false
                },
                LoadProfile = false
            });
        }

        /// <summary>
        /// Same shape as GetOidcClientDev, for the QA installation.
        /// </summary>
        OidcClient GetOidcClientTest()
        {
            const string RedirectUri = "hubapp://openid";

            var basePath = "https://qa.login.example/qa-tenant.example/b2c_1a_signin";
            return new OidcClient(new OidcClientOptions()
            {
                Authority = basePath + "/v2.0",
                ClientId = "<qa-client-id>",
                Scope = "openid profile email offline_access https://qa-tenant.example/hub/api",
                RedirectUri = RedirectUri,
                PostLogoutRedirectUri = RedirectUri,
                Browser = new WinFormsWebView("Authenticating ...", 1024, 768),
                LoggerFactory = new NullLoggerFactory(),
                Policy = new Policy
                {
                    Discovery = new DiscoveryPolicy()
                    {
                        ValidateEndpoints = false,
                        ValidateIssuerName = false,
                        AdditionalEndpointBaseAddresses = GetAdditionalPaths(basePath)
                    },
                    ValidateTokenIssuerName = false
                },
                LoadProfile = false
            });
        }

        /// <summary>
        /// Same shape as GetOidcClientDev, for Stage, with the redirect URI held in a local
        /// variable instead of a constant.
        /// </summary>
        OidcClient GetOidcClientStage()
        {
            var redirectUri = "hubapp://openid";
            var basePath = "https://stage.login.example/stage-tenant.example/b2c_1a_signin";
            return new OidcClient(new OidcClientOptions()
            {
                Authority = basePath + "/v2.0",
                ClientId = "<stage-client-id>",
                Scope = "openid profile email offline_access https://stage-tenant.example/hub/api",
                RedirectUri = redirectUri,
                PostLogoutRedirectUri = redirectUri,
                Browser = new WinFormsWebView("Authenticating ...", 1024, 768),
                LoggerFactory = new NullLoggerFactory(),
                Policy = new Policy
                {
                    Discovery = new DiscoveryPolicy()
                    {
                        ValidateEndpoints = false,
                        ValidateIssuerName = false,
                        AdditionalEndpointBaseAddresses = GetAdditionalPaths(basePath)
                    },
                    ValidateTokenIssuerName = false
                },
                LoadProfile = false
            });
        }

        /// <summary>
        /// Same shape as GetOidcClientDev, for Live, which is also the installation
        /// SecureStorageInstallationChoice falls back to when no valid value is stored.
        /// </summary>
        OidcClient GetOidcClientLive()
        {
            const string RedirectUri = "hubapp://openid";

            var basePath = "https://live.login.example/live-tenant.example/b2c_1a_signin";
            return new OidcClient(new OidcClientOptions()
            {
                Authority = basePath + "/v2.0",
                ClientId = "<live-client-id>",
                Scope = "openid profile email offline_access https://live-tenant.example/hub/api",
                RedirectUri = RedirectUri,
                PostLogoutRedirectUri = RedirectUri,
                Browser = new WinFormsWebView("Authenticating ...", 1024, 768),
                LoggerFactory = new NullLoggerFactory(),
                Policy = new Policy
                {
                    Discovery = new DiscoveryPolicy()
                    {
                        ValidateEndpoints = false,
                        ValidateIssuerName = false,
                        AdditionalEndpointBaseAddresses = GetAdditionalPaths(basePath)
                    },
                    ValidateTokenIssuerName = false
                },
                LoadProfile = false
            });
        }

        /// <summary>
        /// For a base path P this yields P/oauth2/v2.0, P/discovery/v2.0 and P/kerberos, plus the
        /// Microsoft Graph OIDC address. These are the extra base addresses that discovery
        /// endpoints may sit under.
        /// </summary>
        List<string> GetAdditionalPaths(string basePath)
        {
            return new List<string>() {
                    basePath + "/oauth2/v2.0",
                    "https://graph.microsoft.com/oidc",
                    basePath + "/discovery/v2.0",
                    basePath + "/kerberos"
				};
        }
    }

	/// <summary>
	/// Logger that reports every level as disabled and discards every entry passed to Log.
	/// </summary>
	class NullLogger : ILogger
	{
        public IDisposable BeginScope<TState>(TState state)
        {
            throw new NotImplementedException();
        }

        public bool IsEnabled(LogLevel logLevel)
        {
            return false;
        }

		public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
		{

		}
    }

	/// <summary>
	/// Factory that ignores added providers, returns a new NullLogger for each category and has
	/// nothing to release on Dispose.
	/// </summary>
	class NullLoggerFactory : ILoggerFactory
	{
		public void AddProvider(ILoggerProvider provider)
		{

		}

		public ILogger CreateLogger(string categoryName)
		{
			return new NullLogger();
		}

		public void Dispose()
		{
			
		}
	}
}
