/*
 * Drives the designer's cloud client and AppEditorPresenter against a CloudServer that StandIn
 * starts and seeds for each test. Each test sets up state through the client (or through raw
 * HTTP), then asserts only after all its calls have run. It checks listing, design XML download
 * and upload with ETags, save then commit, organisation variables and version info. xUnit creates
 * a new class instance for every test and disposes it afterwards, so no test sees another test's
 * writes.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using ElbeRix.Flow.Designer.Cloud;
using ElbeRix.Flow.Designer.Cloud.Dto;
using ElbeRix.Framework.Util;
using Xunit;

namespace CloudService.Tests
{
    /// <summary>What the designer does with the cloud service, through the cloud client (ElbeRix.Flow.Designer.Cloud) against the stand-in.</summary>
    public class DesignerJobsTests : IDisposable
    {
        /// <summary>
        /// Built once per test instance, so every test starts from the same seed on its own port.
        /// </summary>
        private readonly StandIn _cloud = new StandIn();

        /// <summary>
        /// xUnit calls this after each test, which stops that test's server and its HttpClient.
        /// </summary>
        public void Dispose() => _cloud.Dispose();

        /// <summary>
        /// One usage of the seeded component, with the same parameter and result types that the
        /// commit test saves. That is why the saved version is expected to list exactly one asset,
        /// the component.
        /// </summary>
        private static ComponentUsage[] UsesComponent => new[] { new ComponentUsage(StandIn.Component, "{a:int}", "{b:string}", false) };

        [Fact]
        public async Task Lists_an_organisations_packages_and_apps()
        {
            // Adds an app named "Orders" to the seeded package. The test later expects it to
            // report colour #141635, although no colour value is passed here.
            var created = await _cloud.Client.CreateApplication(StandIn.Org, StandIn.Package, "Orders", "", "");

            var packages = await _cloud.Client.GetPackages(StandIn.Org);
            // Guid.Empty as the version still returns the seeded app with its head at AppVersion.
            // So the version in the reference is not expected to pick which metadata comes back.
            var app = await _cloud.Client.GetApplicationMetadata(StandIn.AppAt(Guid.Empty));
            // Addresses the new app only through the id, head version and main-branch id that
            // CreateApplication returned.
            var orders = await _cloud.Client.GetApplicationMetadata(new FlowAppReference(true, StandIn.Org, StandIn.Package.ToSome(), created.id,
                created.mainBranch.headVersionId, created.mainBranch.Id, FlowAppReference.ItemType.App));
            // Only the seeded component is expected, with Type "component". The app created above
            // does not show up in this list.
            var components = (await _cloud.Client.ListAvailableComponents(StandIn.Org, StandIn.Package.ToSome())).ToList();

            Assert.Equal(new[] { "Test Package" }, packages.Select(p => p.Name));
            Assert.Equal(("Test App", StandIn.AppVersion), (app.name, app.mainBranch.headVersionId));
            Assert.Equal(("Orders", "#141635"), (orders.name, orders.color));
            Assert.Equal(new[] { ("Test Component", "component") }, components.Select(c => (c.name, c.Type)));
        }

        [Fact]
        public async Task Downloads_an_apps_designer_xml()
        {
            var design = await _cloud.Client.GetDesignData(StandIn.AppAt(StandIn.AppVersion));
            // An unknown version is expected to give an empty option (checked with IsNone), not an
            // exception.
            var unknownVersion = await _cloud.Client.GetDesignData(StandIn.AppAt(Guid.NewGuid()));

            Assert.True(design.TryGetValue(out var data));
            Assert.Equal(StandIn.Xml, Encoding.UTF8.GetString(data.Content));
            // The ETag must be non-empty, because a later PutDesignData hands it back to show
            // which version the writer read.
            Assert.NotEqual("", data.ETag);
            Assert.True(unknownVersion.IsNone());
        }

        [Fact]
        public async Task Puts_changed_designer_xml_and_gets_it_back()
        {
            var app = StandIn.AppAt(StandIn.AppVersion);
            var read = (await _cloud.Client.GetDesignData(app)).Otherwise(() => null);

            // Passing the ETag just read makes this an unconflicted write. The XML contains 'ö'
            // and 'ß', so the read-back checks that non-ASCII content survives the UTF-8 round
            // trip.
            var put = await _cloud.Client.PutDesignData(app, "<Workflow name='Größe'/>", read.ETag);
            var again = (await _cloud.Client.GetDesignData(app)).Otherwise(() => null);

            Assert.Equal(PutDesignDataResult.Success, put.Result);
            // A successful put is expected to issue a fresh ETag, and the next read is expected to
            // return that same ETag.
            Assert.NotEqual(read.ETag, put.ETag);
            Assert.Equal("<Workflow name='Größe'/>", Encoding.UTF8.GetString(again.Content));
            Assert.Equal(put.ETag, again.ETag);
        }

        [Fact]
        public async Task Validates_and_commits_a_branch()
        {
            // The editor is opened with an empty ETag on the unchanged seeded app, and the save
            // below is expected to go through.
            var editor = _cloud.Editor(StandIn.AppAt(StandIn.AppVersion), "");

            // The 2 is the error count that versionInfo.errors later reports. The final false
            // means the save is not forced.
            await editor.Save("{a:int}", "{b:string}", UsesComponent, 2, true, false, "<Workflow saved='1'/>", "{}", "[]", false);
            // From the assertions: the commit freezes AppVersion as version "1" with this comment.
            // It also moves the editor to a new head, numbered "2", which becomes
            // mainBranch.headVersionId.
            await editor.Commit("First release");

            // editor.AppReference now points at the new head. So both reads are of that head, and
            // its design XML is expected to equal the XML saved before the commit.
            var app = await _cloud.Client.GetApplicationMetadata(editor.AppReference);
            var head = (await _cloud.Client.GetDesignData(editor.AppReference)).Otherwise(() => null);
            Assert.Equal("Test User", editor.LastSaveUser.Name);
            Assert.Equal("2", editor.HeadVersionNumber);
            Assert.NotEqual(StandIn.AppVersion, editor.AppReference.AppVersion);
            Assert.Equal(editor.AppReference.AppVersion, app.mainBranch.headVersionId);
            Assert.Equal((StandIn.AppVersion, "First release", "1"), (app.mainBranch.latestCommitted.id, app.mainBranch.latestCommitted.comment,
                app.mainBranch.latestCommitted.VersionNumber));
            Assert.Equal(("{a:int}", 2, StandIn.Component), (app.mainBranch.versionInfo.parameterType, app.mainBranch.versionInfo.errors,
                app.mainBranch.versionInfo.assets.Single().AssetId));
            Assert.Equal("<Workflow saved='1'/>", Encoding.UTF8.GetString(head.Content));
        }

        [Fact]
        public async Task Reads_organisation_variables()
        {
            // Nothing is read at construction; the variables are fetched by Reload below.
            var variables = new VariableStateManager(_cloud.Client);
            // Adds "Region" by posting straight to the variables route, bypassing the client, so
            // the test shows that Reload fetches the list afresh.
            var message = new HttpRequestMessage(HttpMethod.Post, _cloud.Url("variables") + $"/api/organizations/{StandIn.Org}/administration/variables")
            {
                Content = new StringContent("{\"Name\":\"Region\"}", Encoding.UTF8, "application/json")
            };
            // Uses the same cached token the client gets from GetToken.
            message.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", await _cloud.GetToken());
            (await _cloud.Http.SendAsync(message)).EnsureSuccessStatusCode();

            await variables.Reload(StandIn.Org);

            // The seeded variables are expected first, in seed order, followed by the one added
            // above.
            Assert.Equal(new[] { "CompanyName", "ApiBaseUrl", "Region" }, new OrganizationVariableSource(variables, StandIn.Org).GetVariables());
        }

        [Fact]
        public async Task Reads_version_data_of_a_committed_version()
        {
            var app = StandIn.AppAt(StandIn.AppVersion);
            // Updates the seeded head with result type "{done:bool}", one component usage and 0
            // errors. The commit then freezes it with the comment "Checked".
            await _cloud.Client.Update(app, "{}", "{done:bool}", new[] { new ComponentUsageDto { AssetId = StandIn.Component } }, 0, false, false);
            var branch = await _cloud.Client.Commit(app, "Checked");

            // The reference still names AppVersion, which is now the committed version, numbered
            // "1".
            var version = await _cloud.Client.GetVersionInfo(app);
            // Asks for three pairs: the committed version, the new head returned by Commit, and an
            // unknown app id. Only two results, "1" and "2", are expected, so the unknown pair is
            // dropped rather than reported.
            var batch = await _cloud.Client.GetVersionInfo(StandIn.Org, new[] { (StandIn.App, StandIn.AppVersion), (StandIn.App, branch.headVersionId), (Guid.NewGuid(), StandIn.AppVersion) });
            // The error handler rethrows, so a failed lookup fails the test instead of being
            // ignored, unlike the handler in StandIn.Editor.
            var author = await new UserInfoService(_cloud.Client, e => throw e).GetUserInfo(StandIn.Org, version.createdBy);

            Assert.Equal(("1", "Checked", "{done:bool}"), (version.number, version.comment, version.resultType));
            Assert.Equal(StandIn.Component, version.assets.Single().Id);
            Assert.Equal(new[] { "1", "2" }, batch.Select(v => v.number));
            Assert.Equal("test.user@example.invalid", author.Otherwise(() => null).Email);
        }
    }
}
