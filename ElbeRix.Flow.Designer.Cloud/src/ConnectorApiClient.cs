/*
 * Lists an organisation's connectors with an authenticated GET against a configurable base URL and
 * deserializes the JSON body into connector DTOs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using ElbeRix.Flow.Designer.Cloud.Dto;
using ElbeRix.Framework.Json;

namespace ElbeRix.Flow.Designer.Cloud
{
    public class ConnectorApiClient : IConnectorApiClient
    {
        private readonly string _baseUrl;
        private readonly HttpClient _client;
        private readonly Func<Task<string>> _getBearerToken;
        
        public ConnectorApiClient(string baseUrl, HttpClient client, Func<Task<string>> getBearerToken)
        {
            _baseUrl = baseUrl;
            _client = client;
            _getBearerToken = getBearerToken;
        }
        
        public async Task<IReadOnlyCollection<ConnectorInfoDto>> GetConnectors(Guid organizationId)
        {
            var uri = $"/api/organisation/{organizationId}/connectors";

            // The request is disposed after use. EnsureSuccessStatusCode throws
            // HttpRequestException on a non-success status, so only the body of a successful
            // response is deserialized.
            using (var message = await CreateMessage(HttpMethod.Get, uri))
            {
                var response = await _client.SendAsync(message);
                var content = await response.Content.ReadAsStringAsync();
                response.EnsureSuccessStatusCode();
                return new JsonDotNetSerializer().Deserialize<ConnectorInfoDto[]>(new StringReader(content));
            }
        }

        private async Task<HttpRequestMessage> CreateMessage(HttpMethod method, string path)
        {
            // The token delegate runs for every request, so a refreshed token is used without
            // rebuilding the client. A trailing slash on the base is trimmed, so a base ending in
            // / does not give a double slash before /api.
            var token = await _getBearerToken();
            return new HttpRequestMessage(method, _baseUrl.TrimEnd('/') + path)
                {Headers = {Authorization = new AuthenticationHeaderValue("Bearer", token)}};
        }
    }
}
