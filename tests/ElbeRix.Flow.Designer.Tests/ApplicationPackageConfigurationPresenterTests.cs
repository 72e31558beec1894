/*
 * Tests ApplicationPackageConfigurationPresenter against a TestServer holding one package and its
 * folder. The constructor adds the package, registers the folder both as a server folder and as an
 * application package folder under one identifier, reloads the session's caches and only then
 * hands the session to the presenter. The tests rename the package, lock and unlock it with keys,
 * and look it up after the session ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ElbeRix.Flow.Communication.DC.ApplicationPackageConfiguration;
using ElbeRix.Flow.Designer.Model;
using ElbeRix.Flow.Designer.Presenter.ApplicationPackage;
using Xunit;

namespace ElbeRix.Flow.Designer.Tests
{
    public class ApplicationPackageConfigurationPresenterTests
    {
        /// <summary>
        /// xUnit constructs the class again for each test, so every test starts with its own
        /// repository and presenter.
        /// </summary>
        private readonly TestServer server = new TestServer();
        private readonly ApplicationPackageConfigurationPresenter presenter = new ApplicationPackageConfigurationPresenter();
        private readonly SharedApplicationPackageBasic package;
        private readonly Guid folderIdentifier;

        public ApplicationPackageConfigurationPresenterTests()
        {
            // The folder's identifier is reused for the application package folder, which lets a
            // rename reach the server folder's name.
            this.folderIdentifier = this.server.Folder("Package").Identifier;
            this.package = new SharedApplicationPackageBasic { Identifier = Guid.NewGuid(), FolderIdentifier = this.folderIdentifier, Name = "Package" };
            this.server.Repository.ApplicationPackages.Add(this.package);
            // The folder points back at the package's identifier and starts unlocked, as the lock
            // test's first check expects.
            this.server.Repository.ApplicationPackageFolders.Add(new SharedApplicationPackageFolder(this.folderIdentifier, "Package", Guid.Empty, false, this.package.Identifier, string.Empty));
            // The three reloads must come before ProvideSession so the presenter's session already
            // lists the package and its folder.
            this.server.Session.WorkflowAdminSession.ReloadServerObjects(true);
            this.server.Session.ApplicationPackageConfigurationSession.ReloadApplicationPackageConfigurations(true);
            this.server.Session.ApplicationPackageConfigurationSession.ReloadApplicationPackageFolders();
            this.presenter.ProvideSession(this.server.Session);
        }

        [Fact]
        public async Task RenameSavesFolderAndPackageOrSaysWhatIsMissing()
        {
            // A null result means the rename succeeded; otherwise the result is the message to
            // show.
            Assert.Null(await this.presenter.SaveApplicationPackageName(this.package, "Orders"));
            Assert.Equal("Orders", this.server.Repository.ServerFolders.Single().Name);
            Assert.Equal("Orders", this.server.Repository.ApplicationPackages.Single().Name);

            // The folder identifier of this package matches no folder, so the rename reports the
            // missing folder and leaves Name as "Stray".
            var stray = new SharedApplicationPackageBasic { Identifier = Guid.NewGuid(), FolderIdentifier = Guid.NewGuid(), Name = "Stray" };
            Assert.Equal("Unable to find application package folder", await this.presenter.SaveApplicationPackageName(stray, "Other"));
            Assert.Equal("Stray", stray.Name);
        }

        [Fact]
        public async Task PackageLocksWithAConfirmedKeyAndUnlocksOnlyWithTheSameKey()
        {
            var nodes = new List<Guid>();
            var folder = this.server.Repository.ApplicationPackageFolders.Single();

            // The key and its confirmation differ, so the lock is refused and the folder stays
            // unlocked.
            Assert.False(await this.presenter.UserLockPackage(new DesignerLockPackageRequest(this.package.Identifier, nodes, "key", "typo")));
            Assert.False(folder.Locked);

            Assert.True(await this.presenter.UserLockPackage(new DesignerLockPackageRequest(this.package.Identifier, nodes, "key", "key")));
            Assert.True(folder.Locked);

            // A wrong key is refused by both the user unlock and the master unlock.
            Assert.False(await this.presenter.UserUnlockPackage(new DesignerLockStatusApplicationPackage(this.package.Identifier, "wrong", nodes)));
            Assert.False(await this.presenter.MasterUnlockPackage(new DesignerLockStatusApplicationPackage(this.package.Identifier, "wrong", nodes)));
            Assert.True(folder.Locked);

            Assert.True(await this.presenter.UserUnlockPackage(new DesignerLockStatusApplicationPackage(this.package.Identifier, "key", nodes)));
            Assert.False(folder.Locked);
        }

        [Fact]
        public void WithoutASessionThePackageIsNotFound()
        {
            // Once the session has ended, the lookup gives false even though the repository still
            // holds the package.
            this.presenter.SessionEnded(true);

            Assert.False(this.presenter.ApplicationPackageExistInSession(this.package.Identifier));
        }
    }
}
