/*
 * Calls five cloud back-end services over HTTP: application, version, security, organization and
 * variable. Their base URLs are fixed at construction. Each public call builds its request through
 * CreateMessage, which joins a base URL with an absolute path, awaits a bearer token from the
 * injected delegate and adds an X-Origin header. The call then sends the request on the shared
 * HttpClient and reads the JSON reply with a new JsonDotNetSerializer. Most calls throw on a
 * failing status, while a few map chosen status codes to return values. ListAvailableComponents
 * also keeps a VersionChoice between calls and resets it when no package is given.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using ElbeRix.Flow.Designer.Cloud.Dto;
using ElbeRix.Framework.Json;
using ElbeRix.Framework.Serialization;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Designer.Cloud
{
    public class StudioApiClient : IStudioApiClient
    {
        /// <summary>
        /// Base URLs for each service; a trailing slash on any of them is harmless because
        /// CreateMessage trims it before appending a path.
        /// </summary>
        private readonly string _applicationServiceBaseUrl;
        private readonly string _versionServiceBaseUrl;
        private readonly string _securityServiceBaseUrl;
        private readonly string _organizationServiceBaseUrl;
        private readonly string _variableServiceBaseUrl;

        /// <summary>
        /// Shared by every request and never disposed in this class, so its lifetime belongs to the
        /// code that supplied it.
        /// </summary>
        private readonly HttpClient _client;
        /// <summary>
        /// Awaited once per request, so every message carries whatever token the delegate returns
        /// at that moment; this class keeps no token of its own.
        /// </summary>
        private readonly Func<Task<string>> _getBearerToken;
        /// <summary>
        /// Kept across ListAvailableComponents calls and reset there whenever the call has no
        /// package.
        /// </summary>
        private readonly VersionChoice _availableComponentsChoice = new VersionChoice();

        /// <summary>
        /// Stores its arguments unchecked; a null base URL only surfaces when CreateMessage calls
        /// TrimEnd on it.
        /// </summary>
        public StudioApiClient(
            string applicationServiceBaseUrl,
            string versionServiceBaseUrl,
            string securityServiceBaseUrl,
            string organizationServiceBaseUrl,
            string variableServiceBaseUrl,
            HttpClient client,
            Func<Task<string>> getBearerToken)
        {
            _applicationServiceBaseUrl = applicationServiceBaseUrl;
            _versionServiceBaseUrl = versionServiceBaseUrl;
            _securityServiceBaseUrl = securityServiceBaseUrl;
            _organizationServiceBaseUrl = organizationServiceBaseUrl;

            _variableServiceBaseUrl = variableServiceBaseUrl;
            _client = client;
            _getBearerToken = getBearerToken;
        }

        private async Task<HttpRequestMessage> CreateMessage(string baseUrl, HttpMethod method, string path)
        {
            var token = await _getBearerToken();
            var message = new HttpRequestMessage(method, baseUrl.TrimEnd('/') + path);
            message.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            message.Headers.Add("X-Origin", "Designer");
            return message;
        }

        /// <summary>
        /// This and the next four helpers only bind CreateMessage to one service's base URL.
        /// </summary>
        private Task<HttpRequestMessage> CreateVariableServiceMessage(HttpMethod method, string path)
        {
            return CreateMessage(_variableServiceBaseUrl, method, path);
        }

        private Task<HttpRequestMessage> CreateApplicationServiceMessage(HttpMethod method, string path)
        {
            return CreateMessage(_applicationServiceBaseUrl, method, path);
        }

        private Task<HttpRequestMessage> CreateOrganizationServiceMessage(HttpMethod method, string path)
        {
            return CreateMessage(_organizationServiceBaseUrl, method, path);
        }

        private Task<HttpRequestMessage> CreateVersionServiceMessage(HttpMethod method, string path)
        {
            return CreateMessage(_versionServiceBaseUrl, method, path);
        }

        private Task<HttpRequestMessage> CreateSecurityServiceMessage(HttpMethod method, string path)
        {
            return CreateMessage(_securityServiceBaseUrl, method, path);
        }

        /// <summary>
        /// Picks the collection segment: components and modules both live under 'assets',
        /// everything else under 'products'.
        /// </summary>
        private string AppOrComponentSubpath(FlowAppReference appref)
        {
            return appref.IsComponent || appref.IsModule ? "assets" : "products";
        }

        /// <summary>
        /// Yields 'packages/{id}/' with its own trailing slash, or an empty string when the
        /// reference has no package, so the result can sit directly before the collection segment.
        /// </summary>
        private string PackageSubpath(FlowAppReference appref)
        {
            return appref.PackageId.Select(p => $"packages/{p}/").Otherwise("");
        }

        public async Task<ApplicationDto> GetApplicationMetadata(FlowAppReference app)
        {
            // Example: a component with package P in org O and id A gives
            // '/api/v2/organisations/O/packages/P/assets/A'; an application with no package gives
            // '/api/v2/organisations/O/products/A'.
            var path = $"/api/v2/organisations/{app.OrgId}/{PackageSubpath(app)}{AppOrComponentSubpath(app)}/{app.AppId}";
            using (var message = await CreateApplicationServiceMessage(HttpMethod.Get, path))
            {
                var response = await _client.SendAsync(message);
                var content = await response.Content.ReadAsStringAsync();
                response.EnsureSuccessStatusCode();
                return new JsonDotNetSerializer().Deserialize<ApplicationDto>(new StringReader(content));
            }
        }

        public async Task<IReadOnlyCollection<PackageDto>> GetPackages(Guid organizationId)
        {
            var path = $"/api/v2/organisations/{organizationId}/packages/";
            using (var message = await CreateApplicationServiceMessage(HttpMethod.Get, path))
            {
                var response = await _client.SendAsync(message);
                var content = await response.Content.ReadAsStringAsync();
                response.EnsureSuccessStatusCode();
                return new JsonDotNetSerializer().Deserialize<PackageDto[]>(new StringReader(content));
            }
        }

        /// <summary>
        /// Lists all available components (both local and global ones).
        /// When no package is provided, completely ignores the concept of packages and forgets the last result received.
        /// This is necessary because the service API does not account for this kind of variation, and yet we have to keep
        /// switching back and forth between the two versions because this endpoint is called from two places;
        /// in particular - the canvas (needs the "no package" path) and the package view (needs the "with package" path)
        /// </summary>
        public Task<IEnumerable<AssetDto>> ListAvailableComponents(Guid organizationId, IMaybe<Guid> packageId)
        {
            // See summary, with no package we are asked the "all packages" variant of the query,
            // thus we need to forget the result of the last call that was specific to a package
            if (packageId.IsNone())
                _availableComponentsChoice.Reset();

            // The first factory targets the v2 endpoints and the second the older per-package
            // components endpoint; which one runs is decided inside VersionChoice.Choose.
            return _availableComponentsChoice
                .Choose(
                    () => ListAvailableComponentsWithGlobals(organizationId, packageId),
                    () => ListAvailableComponentsPreGlobals(organizationId, packageId.Otherwise(Guid.Empty)));
        }

        /// <summary>
        /// Older endpoint that always puts a package id in the path. Each asset is stamped with the
        /// requested package id via WithPackageId; the Select is deferred, so the stamping happens
        /// when the caller enumerates the result.
        /// </summary>
        private async Task<IEnumerable<AssetDto>> ListAvailableComponentsPreGlobals(Guid organizationId, Guid packageId)
        {
            var path = $"/api/organisations/{organizationId}/packages/{packageId}/components";
            using (var message = await CreateApplicationServiceMessage(HttpMethod.Get, path))
            {
                var response = await _client.SendAsync(message);
                var content = await response.Content.ReadAsStringAsync();
                response.EnsureSuccessStatusCode();
                return new JsonDotNetSerializer()
                    .Deserialize<IEnumerable<AssetDto>>(new StringReader(content))
                    .Select(c => c.WithPackageId(packageId));
            }
        }

        /// <summary>
        /// Returns Unavailable on 404 instead of throwing, so a not-found reply reaches the caller
        /// as a value; any other failing status throws from EnsureSuccessStatusCode.
        /// </summary>
        private async Task<MaybeUnavailable<IEnumerable<AssetDto>>> ListAvailableComponentsWithGlobals(Guid organizationId, IMaybe<Guid> packageId)
        {
            // With a package id the query goes to that package's available-assets path; without
            // one it uses the organization-level assets path.
            var path = packageId.Select(id => $"/api/v2/organisations/{organizationId}/packages/{id}/available-assets")
                .Otherwise($"/api/v2/organisations/{organizationId}/assets/");
            using (var message = await CreateApplicationServiceMessage(HttpMethod.Get, path))
            {
                var response = await _client.SendAsync(message);
                var content = await response.Content.ReadAsStringAsync();
                if (response.StatusCode == HttpStatusCode.NotFound)
                    return MaybeUnavailable.Unavailable<IEnumerable<AssetDto>>();
                response.EnsureSuccessStatusCode();
                return MaybeUnavailable.Ok<IEnumerable<AssetDto>>(new JsonDotNetSerializer().Deserialize<IEnumerable<AssetDto>>(new StringReader(content)));
            }
        }

        public async Task<IMaybe<DesignDataDto>> GetDesignData(FlowAppReference app)
        {
            var path = $"/api/v2/organisations/{app.OrgId}/items/{app.AppId}/designerXml/{app.AppVersion}";
            using (var message = await CreateApplicationServiceMessage(HttpMethod.Get, path))
            using (var response = await _client.SendAsync(message))
            {
                // Status handling: 200 yields the raw bytes plus the ETag, or an empty string when
                // the reply has none. 404 yields none, and an error status throws from
                // EnsureSuccessStatusCode. Any other success code, such as 204, also yields none.
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    // Read as bytes rather than text, leaving decoding to whoever consumes
                    // DesignDataDto.
                    var bytes = await response.Content.ReadAsByteArrayAsync();
                    var etag = response.Headers.ETag?.Tag ?? "";
                    return new DesignDataDto(bytes, etag).ToSome();
                }
                else if (response.StatusCode == HttpStatusCode.NotFound)
                {
                    return Actually.No<DesignDataDto>();
                }
                else
                {
                    response.EnsureSuccessStatusCode();
                    return Actually.No<DesignDataDto>();
                }
            }
        }

        /// <summary>
        /// Never throws on a status code: 404, 412 and every other failing status are mapped to
        /// result values, and only success carries back an ETag.
        /// </summary>
        public async Task<PutDesignDataResultDto> PutDesignData(FlowAppReference app, string data, string etag)
        {
            var path = $"/api/v2/organisations/{app.OrgId}/items/{app.AppId}/designerXml/{app.AppVersion}";
            using (var message = await CreateApplicationServiceMessage(HttpMethod.Post, path))
            {
                message.Content = new StringContent(data);
                // Content-Type takes a single value, so the default one set by StringContent is
                // removed before the XML type is added.
                message.Content.Headers.Remove("Content-Type");
                message.Content.Headers.Add("Content-Type", "application/xml;charset=UTF-16");

                // A null or empty etag sends the save without If-Match, so no precondition is
                // checked; a non-empty one lets the service answer a mismatch with 412.
                if (!string.IsNullOrEmpty(etag))
                {
                    message.Headers.IfMatch.Add(new EntityTagHeaderValue(etag));
                }

                using (var response = await _client.SendAsync(message))
                {
                    // 404 and 412 are checked before EnsureSuccessStatusCode so they get their own
                    // results instead of the generic Failure.
                    if (response.StatusCode == HttpStatusCode.NotFound)
                    {
                        return new PutDesignDataResultDto(PutDesignDataResult.AppDoesNotExist, string.Empty);
                    }

                    if (response.StatusCode == HttpStatusCode.PreconditionFailed)
                    {
                        return new PutDesignDataResultDto(PutDesignDataResult.ConcurrencyError, string.Empty);
                    }

                    // Catches only to turn the remaining failing statuses into Failure; the
                    // exception itself is discarded.
                    try
                    {
                        response.EnsureSuccessStatusCode();
                    }
                    catch
                    {
                        return new PutDesignDataResultDto(PutDesignDataResult.Failure, string.Empty);
                    }

                    // Success returns the ETag from the save reply, or an empty string when there
                    // is none, which a caller can pass as the etag of the next save.
                    return new PutDesignDataResultDto(PutDesignDataResult.Success, response.Headers.ETag?.Tag ?? "");
                }
            }
        }

        /// <summary>
        /// Unlike PutDesignData, If-Match is always added and any failing status throws. The etag
        /// must be a quoted entity tag, because EntityTagHeaderValue throws on anything else,
        /// including null or empty.
        /// </summary>
        public async Task PutRuntimeData(FlowAppReference app, string data, string etag)
        {
            var path = $"/api/v2/organisations/{app.OrgId}/items/{app.AppId}/data/{app.AppVersion}";
            using (var message = await CreateApplicationServiceMessage(HttpMethod.Post, path))
            {
                message.Content = new StringContent(data);
                message.Headers.IfMatch.Add(new EntityTagHeaderValue(etag));

                var response = await _client.SendAsync(message);
                response.EnsureSuccessStatusCode();
            }
        }

        /// <summary>
        /// Same request shape and rules as PutRuntimeData, aimed at the tasks path.
        /// </summary>
        public async Task PutTasksData(FlowAppReference app, string data, string etag)
        {
            var path = $"/api/v2/organisations/{app.OrgId}/items/{app.AppId}/tasks/{app.AppVersion}";
            using (var message = await CreateApplicationServiceMessage(HttpMethod.Post, path))
            {
                message.Content = new StringContent(data);
                message.Headers.IfMatch.Add(new EntityTagHeaderValue(etag));

                var response = await _client.SendAsync(message);
                response.EnsureSuccessStatusCode();
            }
        }

        /// <summary>
        /// Sends two requests in order. First, a POST to the branch's validate endpoint with the
        /// component usages returns a snapshot. Then a PUT of branch metadata carries that
        /// snapshot. A failing validate throws before the PUT is sent, so this method never updates
        /// the branch without a snapshot from the same call.
        /// </summary>
        public async Task<BranchDto> Update(FlowAppReference app, string parameterType, string resultType, IEnumerable<ComponentUsageDto> components, int numberOfErrors, bool isInbox, bool hasSuitcase)
        {
            // Declared outside both try blocks so the value from the validate reply can reach the
            // PUT body.
            var snapshot = "";
            var path = $"/api/v2/organisations/{app.OrgId}/items/{app.AppId}/branches/{app.Branch}/validate";
            // Disposed in finally rather than by using, because the same variable is reassigned to
            // the second request below.
            var validateMessage = await CreateApplicationServiceMessage(HttpMethod.Post, path);
            try
            {
                var data = new { Components = components.ToList() };
                validateMessage.Content = new StringContent(new JsonDotNetSerializer().Serialize(data), Encoding.UTF8, "application/json");

                var validateResponse = await _client.SendAsync(validateMessage);
                var validateContent = await validateResponse.Content.ReadAsStringAsync();
                validateResponse.EnsureSuccessStatusCode();

                var validateResponseObj = new JsonDotNetSerializer().Deserialize<ValidationResponse>(validateContent);
                snapshot = validateResponseObj.Snapshot;
            }
            finally
            {
                validateMessage.Dispose();
            }

            path = $"/api/v2/organisations/{app.OrgId}/items/{app.AppId}/branches/{app.Branch}/";
            validateMessage = await CreateApplicationServiceMessage(HttpMethod.Put, path);
            try
            {
                // App_Id carries the app version rather than the app id, and parameterType is sent
                // as PackageType.
                var data = new { App_Id = app.AppVersion, PackageType = parameterType, ResultType = resultType, Snapshot = snapshot, NumberOfErrors = numberOfErrors, IsInbox = isInbox, HasSuitcase = hasSuitcase };
                validateMessage.Content = new StringContent(new JsonDotNetSerializer().Serialize(data), Encoding.UTF8, "application/json");

                var validateResponse = await _client.SendAsync(validateMessage);
                // A failing status throws HttpFailureException with the reply body and numeric
                // status, so callers see the service's error text; a success reply is parsed as
                // the updated branch.
                if (validateResponse.IsSuccessStatusCode)
                {
                    var content = await validateResponse.Content.ReadAsStringAsync();
                    return new JsonDotNetSerializer().Deserialize<BranchDto>(content);
                }
                else
                {
                    throw new HttpFailureException(await validateResponse.Content.ReadAsStringAsync(), (int)validateResponse.StatusCode);
                }
            }
            finally
            {
                validateMessage.Dispose();
            }
        }

        /// <summary>
        /// Posts the commit message for the branch; errors are handled the same way as the PUT in
        /// Update.
        /// </summary>
        public async Task<BranchDto> Commit(FlowAppReference app, string commitMessage)
        {
            var path = $"/api/v2/organisations/{app.OrgId}/items/{app.AppId}/branches/{app.Branch}/commit";
            using (var message = await CreateApplicationServiceMessage(HttpMethod.Post, path))
            {
                var data = new { App_Id = app.AppVersion, Commit_Message = commitMessage };
                message.Content = new StringContent(new JsonDotNetSerializer().Serialize(data), Encoding.UTF8, "application/json");

                var response = await _client.SendAsync(message);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    return new JsonDotNetSerializer().Deserialize<BranchDto>(content);
                }
                else
                {
                    throw new HttpFailureException(await response.Content.ReadAsStringAsync(), (int)response.StatusCode);
                }
            }
        }

        /// <summary>
        /// Uses the batch endpoint with a one-element array and returns the first entry of the
        /// reply, or the default value when the reply array is empty.
        /// </summary>
        public async Task<VersionDto> GetVersionInfo(FlowAppReference appReference)
        {
            // Version service paths use 'organization', unlike the 'organisations' segment in the
            // application service paths.
            var path = $"/api/v2/organization/{appReference.OrgId}/versions/batch";
            using (var message = await CreateVersionServiceMessage(HttpMethod.Post, path))
            {
                var data = new[] { new { Id = appReference.AppId, Version = appReference.AppVersion } };
                message.Content = new StringContent(new JsonDotNetSerializer().Serialize(data), Encoding.UTF8, "application/json");
                var response = await _client.SendAsync(message);
                response.EnsureSuccessStatusCode();

                var content = await response.Content.ReadAsStringAsync();
                return new JsonDotNetSerializer().Deserialize<VersionDto[]>(content).FirstOrDefault();
            }
        }

        /// <summary>
        /// Empty input returns an empty array without sending anything. Otherwise all pairs go in
        /// one body; for example, two pairs become a JSON array of two objects with Id and Version.
        /// The reply array is returned as is, without being matched back to the pairs.
        /// </summary>
        public async Task<IReadOnlyCollection<VersionDto>> GetVersionInfo(Guid orgId, IEnumerable<(Guid appId, Guid version)> appVersionPairs)
        {
            if (!appVersionPairs.Any())
                return Array.Empty<VersionDto>();

            var path = $"/api/v2/organization/{orgId}/versions/batch";
            using (var message = await CreateVersionServiceMessage(HttpMethod.Post, path))
            {
                var data = appVersionPairs.Select(p => new { Id = p.appId, Version = p.version });
                message.Content = new StringContent(new JsonDotNetSerializer().Serialize(data), Encoding.UTF8, "application/json");
                var response = await _client.SendAsync(message);
                response.EnsureSuccessStatusCode();

                var content = await response.Content.ReadAsStringAsync();
                return new JsonDotNetSerializer().Deserialize<VersionDto[]>(content);
            }
        }

        /// <summary>
        /// The security service wraps the user in an envelope; only its UserBasicDto is returned.
        /// </summary>
        public async Task<UserDto> GetUserInfo(Guid organizationId, Guid userId)
        {
            var path = $"/api/v3/user/{userId}/organization/{organizationId}";
            using (var message = await CreateSecurityServiceMessage(HttpMethod.Get, path))
            {
                var response = await _client.SendAsync(message);
                response.EnsureSuccessStatusCode();

                var content = await response.Content.ReadAsStringAsync();
                return new JsonDotNetSerializer().Deserialize<UserDtoWrapper>(content).UserBasicDto;
            }
        }

        /// <summary>
        /// The body is the id collection serialized as a plain JSON array; unlike the batch version
        /// lookup, an empty collection is still sent.
        /// </summary>
        public async Task<IReadOnlyCollection<OrganizationDto>> LookupOrganizations(IEnumerable<Guid> organizationIds)
        {
            var path = "/api/v2/organization/many";
            using (var message = await CreateOrganizationServiceMessage(HttpMethod.Post, path))
            {
                message.Content = new StringContent(new JsonDotNetSerializer().Serialize(organizationIds), Encoding.UTF8, "application/json");
                var response = await _client.SendAsync(message);
                response.EnsureSuccessStatusCode();
                var content = await response.Content.ReadAsStringAsync();
                return new JsonDotNetSerializer().Deserialize<OrganizationDto[]>(content);
            }
        }

        public async Task<WhoAmIDto> WhoAmI()
        {
            var path = "/api/v3/user/whoami";
            using (var message = await CreateSecurityServiceMessage(HttpMethod.Get, path))
            {
                var response = await _client.SendAsync(message);
                response.EnsureSuccessStatusCode();
                var content = await response.Content.ReadAsStringAsync();
                return new JsonDotNetSerializer().Deserialize<WhoAmIDto>(content);
            }
        }

        /// <summary>
        /// Both public creators share one implementation and differ only in the isComponent flag.
        /// </summary>
        public Task<ApplicationDto> CreateApplication(Guid organizationId, Guid packageId, string name, string icon, string color)
        {
            return CreateApplicationOrComponent(organizationId, packageId, name, icon, color, false);
        }

        public Task<ApplicationDto> CreateComponent(Guid organizationId, Guid packageId, string name, string icon, string color)
        {
            return CreateApplicationOrComponent(organizationId, packageId, name, icon, color, true);
        }

        /// <summary>
        /// The flag picks both the collection segment and the payload. Applications send
        /// ProductType 'application' and an Icon, while components send AssetType 'component' and
        /// no icon. A null or empty icon becomes 'default' and a null or empty color becomes
        /// '#141635'; e.g. CreateComponent with color '' posts Color '#141635' and ignores icon
        /// entirely.
        /// </summary>
        private async Task<ApplicationDto> CreateApplicationOrComponent(Guid organizationId, Guid packageId, string name, string icon, string color, bool isComponent)
        {
            var path = $"/api/v2/organisations/{organizationId}/packages/{packageId}/{(isComponent ? "assets" : "products")}/";
            object payload;
            if (!isComponent)
                payload = new { Name = name, ProductType = "application", Description = "", Images = new object[] { }, Icon = string.IsNullOrEmpty(icon) ? "default" : icon, Color = string.IsNullOrEmpty(color) ? "#141635" : color };
            else
                payload = new { Name = name, Description = "", AssetType = "component", Images = new object[] { }, Color = string.IsNullOrEmpty(color) ? "#141635" : color };
            using (var message = await CreateApplicationServiceMessage(HttpMethod.Post, path))
            {
                message.Content = new StringContent(new JsonDotNetSerializer().Serialize(payload), Encoding.UTF8, "application/json");
                var response = await _client.SendAsync(message);
                var content = await response.Content.ReadAsStringAsync();
                response.EnsureSuccessStatusCode();
                return new JsonDotNetSerializer().Deserialize<ApplicationDto>(new StringReader(content));
            }
        }


        /// <summary>
        /// Reads from the variable service, whose path uses 'organizations' and has no version
        /// segment.
        /// </summary>
        public async Task<IEnumerable<VariableDefinitionDto>> GetVariables(Guid organizationId)
        {
            var path = $"/api/organizations/{organizationId}/administration/variables";
            using (var message = await CreateVariableServiceMessage(HttpMethod.Get, path))
            {
                var response = await _client.SendAsync(message);
                var content = await response.Content.ReadAsStringAsync();
                response.EnsureSuccessStatusCode();

                return new JsonDotNetSerializer().Deserialize<IEnumerable<VariableDefinitionDto>>(new StringReader(content));
            }
        }

        /// <summary>
        /// Maps only the Snapshot field of the validate reply, which Update forwards into the
        /// branch PUT.
        /// </summary>
        public class ValidationResponse
        {
            public string Snapshot { get; set; }
        }
    }
}
