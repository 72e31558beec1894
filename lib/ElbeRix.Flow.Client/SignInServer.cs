using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace ElbeRix.Flow.Client
{
    /// <summary>
    /// Stand-in for the sign-in the Flow server did: the token route (POST /connect/token) of the host
    /// the designer's ELBERIX_CLOUD_HOST setting names (the cloud service stand-in) hands out the
    /// identity tokens. Without that setting there is no sign-in server and every sign-in fails.
    /// </summary>
    public static class SignInServer
    {
        public const string HostSetting = "ELBERIX_CLOUD_HOST";

        /// <summary>
        /// Asks the sign-in server for a token for the client and returns its identity token.
        /// </summary>
        public static string RequestIdentityToken(string clientId)
        {
            var host = Environment.GetEnvironmentVariable(HostSetting);
            if (string.IsNullOrEmpty(host))
                throw new FlowClientUserMessageException($"No sign-in server is set ({HostSetting} is empty).");

            string reply;
            try
            {
                using (var client = new WebClient())
                {
                    var form = new NameValueCollection { { "grant_type", "client_credentials" }, { "client_id", clientId } };
                    reply = Encoding.UTF8.GetString(client.UploadValues(host.TrimEnd('/') + "/connect/token", "POST", form));
                }
            }
            catch (WebException e) when (e.Response != null)
            {
                using (var reader = new StreamReader(e.Response.GetResponseStream()))
                {
                    var error = reader.ReadToEnd();
                    throw new FlowClientUserMessageException("Sign-in refused: " + (TryRead(error)?.Value<string>("error") ?? error));
                }
            }

            var token = TryRead(reply)?.Value<string>("id_token");
            if (string.IsNullOrEmpty(token))
                throw new FlowClientUserMessageException("The sign-in server sent no identity token.");
            return token;
        }

        /// <summary>
        /// The claims (the middle part) of a JWT identity token.
        /// </summary>
        public static JObject ReadClaims(string identityToken)
        {
            var parts = identityToken.Split('.');
            if (parts.Length < 2)
                throw new FlowClientUserMessageException("The identity token is malformed.");
            var payload = parts[1].Replace('-', '+').Replace('_', '/');
            payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');
            return TryRead(Encoding.UTF8.GetString(Convert.FromBase64String(payload)))
                ?? throw new FlowClientUserMessageException("The identity token is malformed.");
        }

        private static JObject TryRead(string json)
        {
            try
            {
                return JObject.Parse(json);
            }
            catch (Newtonsoft.Json.JsonException)
            {
                return null;
            }
        }
    }
}
