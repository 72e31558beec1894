/*
 * Checks the three refusals a save through AppEditorPresenter can meet, each surfacing as its own
 * exception type. Each test also checks the matching PutDesignDataResult or read result from the
 * raw client. Every test first changes the server state (a competing write, a commit, or a
 * deletion) and only then opens the editor.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using ElbeRix.Flow.Designer.Cloud;
using ElbeRix.Framework.Util;
using Xunit;

namespace CloudService.Tests
{
    /// <summary>The refusals the designer's save checks for, as the stand-in gives them.</summary>
    public class SaveRefusalTests : IDisposable
    {
        private readonly StandIn _cloud = new StandIn();

        public void Dispose() => _cloud.Dispose();

        /// <summary>
        /// Minimal save: empty types, no component usages, zero errors and fixed XML. The two JSON
        /// arguments are null, and force is the only argument that varies.
        /// </summary>
        private static Task Save(AppEditorPresenter editor, bool force = false) =>
            editor.Save("{}", "{}", new ComponentUsage[0], 0, false, false, "<Workflow mine='1'/>", null, null, force);

        [Fact]
        public async Task A_save_over_someone_elses_change_is_a_concurrency_conflict_until_forced()
        {
            var app = StandIn.AppAt(StandIn.AppVersion);
            var readEtag = (await _cloud.Client.GetDesignData(app)).Otherwise(() => null).ETag;
            // Writes with the ETag just read, so the server's ETag moves on and readEtag becomes
            // stale.
            await _cloud.Client.PutDesignData(app, "<Workflow theirs='1'/>", readEtag);
            // The editor is given the stale ETag, which makes its unforced save a conflict.
            var editor = _cloud.Editor(app, readEtag);

            var conflict = await Assert.ThrowsAsync<ConcurrencyException>(() => Save(editor));
            // The forced save must succeed, and its XML replaces the competing write, as the last
            // assertion reads back.
            await Save(editor, force: true);

            Assert.Equal(PutDesignDataResult.ConcurrencyError, conflict.Reason);
            Assert.Equal("<Workflow mine='1'/>", System.Text.Encoding.UTF8.GetString((await _cloud.Client.GetDesignData(app)).Otherwise(() => null).Content));
        }

        [Fact]
        public async Task A_committed_version_is_locked()
        {
            var committed = StandIn.AppAt(StandIn.AppVersion);
            var editor = _cloud.Editor(committed, "");
            await Save(editor);
            // Committing freezes AppVersion, so any later save addressed to that version is
            // refused.
            await editor.Commit("Frozen");

            await Assert.ThrowsAsync<VersionLockedException>(() => Save(_cloud.Editor(committed, "")));
            // Even the ETag "*" gets Failure rather than success, so a wildcard ETag does not get
            // past the lock.
            Assert.Equal(PutDesignDataResult.Failure, (await _cloud.Client.PutDesignData(committed, "<Workflow/>", "\"*\"")).Result);
        }

        [Fact]
        public async Task An_app_that_was_removed_can_no_longer_be_saved()
        {
            var app = StandIn.AppAt(StandIn.AppVersion);
            // Deletes the app directly through the application service's v2 route, with the same
            // bearer token the client uses.
            var message = new HttpRequestMessage(HttpMethod.Delete, _cloud.Url("application") + $"/api/v2/organisations/{StandIn.Org}/packages/{StandIn.Package}/products/{StandIn.App}");
            message.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", await _cloud.GetToken());
            (await _cloud.Http.SendAsync(message)).EnsureSuccessStatusCode();

            // After the deletion, saves throw ApplicationRemovedException, puts report
            // AppDoesNotExist, and downloads give an empty option.
            await Assert.ThrowsAsync<ApplicationRemovedException>(() => Save(_cloud.Editor(app, "")));
            Assert.Equal(PutDesignDataResult.AppDoesNotExist, (await _cloud.Client.PutDesignData(app, "<Workflow/>", "")).Result);
            Assert.True((await _cloud.Client.GetDesignData(app)).IsNone());
        }
    }
}
