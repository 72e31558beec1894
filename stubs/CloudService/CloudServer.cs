// Stand-in for the cloud service (see CloudService.csproj): answers, on 127.0.0.1, the routes of the
// application, version, security, organization, variables and admin-connector services that the cloud client's
// StudioApiClient and ConnectorApiClient call, whatever base path comes before "/api/", and a plain
// sign-in token route, POST /connect/token, that hands out tokens for the store's test user.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CloudService
{
    public class CloudServer : IDisposable
    {
        private static readonly string[] BlobKinds = { "designerXml", "data", "tasks" };

        private readonly CloudStore _store;
        private readonly HttpListener _listener = new HttpListener();

        public CloudServer(CloudStore store, int port)
        {
            _store = store;
            BaseUrl = $"http://127.0.0.1:{port}";
            _listener.Prefixes.Add(BaseUrl + "/");
        }

        public string BaseUrl { get; }

        public void Start()
        {
            _listener.Start();
            Task.Run(Listen);
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private async Task Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    return;
                }
                _ = Task.Run(() => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            Reply reply;
            try
            {
                var body = new MemoryStream();
                request.InputStream.CopyTo(body);
                lock (_store.Sync)
                    reply = Route(request, body.ToArray());
            }
            catch (ApiException e)
            {
                reply = Reply.Text(e.StatusCode, e.Message);
            }
            catch (Exception e) when (e is JsonException || e is FormatException || e is InvalidCastException || e is ArgumentException)
            {
                reply = Reply.Text(400, e.Message);
            }
            catch (Exception e)
            {
                reply = Reply.Text(500, e.ToString());
            }

            Console.WriteLine($"{request.HttpMethod} {request.Url.AbsolutePath} {reply.Status}");
            var response = context.Response;
            try
            {
                response.StatusCode = reply.Status;
                if (reply.ETag != null)
                    response.AddHeader("ETag", reply.ETag);
                if (reply.ContentType != null)
                    response.ContentType = reply.ContentType;
                response.ContentLength64 = reply.Content.Length;
                response.OutputStream.Write(reply.Content, 0, reply.Content.Length);
                response.Close();
            }
            catch (Exception)
            {
                // The client went away; nothing is left to answer.
            }
        }

        private Reply Route(HttpListenerRequest request, byte[] body)
        {
            var method = request.HttpMethod;
            var all = request.Url.AbsolutePath.Split('/').Where(s => s != "").Select(Uri.UnescapeDataString).ToArray();
            if (Match(all, "connect/token", out _))
                return method == "POST" ? Token(ParseForm(Encoding.UTF8.GetString(body))) : Reply.Text(405, "Method not allowed.");

            var api = Array.IndexOf(all, "api");
            if (api < 0)
                throw new ApiException(404, "Not found.");
            var s = all.Skip(api).ToArray();

            var authorization = request.Headers["Authorization"] ?? "";
            var user = authorization.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)
                ? _store.UserForAccessToken(authorization.Substring(7).Trim())
                : null;
            if (user == null)
                return Reply.Text(401, "Not signed in.");

            Dictionary<string, string> v;
            string Allow(params string[] methods) => methods.Contains(method) ? method : throw new ApiException(405, "Method not allowed.");

            if (Match(s, "api/v2/organisations/{org}/packages", out v))
                return Allow("GET", "POST") == "GET" ? ListPackages(Id(v, "org")) : CreatePackage(Id(v, "org"), Json(body));
            if (Match(s, "api/v2/organisations/{org}/packages/{pkg}/available-assets", out v) && Allow("GET") != null)
                return ListAssets(Id(v, "org"), i => i.PackageId == null || i.PackageId == Id(v, "pkg"));
            if (Match(s, "api/v2/organisations/{org}/assets", out v) && Allow("GET") != null)
                return ListAssets(Id(v, "org"), i => true);
            if (Match(s, "api/organisations/{org}/packages/{pkg}/components", out v) && Allow("GET") != null)
                return ListAssets(Id(v, "org"), i => i.PackageId == Id(v, "pkg"));
            if (Match(s, "api/v2/organisations/{org}/packages/{pkg}/{kind}", out v) && IsKindSegment(v["kind"]) && Allow("POST") != null)
                return CreateItem(Id(v, "org"), Id(v, "pkg"), v["kind"], Json(body), user);
            if ((Match(s, "api/v2/organisations/{org}/packages/{pkg}/{kind}/{id}", out v) || Match(s, "api/v2/organisations/{org}/{kind}/{id}", out v))
                && IsKindSegment(v["kind"]))
                return Allow("GET", "DELETE") == "GET" ? GetItem(v) : RemoveItem(v);
            if (Match(s, "api/v2/organisations/{org}/items/{id}/{blob}/{version}", out v) && BlobKinds.Contains(v["blob"]))
                return Allow("GET", "POST") == "GET" ? GetBlob(v) : PutBlob(v, request, body);
            if (Match(s, "api/v2/organisations/{org}/items/{id}/branches/{branch}/validate", out v) && Allow("POST") != null)
                return Validate(Id(v, "org"), Json(body));
            if (Match(s, "api/v2/organisations/{org}/items/{id}/branches/{branch}", out v) && Allow("PUT") != null)
                return UpdateBranch(v, Json(body), user);
            if (Match(s, "api/v2/organisations/{org}/items/{id}/branches/{branch}/commit", out v) && Allow("POST") != null)
                return Commit(v, Json(body), user);
            if (Match(s, "api/v2/organization/{org}/versions/batch", out v) && Allow("POST") != null)
                return VersionBatch(Id(v, "org"), (JArray)Json(body));
            if (Match(s, "api/v2/organization/many", out v) && Allow("POST") != null)
                return Reply.Json(((JArray)Json(body)).Select(t => (Guid)t).Where(_store.Organisations.ContainsKey)
                    .Select(id => OrganisationJson(_store.Organisations[id])));
            if (Match(s, "api/v2/organization", out v) && Allow("POST") != null)
                return CreateOrganisation(Json(body), user);
            if (Match(s, "api/v3/user/whoami", out v) && Allow("GET") != null)
                return Reply.Json(new
                {
                    UserBasicDto = UserJson(user),
                    Organizations = _store.Organisations.Values.Where(o => o.Members.Contains(user.Id)).Select(OrganisationJson)
                });
            if (Match(s, "api/v3/user/{user}/organization/{org}", out v) && Allow("GET") != null)
                return UserInOrganisation(Id(v, "user"), Id(v, "org"));
            if (Match(s, "api/organizations/{org}/administration/variables", out v))
                return Allow("GET", "POST") == "GET" ? ListVariables(Id(v, "org")) : AddVariable(Id(v, "org"), Json(body));
            if (Match(s, "api/organisation/{org}/connectors", out v) && Allow("GET") != null)
                return Reply.Json(_store.Organisation(Id(v, "org")).Connectors.Select(c => new { id = c.Id, name = c.Name, type = c.Type }));
            throw new ApiException(404, "Not found.");
        }

        // ---- sign-in stand-in ----

        private Reply Token(NameValueCollection form)
        {
            Guid userId;
            switch (form["grant_type"])
            {
                // No client id or secret is checked here: every client_credentials request is
                // signed in as the store's test user. A standard OAuth 2.0 token endpoint
                // authenticates the client first.
                case "client_credentials":
                    userId = _store.TestUser.Id;
                    break;
                case "refresh_token":
                    if (!_store.TryRedeemRefreshToken(form["refresh_token"], out userId))
                        return Reply.Json(new { error = "invalid_grant" }, 400);
                    break;
                default:
                    return Reply.Json(new { error = "unsupported_grant_type" }, 400);
            }
            var user = _store.Users[userId];
            var (access, refresh) = _store.IssueTokens(userId);
            // An unsigned identity token (alg "none") naming the user; the designer only stores it.
            string Part(object o) => Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(o))).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            var idToken = Part(new { alg = "none", typ = "JWT" }) + "." + Part(new { sub = user.Id, name = user.Name, email = user.Email }) + ".";
            return Reply.Json(new
            {
                access_token = access, token_type = "Bearer", expires_in = (int)CloudStore.TokenLifetime.TotalSeconds,
                refresh_token = refresh, id_token = idToken
            });
        }

        // ---- application service ----

        private Reply ListPackages(Guid orgId) =>
            Reply.Json(_store.Organisation(orgId).Packages.Select(p => new { Id = p.Id, Name = p.Name }));

        private Reply CreatePackage(Guid orgId, JToken body)
        {
            var package = new Package { Id = (Guid?)Field(body, "Id") ?? Guid.NewGuid(), Name = Required(body, "Name") };
            _store.Organisation(orgId).Packages.Add(package);
            return Reply.Json(new { Id = package.Id, Name = package.Name }, 201);
        }

        private Reply ListAssets(Guid orgId, Func<Item, bool> filter)
        {
            _store.Organisation(orgId);
            return Reply.Json(_store.Items.Values.Where(i => i.OrgId == orgId && !i.Removed && i.IsAsset).Where(filter).Select(AssetJson));
        }

        private Reply CreateItem(Guid orgId, Guid packageId, string kindSegment, JToken body, User user)
        {
            var kind = kindSegment == "products" ? "application" : ((string)Field(body, "AssetType") ?? "component");
            var item = _store.CreateItem(orgId, packageId, kind, Required(body, "Name"), (string)Field(body, "Icon") ?? "default",
                (string)Field(body, "Color"), user.Id);
            return Reply.Json(ApplicationJson(item), 201);
        }

        private Item ItemAt(Dictionary<string, string> v)
        {
            var item = _store.Item(Id(v, "org"), Id(v, "id"));
            var packageId = v.ContainsKey("pkg") ? Id(v, "pkg") : (Guid?)null;
            if (item.IsAsset != (v["kind"] == "assets") || (packageId != null && item.PackageId != packageId))
                throw new ApiException(404, $"Item {item.Id} does not exist here.");
            return item;
        }

        private Reply GetItem(Dictionary<string, string> v) => Reply.Json(ApplicationJson(ItemAt(v)));

        private Reply RemoveItem(Dictionary<string, string> v)
        {
            ItemAt(v).Removed = true;
            return new Reply { Status = 204 };
        }

        private ItemVersion VersionAt(Dictionary<string, string> v, out Item item)
        {
            item = _store.Item(Id(v, "org"), Id(v, "id"));
            if (item.Versions.TryGetValue(Id(v, "version"), out var version))
                return version;
            throw new ApiException(404, $"Version {v["version"]} does not exist.");
        }

        private Reply GetBlob(Dictionary<string, string> v)
        {
            if (!VersionAt(v, out _).Blobs.TryGetValue(v["blob"], out var blob))
                throw new ApiException(404, $"No {v["blob"]} is stored for this version.");
            return new Reply { Content = blob.Content, ContentType = blob.ContentType, ETag = blob.ETag };
        }

        /// <summary>
        /// If-Match is honoured: "*" (also quoted) matches any stored content, any other tag must be the
        /// stored one (412 otherwise). A committed version is locked (423).
        /// </summary>
        private Reply PutBlob(Dictionary<string, string> v, HttpListenerRequest request, byte[] body)
        {
            var version = VersionAt(v, out _);
            if (version.Committed)
                throw new ApiException(423, $"Version {version.Id} is committed and locked.");
            version.Blobs.TryGetValue(v["blob"], out var current);
            var ifMatch = request.Headers["If-Match"];
            if (ifMatch != null)
            {
                var tags = ifMatch.Split(',').Select(t => t.Trim()).Select(t => t.StartsWith("W/") ? t.Substring(2) : t).ToList();
                if (!tags.Any(t => t == "*" || t == "\"*\"" || (current != null && t == current.ETag)))
                    throw new ApiException(412, "The stored content has changed since it was read.");
            }
            var blob = new Blob(body, request.ContentType ?? "application/octet-stream", CloudStore.NewETag());
            version.Blobs[v["blob"]] = blob;
            return new Reply { ETag = blob.ETag };
        }

        /// <summary>
        /// Checks the component usages against the organisation's components, and hands out a snapshot id
        /// for the branch update to refer to. Only the components are judged here.
        /// </summary>
        private Reply Validate(Guid orgId, JToken body)
        {
            _store.Organisation(orgId);
            var usages = ((JArray)Field(body, "Components") ?? new JArray()).Select(c => c.ToObject<Usage>()).ToList();
            foreach (var usage in usages)
            {
                if (!_store.Items.TryGetValue(usage.AssetId, out var asset) || asset.OrgId != orgId || asset.Removed || !asset.IsAsset)
                    throw new ApiException(422, $"Component {usage.AssetId} does not exist.");
                if (usage.AssetVersion != Guid.Empty && !(asset.Versions.TryGetValue(usage.AssetVersion, out var used) && used.Committed))
                    throw new ApiException(422, $"Component {asset.Name} has no committed version {usage.AssetVersion}.");
            }
            var snapshot = Guid.NewGuid().ToString("N");
            _store.Snapshots[snapshot] = (orgId, usages);
            return Reply.Json(new { Snapshot = snapshot });
        }

        /// <summary>The branch's head, named by App_Id, is the only version that may change (423 otherwise).</summary>
        private ItemVersion EditableHead(Dictionary<string, string> v, JToken body, out Item item)
        {
            item = _store.Item(Id(v, "org"), Id(v, "id"));
            if (item.BranchId != Id(v, "branch"))
                throw new ApiException(404, $"Branch {v["branch"]} does not exist.");
            var versionId = (Guid)Field(body, "App_Id");
            if (!item.Versions.ContainsKey(versionId))
                throw new ApiException(404, $"Version {versionId} does not exist.");
            if (versionId != item.HeadVersionId)
                throw new ApiException(423, $"Version {versionId} is committed and locked.");
            return item.Head;
        }

        private Reply UpdateBranch(Dictionary<string, string> v, JToken body, User user)
        {
            var head = EditableHead(v, body, out var item);
            var snapshotId = (string)Field(body, "Snapshot") ?? "";
            if (!_store.Snapshots.TryGetValue(snapshotId, out var snapshot) || snapshot.OrgId != item.OrgId)
                throw new ApiException(400, "The snapshot is unknown; validate first.");
            _store.Snapshots.Remove(snapshotId);

            head.ParameterType = (string)Field(body, "PackageType");
            head.ResultType = (string)Field(body, "ResultType");
            head.Assets = snapshot.Usages;
            head.Errors = (int?)Field(body, "NumberOfErrors") ?? 0;
            head.IsInbox = (bool?)Field(body, "IsInbox") ?? false;
            head.HasSuitcase = (bool?)Field(body, "HasSuitcase") ?? false;
            head.Timestamp = item.LastSavedDate = DateTimeOffset.UtcNow;
            head.CreatedBy = item.LastSaveUserId = user.Id;
            return Reply.Json(BranchJson(item));
        }

        /// <summary>
        /// Locks the head as a committed version and starts a new head from it, with the same content
        /// (and so the same ETags).
        /// </summary>
        private Reply Commit(Dictionary<string, string> v, JToken body, User user)
        {
            var head = EditableHead(v, body, out var item);
            head.Committed = true;
            head.Comment = (string)Field(body, "Commit_Message") ?? "";
            head.Timestamp = DateTimeOffset.UtcNow;
            head.CreatedBy = user.Id;
            item.LatestCommittedId = head.Id;

            var next = new ItemVersion
            {
                Id = Guid.NewGuid(), ItemId = item.Id, Number = head.Number + 1, BasedOnId = head.Id, Timestamp = head.Timestamp,
                CreatedBy = user.Id, ParameterType = head.ParameterType, ResultType = head.ResultType, Assets = head.Assets.ToList(),
                Errors = head.Errors, IsInbox = head.IsInbox, HasSuitcase = head.HasSuitcase,
            };
            foreach (var blob in head.Blobs)
                next.Blobs[blob.Key] = blob.Value;
            item.Versions[next.Id] = next;
            item.HeadVersionId = next.Id;
            return Reply.Json(BranchJson(item));
        }

        // ---- version, organization, security, variables services ----

        private Reply VersionBatch(Guid orgId, JArray pairs)
        {
            _store.Organisation(orgId);
            var found = new List<object>();
            foreach (var pair in pairs)
            {
                if (_store.Items.TryGetValue((Guid)Field(pair, "Id"), out var item) && item.OrgId == orgId && !item.Removed
                    && item.Versions.TryGetValue((Guid)Field(pair, "Version"), out var version))
                {
                    found.Add(new
                    {
                        versionId = version.Id, itemId = item.Id, comment = version.Comment, timestamp = version.Timestamp,
                        resultType = version.ResultType, createdBy = version.CreatedBy, number = version.Number.ToString(),
                        assets = version.Assets.Select(a => new { Id = a.AssetId, VersionId = a.AssetVersion }), Errors = version.Errors
                    });
                }
            }
            return Reply.Json(found);
        }

        private Reply CreateOrganisation(JToken body, User user)
        {
            var org = new Organisation { Id = (Guid?)Field(body, "Id") ?? Guid.NewGuid(), Name = Required(body, "Name") };
            if (_store.Organisations.ContainsKey(org.Id))
                throw new ApiException(409, $"Organisation {org.Id} exists already.");
            org.Members.Add(user.Id);
            _store.Organisations[org.Id] = org;
            return Reply.Json(OrganisationJson(org), 201);
        }

        private Reply UserInOrganisation(Guid userId, Guid orgId)
        {
            var org = _store.Organisation(orgId);
            if (!_store.Users.TryGetValue(userId, out var user) || !org.Members.Contains(userId))
                throw new ApiException(404, $"User {userId} is not a member of {org.Name}.");
            return Reply.Json(new { UserBasicDto = UserJson(user) });
        }

        private Reply ListVariables(Guid orgId) =>
            Reply.Json(_store.Organisation(orgId).Variables.Select(n => new { Name = n }));

        private Reply AddVariable(Guid orgId, JToken body)
        {
            var org = _store.Organisation(orgId);
            var name = Required(body, "Name");
            if (org.Variables.Contains(name))
                throw new ApiException(409, $"Variable {name} exists already.");
            org.Variables.Add(name);
            return Reply.Json(new { Name = name }, 201);
        }

        // ---- shapes ----

        private static object OrganisationJson(Organisation o) => new { Id = o.Id, Name = o.Name };

        private object UserJson(User u) => new
        {
            name = u.Name, email = u.Email,
            organizationsIds = _store.Organisations.Values.Where(o => o.Members.Contains(u.Id)).Select(o => o.Id)
        };

        private static object ApplicationJson(Item i) => new { id = i.Id, name = i.Name, color = i.Color, mainBranch = BranchJson(i) };

        private static object AssetJson(Item i) => new { id = i.Id, packageId = i.PackageId, name = i.Name, color = i.Color, mainBranch = BranchJson(i), Type = i.Kind };

        private static object BranchJson(Item i) => new
        {
            Id = i.BranchId, headVersionId = i.HeadVersionId, HeadVersionNumber = i.Head.Number.ToString(),
            latestCommitted = i.LatestCommittedId is Guid c ? AppVersionJson(i.Versions[c]) : null,
            LastSavedDate = i.LastSavedDate, LastSaveUserId = i.LastSaveUserId, versionInfo = VersionInfoJson(i.Head)
        };

        private static object AppVersionJson(ItemVersion v) => new
        {
            id = v.Id, VersionNumber = v.Number.ToString(), Timestamp = v.Timestamp, comment = v.Comment, basedOnId = v.BasedOnId,
            versionInfo = VersionInfoJson(v)
        };

        private static object VersionInfoJson(ItemVersion v) => new
        {
            parameterType = v.ParameterType, resultType = v.ResultType, assets = v.Assets, errors = v.Errors, isInbox = v.IsInbox
        };

        // ---- helpers ----

        private static bool IsKindSegment(string segment) => segment == "products" || segment == "assets";

        /// <summary>Matches path segments against a pattern whose {name} segments take any value.</summary>
        private static bool Match(string[] segments, string pattern, out Dictionary<string, string> values)
        {
            var parts = pattern.Split('/');
            values = new Dictionary<string, string>();
            if (parts.Length != segments.Length)
                return false;
            for (var i = 0; i < parts.Length; i++)
            {
                if (parts[i].StartsWith("{"))
                    values[parts[i].Trim('{', '}')] = segments[i];
                else if (!string.Equals(parts[i], segments[i], StringComparison.OrdinalIgnoreCase))
                    return false;
            }
            return true;
        }

        private static Guid Id(Dictionary<string, string> values, string name) =>
            Guid.TryParse(values[name], out var id) ? id : throw new ApiException(404, $"'{values[name]}' is no id.");

        private static JToken Json(byte[] body) => JToken.Parse(Encoding.UTF8.GetString(body));

        private static JToken Field(JToken body, string name) =>
            body is JObject o && o.GetValue(name, StringComparison.OrdinalIgnoreCase) is JToken t && t.Type != JTokenType.Null ? t : null;

        private static string Required(JToken body, string name) =>
            (string)Field(body, name) is string value && value != "" ? value : throw new ApiException(400, $"{name} is required.");

        private static NameValueCollection ParseForm(string form)
        {
            var values = new NameValueCollection();
            foreach (var pair in form.Split('&').Where(p => p != ""))
            {
                var at = pair.IndexOf('=');
                string Decode(string x) => Uri.UnescapeDataString(x.Replace('+', ' '));
                values[Decode(at < 0 ? pair : pair.Substring(0, at))] = at < 0 ? "" : Decode(pair.Substring(at + 1));
            }
            return values;
        }
    }
}
