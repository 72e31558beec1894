using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Flow.Communication.DC.ApplicationPackageConfiguration;
using ElbeRix.Flow.Designer.Presenter;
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

            // One call stores the profile, its roles, custom properties, connector settings and
            // package details.
            Assert.True(await presenter.SaveUserProfileAsync(new SharedUserProfile("anna") { Active = true }, new[] { drivers },
                new List<SharedCustomUserProperty> { property }, new List<SharedConnectorUserSettings> { settings },
                new SharedApplicationPackageUserDetails { Login = "anna" }));

            Assert.Equal("anna", Assert.Single(await presenter.GetUsersByRoleAsync("Staff/Drivers")).Login);
            // Looking up "ANNA" finds the properties saved for "anna", so the login match ignores
            // case.
            Assert.Equal("North", Assert.Single(await presenter.GetCustomUserPropertiesAsync("ANNA")).Value);
            Assert.Equal(settings.ConnectorId, Assert.Single(await presenter.GetConnectorUserSettingsAsync("anna")).ConnectorId);
        }

        [Fact]
        public async Task AProfileTheServerRefusesStopsTheSave()
        {
            var server = new TestServer();
            var presenter = new BasicAdminPresenter(server.Session);

            // The repository refuses a profile with a null login. The custom property given with
            // it is then never stored, so nothing partial is left.
            Assert.False(await presenter.SaveUserProfileAsync(new SharedUserProfile(null), new SharedRole[0],
                new List<SharedCustomUserProperty> { new SharedCustomUserProperty { Name = "Depot" } }, new List<SharedConnectorUserSettings>(), null));

            Assert.Empty(server.Repository.UserProfiles);
            Assert.Empty(server.Repository.CustomUserProperties);
        }
    }
}
