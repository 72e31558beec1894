/*
 * Starts a CloudServer over a CloudStore seeded from a JSON document, on a free loopback port, and
 * points a StudioApiClient at its per-service URLs. Tests use the fixed Guids to address the
 * seeded organisation, package, app, branch, version, component and user. GetToken signs in once
 * and caches the token for both the client and raw HTTP calls. Dispose shuts down the server and
 * the HttpClient.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using CloudService;
using ElbeRix.Flow.Designer.Cloud;
using ElbeRix.Framework.Util;
using Newtonsoft.Json.Linq;

namespace CloudService.Tests
{
    /// <summary>The cloud service stand-in on a free 127.0.0.1 port, seeded, and the designer's client for it.</summary>
    public sealed class StandIn : IDisposable
    {
        /// <summary>
        /// These ids are interpolated into Seed, so the tests and the seeded store always agree on
        /// them.
        /// </summary>
        public static readonly Guid Org = new Guid("5e0a1b2c-3d4e-4f50-8a61-b7c8d9e0f102");
        public static readonly Guid Package = new Guid("7a1b2c3d-4e5f-4a6b-8c7d-9e0f1a2b3c04");
        public static readonly Guid App = new Guid("9b8a7c6d-5e4f-4321-a0b9-c8d7e6f5a405");
        public static readonly Guid AppBranch = new Guid("1f2e3d4c-5b6a-4978-8695-a4b3c2d1e006");
        public static readonly Guid AppVersion = new Guid("2a3b4c5d-6e7f-4081-92a3-b4c5d6e7f807");
        public static readonly Guid Component = new Guid("3c4d5e6f-7081-4293-a4b5-c6d7e8f90a08");
        public static readonly Guid User = new Guid("0d5c2a34-6c1e-4b8e-9a51-7f1d2c3b4a01");
        public const string Xml = "<Workflow name='Test App'><Step id='1'/></Workflow>";

        /// <summary>
        /// A verbatim interpolated string: doubled braces give literal braces, and the JSON is
        /// written with single quotes. designerXml alone is wrapped in doubled double quotes,
        /// giving a double-quoted value, because Xml itself contains single quotes.
        /// </summary>
        private static readonly string Seed = $@"{{
  'users': [ {{ 'id': '{User}', 'name': 'Test User', 'email': 'test.user@example.invalid' }} ],
  'organisations': [ {{
    'id': '{Org}', 'name': 'Test Organisation', 'variables': [ 'CompanyName', 'ApiBaseUrl' ],
    'packages': [ {{ 'id': '{Package}', 'name': 'Test Package', 'items': [
      {{ 'id': '{App}', 'kind': 'application', 'name': 'Test App', 'branch': '{AppBranch}', 'version': '{AppVersion}', 'designerXml': ""{Xml}"" }},
      {{ 'id': '{Component}', 'kind': 'component', 'name': 'Test Component', 'color': '#2e7d32' }} ] }} ] }} ]
}}";

        private readonly CloudServer _server;
        private string _token;

        public StandIn()
        {
            var store = new CloudStore();
            store.Seed(Seed);
            // Binding port 0 lets the OS pick a free port. The listener is stopped at once so that
            // CloudServer can bind that port itself.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _server = new CloudServer(store, port);
            _server.Start();
            // Each service gets its own base URL from Url, all served by the one server. The
            // client shares Http and calls GetToken to obtain its bearer token.
            Client = new StudioApiClient(Url("application"), Url("version"), Url("security"), Url("organization"), Url("variables"), Http, GetToken);
        }

        /// <summary>
        /// Property initializers run before the constructor body, so Http already exists when the
        /// client is built with it.
        /// </summary>
        public HttpClient Http { get; } = new HttpClient();
        public StudioApiClient Client { get; }

        /// <summary>
        /// For example, Url("variables") is BaseUrl + "/admin/variables"; tests append routes such
        /// as "/api/organizations/..." to it.
        /// </summary>
        public string Url(string service) => _server.BaseUrl + "/admin/" + service;

        /// <summary>Signs in at the stand-in's token route once, as the designer's token provider would.</summary>
        public async Task<string> GetToken()
        {
            // The token is fetched on the first call only and then reused for the life of this
            // instance. If the response has no access_token, the cast yields null and the next
            // call signs in again.
            if (_token == null)
            {
                var form = new FormUrlEncodedContent(new[] { new KeyValuePair<string, string>("grant_type", "client_credentials") });
                var response = await Http.PostAsync(_server.BaseUrl + "/connect/token", form);
                _token = (string)JObject.Parse(await response.Content.ReadAsStringAsync())["access_token"];
            }
            return _token;
        }

        /// <summary>
        /// Only the version varies; the organisation, package, app and branch are always the seeded
        /// ones.
        /// </summary>
        public static FlowAppReference AppAt(Guid version) =>
            new FlowAppReference(true, Org, Package.ToSome(), App, version, AppBranch, FlowAppReference.ItemType.App);

        /// <summary>
        /// The UserInfoService's error handler ignores errors, and each editor gets fresh component
        /// and variable state managers over the shared client.
        /// </summary>
        public AppEditorPresenter Editor(FlowAppReference app, string etag) =>
            new AppEditorPresenter(new UserInfoService(Client, e => { }), Client, app, "1", DateTimeOffset.Now, UserInfo.Unknown, etag, null,
                new ComponentStateManager(Client), new VariableStateManager(Client));

        public void Dispose()
        {
            // The server is disposed first, then the HttpClient used to reach it.
            _server.Dispose();
            Http.Dispose();
        }
    }
}
