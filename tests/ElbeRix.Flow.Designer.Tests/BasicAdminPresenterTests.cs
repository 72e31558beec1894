/*
 * Exercises the admin presenter and the branding and monitoring controls against a TestServer. The
 * first two facts await BasicAdminPresenter methods directly and then inspect the server's
 * repository. The others build Windows Forms controls on the test thread inside RunWithSession,
 * which starts a session, resolves the theme message handler and later ends the session and
 * restores the previous synchronization context. UiLoop replaces the UI message loop: the
 * controls' await continuations are posted to it and run only while RunUntil pumps, and Enter must
 * be called after controls are created. Controls are found by a recursive search and driven by
 * invoking their protected event methods through reflection.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using ElbeRix.Flow.Client.Admin;
using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Flow.Communication.DC.Administration.Branding;
using ElbeRix.Flow.Communication.DC.ApplicationPackageConfiguration;
using ElbeRix.Flow.Communication.DC.Monitoring;
using ElbeRix.Flow.Designer.Controls.Branding;
using ElbeRix.Flow.Designer.Controls.Monitoring;
using ElbeRix.Flow.Designer.Ioc;
using ElbeRix.Flow.Designer.MessagePassing;
using ElbeRix.Flow.Designer.Presenter;
using ElbeRix.Framework.DependencyInjection;
using Xunit;

namespace ElbeRix.Flow.Designer.Tests
{
    public class BasicAdminPresenterTests
    {
        [Fact]
        public async Task SavingAUserStoresProfileRolesPropertiesAndSettingsUnderItsLogin()
        {
            var server = new TestServer();
            var presenter = new BasicAdminPresenter(server.Session);
            var drivers = new SharedRole { Path = "Staff/Drivers" };
            var property = new SharedCustomUserProperty { Name = "Depot", Value = "North" };
            var settings = new SharedConnectorUserSettings { ConnectorId = Guid.NewGuid() };

            // Saving returns true once the profile, role, property, connector settings and package
            // details have all been accepted.
            Assert.True(await presenter.SaveUserProfileAsync(new SharedUserProfile("anna") { Active = true }, new[] { drivers },
                new List<SharedCustomUserProperty> { property }, new List<SharedConnectorUserSettings> { settings },
                new SharedApplicationPackageUserDetails { Login = "anna" }));

            // Looking up by role path finds the user through the role it was saved with.
            Assert.Equal("anna", Assert.Single(await presenter.GetUsersByRoleAsync("Staff/Drivers")).Login);
            // Asking with "ANNA" expects the property saved under "anna", so the lookup must not
            // depend on the login's case.
            Assert.Equal("North", Assert.Single(await presenter.GetCustomUserPropertiesAsync("ANNA")).Value);
            Assert.Equal(settings.ConnectorId, Assert.Single(await presenter.GetConnectorUserSettingsAsync("anna")).ConnectorId);
        }

        [Fact]
        public async Task AProfileTheServerRefusesStopsTheSave()
        {
            var server = new TestServer();
            var presenter = new BasicAdminPresenter(server.Session);

            // The profile with a null login is what the server refuses, so the save returns false.
            Assert.False(await presenter.SaveUserProfileAsync(new SharedUserProfile(null), new SharedRole[0],
                new List<SharedCustomUserProperty> { new SharedCustomUserProperty { Name = "Depot" } }, new List<SharedConnectorUserSettings>(), null));

            // Neither the profile nor the custom property reached the repository, so nothing is
            // stored after a refused profile.
            Assert.Empty(server.Repository.UserProfiles);
            Assert.Empty(server.Repository.CustomUserProperties);
        }

        [Fact]
        public void ANewThemeRevertedThenSavedIsCreated()
        {
            // Records the change type of every theme message published while the details control
            // runs.
            var sent = new List<MessageChangeType>();
            RunWithSession(new TestServer(), (messages, loop) =>
            {
                var listener = new ThemeListener((theme, change) => sent.Add(change));
                messages.Subscribe(listener);
                using (var details = new BrandingThemeDetails())
                {
                    // As the theme list's Add gives it.
                    details.Reload(new SharedTheme { Name = "My theme", ColorHexCodes = SharedTheme.DefaultTheme.ColorHexCodes });
                    // Revert is clicked on a theme that was never saved.
                    Click(Find<Button>(details).Single(b => b.Text == "Revert"));
                    // The name box is found by the text Reload put in it, then renamed.
                    Find<TextBox>(details).Single(t => t.Text == "My theme").Text = "Harbour";
                    // Creating the control replaced the thread's context, so UiLoop is made
                    // current again before Save starts its awaits.
                    loop.Enter();
                    Click(Find<Button>(details).Single(b => b.Text == "Save"));
                }
                // The listener is removed before RunWithSession ends the session.
                messages.Unsubscribe(listener);
            });

            // Exactly one message is expected, and it is a Create, since the reverted theme still
            // did not exist on the server.
            Assert.Equal(MessageChangeType.Create, Assert.Single(sent));
        }

        [Fact]
        public void AThemeRenamedBackAfterASaveCanBeSavedAgain()
        {
            var server = new TestServer();
            var theme = new SharedTheme { Identifier = Guid.NewGuid(), Name = "Harbour", ColorHexCodes = SharedTheme.DefaultTheme.ColorHexCodes };
            // The theme exists on the server before the control loads it.
            server.Repository.Themes.Add(theme);
            RunWithSession(server, (messages, loop) =>
            {
                using (var details = new BrandingThemeDetails())
                {
                    details.Reload(theme);
                    var name = Find<TextBox>(details).Single(t => t.Text == "Harbour");
                    var save = Find<Button>(details).Single(b => b.Text == "Save");
                    name.Text = "Lagoon";
                    loop.Enter();
                    Click(save);
                    // Save turning off marks the end of the save. RunUntil runs the posted
                    // continuations until then, or fails after 20 seconds.
                    Assert.True(loop.RunUntil(() => !save.Enabled));

                    // "Harbour" now differs from the saved "Lagoon", so Save must turn on again
                    // even though it matches the name first loaded.
                    name.Text = "Harbour";
                    Assert.True(save.Enabled);
                }
            });
        }

        [Fact]
        public void ChangingAnotherThemeKeepsDeleteOffForTheSelectedDefaultTheme()
        {
            var server = new TestServer();
            var other = new SharedTheme { Identifier = Guid.NewGuid(), Name = "Other" };
            // One default theme plus the theme that the later message changes.
            server.Repository.Themes.AddRange(new[] { new SharedTheme { Identifier = Guid.NewGuid(), Name = "Default", IsDefault = true }, other });
            RunWithSession(server, (messages, loop) =>
            {
                var themes = new BrandingThemes();
                using (var form = new Form { ClientSize = themes.Size })
                {
                    form.Controls.Add(themes);
                    form.Show();
                    loop.Enter();
                    // ReloadThemes returns a task. Its continuations run only inside RunUntil.
                    var loaded = themes.ReloadThemes();
                    Assert.True(loop.RunUntil(() => loaded.IsCompleted));
                    var grid = Find<ThemesGridView>(themes).Single();
                    // Finds the display rectangle of column 0 in the row whose Tag is the default
                    // theme.
                    var cell = grid.GetCellDisplayRectangle(0, grid.Rows.Cast<DataGridViewRow>().Single(r => ((SharedTheme)r.Tag).IsDefault).Index, false);
                    // A left press 5 pixels inside that cell selects the default theme's row.
                    typeof(Control).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic)
                        .Invoke(grid, new object[] { new MouseEventArgs(MouseButtons.Left, 1, cell.X + 5, cell.Y + 5, 0) });
                    var delete = Find<Button>(themes).Single(b => b.Text == "Delete");
                    var activate = Find<Button>(themes).Single(b => b.Text == "Activate");
                    // With the default theme selected, Delete is off and Activate is on.
                    Assert.Equal((false, true), (delete.Enabled, activate.Enabled));

                    // A Change message for the other theme must leave both buttons as they were.
                    messages.Publish(new Message<SharedTheme>(new SharedTheme { Identifier = other.Identifier, Name = "Renamed" }, MessageChangeType.Change));
                    Assert.Equal((false, true), (delete.Enabled, activate.Enabled));
                }
            });
        }

        [Fact]
        public void TheTaskListLoadsFromTheSessionThatReplacedTheOneItWasMadeIn()
        {
            var later = new TestServer();
            // Only the later server holds a running task, pegged to "anna".
            later.Repository.MonitoringTasks.Add(new SharedMonitoringTask { HandoverIdentity = Guid.NewGuid(), ProcessIdentity = Guid.NewGuid(), PeggedName = "anna", Status = SharedExecutionStatus.Running });
            RunWithSession(new TestServer(), (messages, loop) =>
            {
                // The control is made under the first session, which is then replaced before the
                // control is shown or refreshed.
                var overview = new MonitoringTaskOverviewControl();
                SessionHandler.Current.EndSession();
                SessionHandler.Current.StartSession(later.Session);
                using (var form = new Form { ClientSize = overview.Size })
                {
                    form.Controls.Add(overview);
                    form.Show();
                    var grid = Find<DataGridView>(overview).Single();
                    loop.Enter();
                    Click(Find<Button>(overview).Single(b => b.Name == "refreshButton"));
                    // A cell holding "anna" proves that the refresh loaded from the later session.
                    Assert.True(loop.RunUntil(() => grid.Rows.Cast<DataGridViewRow>().Any(r => r.Cells.Cast<DataGridViewCell>().Any(c => "anna".Equals(c.Value)))));
                }
            });
        }

        /// <summary>
        /// Runs a UI step on this thread with the session started, and gives it the theme messages and
        /// a loop that runs the continuations of the UI's awaits on this thread.
        /// </summary>
        private static void RunWithSession(TestServer server, Action<IMessageHandler<SharedTheme>, UiLoop> step)
        {
            Bootstrapper.Create();
            // The previous context is kept so the finally block can put it back after UiLoop and
            // the controls have replaced it.
            var previous = SynchronizationContext.Current;
            SessionHandler.Current.StartSession(server.Session);
            try
            {
                // Each call gets a fresh UiLoop, so no posted continuation carries over between
                // facts.
                step(NcDependencyResolver.Instance.Resolve<IMessageHandler<SharedTheme>>(), new UiLoop());
            }
            finally
            {
                SessionHandler.Current.EndSession();
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        /// <summary>
        /// Invoking the protected OnClick raises Click without a shown window or real mouse input.
        /// </summary>
        private static void Click(Control control) =>
            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { EventArgs.Empty });

        /// <summary>
        /// Searches depth first over everything under parent, excluding parent itself. Each match
        /// comes before its own descendants.
        /// </summary>
        private static IEnumerable<T> Find<T>(Control parent) where T : Control =>
            parent.Controls.Cast<Control>().SelectMany(c => (c is T t ? new[] { t } : new T[0]).Concat(Find<T>(c)));

        private sealed class ThemeListener : IMessageListener<SharedTheme>
        {
            private readonly Action<SharedTheme, MessageChangeType> received;

            public ThemeListener(Action<SharedTheme, MessageChangeType> received) => this.received = received;

            public void MessageReceived(SharedTheme messageObject, MessageChangeType messageChangeType) => this.received(messageObject, messageChangeType);
        }

        /// <summary>
        /// Stands in for the UI thread's message loop: the continuations of the UI's awaits are posted
        /// here and run on the test's thread while RunUntil waits.
        /// </summary>
        private sealed class UiLoop : SynchronizationContext
        {
            /// <summary>
            /// An unbounded queue of posted continuations. Post only adds to it, and nothing runs
            /// until RunUntil takes them.
            /// </summary>
            private readonly BlockingCollection<Action> posted = new BlockingCollection<Action>();

            /// <summary>
            /// Only Post is overridden, so Send keeps the base behaviour of calling the delegate at
            /// once.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state) => this.posted.Add(() => d(state));

            /// <summary>Makes this the thread's context again (Windows Forms puts its own in place as controls are made).</summary>
            public void Enter() => SetSynchronizationContext(this);

            /// <summary>Runs the posted continuations and the UI's messages until done holds (20 seconds at most).</summary>
            public bool RunUntil(Func<bool> done)
            {
                // Each round tests done, then the deadline, then takes at most one posted item
                // (waiting up to 20 ms), then pumps Windows messages with DoEvents. If done
                // already holds, it returns true without running anything.
                for (var deadline = DateTime.Now.AddSeconds(20); !done(); Application.DoEvents())
                {
                    if (DateTime.Now > deadline)
                        return false;
                    if (this.posted.TryTake(out var next, 20))
                    {
                        // Enter runs before each continuation because DoEvents or newly made
                        // controls can put the Windows Forms context back in place.
                        this.Enter();
                        next();
                    }
                }
                return true;
            }
        }
    }
}
