/*
 * Tests three parts of the designer's cloud client. FlowAppUrlParser turns flowapp edit and view
 * links into a FlowAppReference or refuses them. For tokens, the secure storage round-trips a
 * TokenBag, and a WithCache wrapper keeps its first read until cleared. Autosaver keeps an
 * autosave per app under a temporary root and asks the user about it only when its ETag matches
 * the server copy; AutosaverTests deletes that root after each test.
 */
using System;
using System.IO;
using ElbeRix.Flow.Designer.Cloud;
using ElbeRix.Framework.Util;
using Xunit;

namespace ElbeRix.Flow.Designer.Cloud.Tests
{
    public class FlowAppUrlParserTests
    {
        /// <summary>
        /// Random ids let the asserts tell the four values apart; the same ids fill each link and
        /// are expected back in the matching properties.
        /// </summary>
        private static readonly Guid Org = Guid.NewGuid();
        private static readonly Guid App = Guid.NewGuid();
        private static readonly Guid Version = Guid.NewGuid();
        private static readonly Guid Branch = Guid.NewGuid();

        [Fact]
        public void An_edit_link_gives_the_app_it_names()
        {
            var package = Guid.NewGuid();
            Assert.True(FlowAppUrlParser.TryParse(
                $"flowapp://edit?org={Org}&pkgid={package}&appid={App}&appv={Version}&branch={Branch}", out var app));

            // The host edit sets Edit, and appid marks the item as an app.
            Assert.True(app.Edit);
            Assert.Equal(FlowAppReference.ItemType.App, app.Type);
            Assert.Equal(new[] { Org, App, Version, Branch }, new[] { app.OrgId, app.AppId, app.AppVersion, app.Branch });
            // PackageId is optional, and Otherwise returns Guid.Empty only when it is absent, so
            // this checks that the link's pkgid came through.
            Assert.Equal(package, app.PackageId.Otherwise(Guid.Empty));
        }

        [Fact]
        public void A_view_link_to_a_module_is_read_only_and_has_no_package()
        {
            // A view link gives a read-only reference, modid marks a module, and with no pkgid the
            // package stays absent.
            Assert.True(FlowAppUrlParser.TryParse(
                $"flowapp://view?org={Org}&modid={App}&appv={Version}&branch={Branch}", out var module));

            Assert.False(module.Edit);
            Assert.True(module.IsModule);
            Assert.True(module.PackageId.IsNone());
        }

        /// <summary>
        /// In order, the cases are: no link at all, the wrong scheme, no appv, an org that is not a
        /// Guid, and no app or module id.
        /// </summary>
        [Theory]
        [InlineData("not a link")]
        [InlineData("https://edit?org={0}&appid={1}&appv={2}&branch={3}")]
        [InlineData("flowapp://edit?org={0}&appid={1}&branch={3}")]
        [InlineData("flowapp://edit?org=nope&appid={1}&appv={2}&branch={3}")]
        [InlineData("flowapp://edit?org={0}&appv={2}&branch={3}")]
        public void A_malformed_link_is_refused(string pattern)
        {
            // string.Format fills {0} to {3} with the four ids; the first pattern has no
            // placeholders and stays as it is.
            var link = string.Format(pattern, Org, App, Version, Branch);

            // A refused link yields false and a null reference.
            Assert.False(FlowAppUrlParser.TryParse(link, out var result));
            Assert.Null(result);
        }
    }

    public class TokenStorageTests
    {
        [Fact]
        public void The_secure_storage_hands_back_the_bearer_token_it_stored()
        {
            // A fresh name suffix keeps this test's entry apart from any other, and the finally
            // block clears it even if an assert fails.
            var storage = new SecureTokenStorage(new SecureStorage(), "tests-" + Guid.NewGuid().ToString("N"));
            var expiry = new DateTimeOffset(2030, 1, 2, 3, 4, 5, TimeSpan.Zero);
            try
            {
                // Before anything is written, Read gives an empty option.
                Assert.True(storage.Read().IsNone());

                storage.Write(new TokenBag("access", "identity", "refresh", expiry));
                // Otherwise(() => null) unwraps the option and would give null if it were empty.
                var read = storage.Read().Otherwise(() => null);

                Assert.Equal("access", read.AccessToken);
                Assert.Equal("refresh", read.RefreshToken);
                Assert.Equal(expiry, read.ExpirationDate);
            }
            finally
            {
                storage.Clear();
            }
            Assert.True(storage.Read().IsNone());
        }

        [Fact]
        public void The_cache_reads_its_storage_once_until_cleared()
        {
            // The first Read goes through to inner and caches the empty result, so the write to
            // inner stays hidden from cached.
            var inner = new InMemoryTokenStorage();
            var cached = inner.WithCache();
            Assert.True(cached.Read().IsNone());

            inner.Write(new TokenBag("a", "i", "r", DateTimeOffset.Now));
            Assert.True(cached.Read().IsNone());

            // Clear comes before the second write, so the next read finds b whether or not Clear
            // also empties inner.
            cached.Clear();
            inner.Write(new TokenBag("b", "i", "r", DateTimeOffset.Now));
            Assert.Equal("b", cached.Read().Otherwise(() => null).AccessToken);
        }
    }

    public class AutosaverTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "autosave-" + Guid.NewGuid().ToString("N"));
        private readonly FlowAppReference _app = new FlowAppReference(true, Guid.NewGuid(), Actually.No<Guid>(), Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), FlowAppReference.ItemType.App);

        /// <summary>
        /// Counts how often UserChoosesAutoSavedOverOlder is asked and returns the preset answer.
        /// The other question throws, so a test that reaches it fails.
        /// </summary>
        private class Dialog : IAutoSaveDialog
        {
            public bool Answer;
            public int Asked;

            public bool UserChoosesAutoSavedOverNewer(DateTimeOffset autosaveTime, DateTimeOffset latestSaveTime, string latestSaveUser) => throw new NotSupportedException();

            public bool UserChoosesAutoSavedOverOlder(DateTimeOffset autosaveTime)
            {
                Asked++;
                return Answer;
            }
        }

        [Theory]
        [InlineData(true, "autosaved")]
        [InlineData(false, "server")]
        public void The_user_restores_or_discards_a_matching_autosave(bool restore, string expected)
        {
            var dialog = new Dialog { Answer = restore };
            var autosaver = new Autosaver(dialog, _root);
            // The autosave carries ETag e1, the same as the server copy given to Get, so the user
            // is asked once and the answer picks which data comes back.
            autosaver.Save(_app, new ETagged<string>("autosaved", "e1"));

            var chosen = autosaver.Get(_app, new ETagged<string>("server", "e1"), DateTimeOffset.Now, "someone");

            Assert.Equal(1, dialog.Asked);
            Assert.Equal(expected, chosen.Data);
        }

        [Fact]
        public void An_autosave_of_an_older_server_design_or_a_cleared_one_is_not_offered()
        {
            var dialog = new Dialog { Answer = true };
            var autosaver = new Autosaver(dialog, _root);
            autosaver.Save(_app, new ETagged<string>("autosaved", "e1"));

            // The server copy now has ETag e2, so the autosave made from e1 is not offered. After
            // Clear, no autosave is left even for e1, and the dialog is never asked.
            Assert.Equal("server", autosaver.Get(_app, new ETagged<string>("server", "e2"), DateTimeOffset.Now, "x").Data);
            autosaver.Clear(_app);
            Assert.Equal("server", autosaver.Get(_app, new ETagged<string>("server", "e1"), DateTimeOffset.Now, "x").Data);
            Assert.Equal(0, dialog.Asked);
        }

        /// <summary>
        /// xUnit disposes each test instance after its test, which deletes the autosave root under
        /// the temp path.
        /// </summary>
        public void Dispose()
        {
            if (Directory.Exists(_root))
                Directory.Delete(_root, true);
        }
    }
}
