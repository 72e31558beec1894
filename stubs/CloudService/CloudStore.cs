// Stand-in for the cloud service (see CloudService.csproj): everything the service keeps, in memory.
// Callers hold Sync while they read or change it.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace CloudService
{
    public class CloudStore
    {
        public object Sync { get; } = new object();

        public Dictionary<Guid, User> Users { get; } = new Dictionary<Guid, User>();
        public Dictionary<Guid, Organisation> Organisations { get; } = new Dictionary<Guid, Organisation>();
        public Dictionary<Guid, Item> Items { get; } = new Dictionary<Guid, Item>();
        /// <summary>Component lists that passed validation, by the snapshot id handed out for them.</summary>
        public Dictionary<string, (Guid OrgId, List<Usage> Usages)> Snapshots { get; } = new Dictionary<string, (Guid, List<Usage>)>();

        /// <summary>Refresh tokens already used; each one is good once.</summary>
        private readonly HashSet<string> _redeemed = new HashSet<string>();

        public static readonly TimeSpan TokenLifetime = TimeSpan.FromHours(1);

        /// <summary>The user that sign-in hands tokens out for: the first one seeded, or one made here.</summary>
        public User TestUser { get; private set; }

        public CloudStore()
        {
            TestUser = new User { Id = Guid.NewGuid(), Name = "Test User", Email = "test.user@example.invalid" };
            Users[TestUser.Id] = TestUser;
        }

        public static string NewETag() => "\"" + Guid.NewGuid().ToString("N") + "\"";

        /// <summary>
        /// Tokens name their user (and the access token its expiry), so the designer's stored tokens stay good
        /// when the stand-in is started again: "user.expiry.nonce" and "user.nonce".
        /// </summary>
        public (string Access, string Refresh) IssueTokens(Guid userId)
        {
            var expires = (DateTimeOffset.UtcNow + TokenLifetime).ToUnixTimeSeconds();
            return ($"{userId:N}.{expires}.{Guid.NewGuid():N}", $"{userId:N}.{Guid.NewGuid():N}");
        }

        public bool TryRedeemRefreshToken(string refresh, out Guid userId)
        {
            var parts = (refresh ?? "").Split('.');
            userId = Guid.Empty;
            return parts.Length == 2 && Guid.TryParse(parts[0], out userId) && Users.ContainsKey(userId) && _redeemed.Add(refresh);
        }

        public User UserForAccessToken(string access)
        {
            var parts = (access ?? "").Split('.');
            if (parts.Length == 3 && Guid.TryParse(parts[0], out var userId) && long.TryParse(parts[1], out var expires)
                && DateTimeOffset.FromUnixTimeSeconds(expires) > DateTimeOffset.UtcNow && Users.TryGetValue(userId, out var user))
                return user;
            return null;
        }

        public Organisation Organisation(Guid id)
        {
            if (Organisations.TryGetValue(id, out var org))
                return org;
            throw new ApiException(404, $"Organisation {id} does not exist.");
        }

        /// <summary>An item of the organisation that was not removed, or 404.</summary>
        public Item Item(Guid orgId, Guid id)
        {
            if (Items.TryGetValue(id, out var item) && item.OrgId == orgId && !item.Removed)
                return item;
            throw new ApiException(404, $"Item {id} does not exist.");
        }

        public Item CreateItem(Guid orgId, Guid? packageId, string kind, string name, string icon, string color, Guid userId,
            Guid? id = null, Guid? branchId = null, Guid? versionId = null)
        {
            var org = Organisation(orgId);
            if (packageId.HasValue && org.Packages.All(p => p.Id != packageId.Value))
                throw new ApiException(404, $"Package {packageId} does not exist.");
            var now = DateTimeOffset.UtcNow;
            var item = new Item
            {
                Id = id ?? Guid.NewGuid(), OrgId = orgId, PackageId = packageId, Kind = kind, Name = name, Icon = icon, Color = color,
                BranchId = branchId ?? Guid.NewGuid(), LastSavedDate = now, LastSaveUserId = userId,
            };
            var head = new ItemVersion { Id = versionId ?? Guid.NewGuid(), ItemId = item.Id, Number = 1, Timestamp = now, CreatedBy = userId };
            item.Versions[head.Id] = head;
            item.HeadVersionId = head.Id;
            Items[item.Id] = item;
            return item;
        }

        /// <summary>
        /// Reads a seed such as seed.json: users (the first one is the sign-in test user), and organisations
        /// with variables, connectors, packages and their items, and items of no package. Every seeded user
        /// is a member of every seeded organisation.
        /// </summary>
        public void Seed(string json)
        {
            var seed = JObject.Parse(json);
            var users = ((JArray)seed["users"] ?? new JArray()).Select(u => new User
            {
                Id = (Guid?)u["id"] ?? Guid.NewGuid(), Name = (string)u["name"], Email = (string)u["email"]
            }).ToList();
            if (users.Count > 0)
            {
                Users.Remove(TestUser.Id);
                TestUser = users[0];
            }
            foreach (var user in users)
                Users[user.Id] = user;

            foreach (var o in (JArray)seed["organisations"] ?? new JArray())
            {
                var org = new Organisation { Id = (Guid?)o["id"] ?? Guid.NewGuid(), Name = (string)o["name"] };
                Organisations[org.Id] = org;
                foreach (var user in Users.Values)
                    org.Members.Add(user.Id);
                org.Variables.AddRange(((JArray)o["variables"] ?? new JArray()).Select(v => (string)v));
                org.Connectors.AddRange(((JArray)o["connectors"] ?? new JArray()).Select(c => new Connector
                {
                    Id = (Guid?)c["id"] ?? Guid.NewGuid(), Name = (string)c["name"], Type = (string)c["type"]
                }));
                foreach (var p in (JArray)o["packages"] ?? new JArray())
                {
                    var package = new Package { Id = (Guid?)p["id"] ?? Guid.NewGuid(), Name = (string)p["name"] };
                    org.Packages.Add(package);
                    SeedItems(org.Id, package.Id, (JArray)p["items"]);
                }
                SeedItems(org.Id, null, (JArray)o["items"]);
            }
        }

        private void SeedItems(Guid orgId, Guid? packageId, JArray items)
        {
            foreach (var i in items ?? new JArray())
            {
                var item = CreateItem(orgId, packageId, (string)i["kind"] ?? "application", (string)i["name"], (string)i["icon"] ?? "default",
                    (string)i["color"] ?? "#141635", TestUser.Id, (Guid?)i["id"], (Guid?)i["branch"], (Guid?)i["version"]);
                var xml = (string)i["designerXml"];
                if (xml != null)
                    item.Head.Blobs["designerXml"] = new Blob(System.Text.Encoding.UTF8.GetBytes(xml), "application/xml", NewETag());
            }
        }
    }
}
