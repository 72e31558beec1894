/*
 * Fetches a connector's task UI package from a remote service over HTTP. GetCurrentVersion turns
 * its flag into the information-only setting and hands off to the private method. That method
 * picks the service address from the connector species and wraps a GetTaskUIAndAssembly operation
 * in a message content. It then posts the message, deserializes the reply and copies the reply's
 * fields into a SharedConnectorTaskUI. No state is kept between calls.
 */
using Elberix.Connector.Shared.Misc;
using Elberix.Connector.Shared.Misc.Requests;
using Elberix.Connector.Shared.Misc.Responses;
using ElbeRix.Flow.Communication.DC;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Threading;

namespace ElbeRix.Flow.Designer
{
    public class ConnectorUiApiClient : IConnectorUiApiClient
    {
        /// <summary>
        /// The flag is inverted: includeAssemblies true sends InformationOnly false and asks for
        /// the full package, while false asks only for information. User and role go out empty, and
        /// the call cannot be cancelled.
        /// </summary>
        public Task<SharedConnectorTaskUI> GetCurrentVersion(string species, bool includeAssemblies)
        {
            return 
                GetConnectorTaskConfigurationUI(species, "", "", !includeAssemblies, CancellationToken.None);
        }

        private async Task<SharedConnectorTaskUI> GetConnectorTaskConfigurationUI(
            string species, string user, string role, bool informationOnly, CancellationToken cancellationToken)
        {

            string uiServiceUrl;
            // Several aliases map to each service address. Any other species throws
            // ArgumentException before any network call is made.
            switch (species)
            {
                case "sqlserver":
                case "Database.SQLServer":
                case "Database.MicrosoftSqlServer":
                    uiServiceUrl = "https://sql-connector.example/api/miscellaneous/00000000-0000-0000-0000-000000000000";
                    break;
                case "ifs10":
                case "Database.IFS10":
                    uiServiceUrl = "https://erp-connector-test.example/api/miscellaneous/00000000-0000-0000-0000-000000000000";
                    break;
                default:
                    throw new ArgumentException("Unsupported connector species");
            }

            var request = new Elberix.Connector.Shared.Misc.MiscOperationRequestMessage
            {
                CorrelationId = Guid.NewGuid(),
                Operation = Elberix.Connector.Shared.Misc.MiscOperation.GetTaskUIAndAssembly
            };
            // The inner request reuses the outer CorrelationId, so both layers of the message
            // carry the same id.
            request.Request = new GetTaskUIRequest
            {
                CorrelationId = request.CorrelationId,
                FlowUser = user,
                FlowRole = role,
                InformationOnly = informationOnly
            };

            GetTaskUIResponse response = null;
            var client = new HttpClient();
            using (var content = new Elberix.Connector.Shared.ConnectorServiceMessageContent(request, true, "", null))
            {
                var result = await client.PostAsync(uiServiceUrl, content, cancellationToken).ConfigureAwait(false);
                // A non-success status throws here, so deserialization only runs on a success
                // reply.
                result.EnsureSuccessStatusCode();
                string key = "";
                // The payload's Response is cast with as, so a response of any other type becomes
                // null here.
                response =
                    (Elberix.Connector.Shared.ConnectorServiceMessage.DeserializePayloadFromStream
                            <Elberix.Connector.Shared.Misc.MiscOperationResponseMessage>(
                                await result.Content.ReadAsStreamAsync().ConfigureAwait(false), key, null)
                        .Response) as GetTaskUIResponse;
            }

            // Editor metadata is flattened from response.Editor into top-level fields. Each
            // additional file becomes a nested SharedConnectorTaskUI with only Assembly, FileName
            // and Version set.
            return new SharedConnectorTaskUI
            {
                Assembly = response.UIData,
                Version = response.Version,
                FileName = response.FileName,
                EditorName = response.Editor.Name,
                EditorVersion = response.Editor.Version,
                AdditionalFiles = response.AdditionalFiles.Select(af => new SharedConnectorTaskUI { Assembly = af.Data, FileName = af.FileName, Version = af.Version}).ToArray(),
                EditorAssemblyName = response.Editor.Assembly,
                EditorAssemblyVersion = response.Editor.AssemblyVersion,
                Settings = response.Editor.Settings
            };
        }
    }
}
