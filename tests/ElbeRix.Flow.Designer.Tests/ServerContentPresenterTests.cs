/*
 * Drives ServerContentPresenter against a TestServer and a fake view, checking both the repository
 * and the bound tree after each call. Every test first puts folders, workflows or package records
 * into the server, then calls LoadAsync. LoadAsync builds a presenter on a new view and awaits
 * OnLoadAsync before returning, so the tree is bound when the test reads it. Presenters built in
 * one test share the server and one message handler. A change published by one presenter can
 * therefore reach another presenter's tree and the test's Listener.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ElbeRix.Flow.Communication.DC.ApplicationPackageConfiguration;
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;
using ElbeRix.Flow.Designer.MessagePassing;
using ElbeRix.Flow.Designer.Model.Nodes;
using ElbeRix.Flow.Designer.Presenter;
using ElbeRix.Flow.Designer.Presenter.Helpers;
using Aga.Controls.Tree;
using Xunit;

namespace ElbeRix.Flow.Designer.Tests
{
    public class ServerContentPresenterTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test starts from an empty server.
        /// </summary>
        private readonly TestServer server = new TestServer();
        /// <summary>
        /// Shared by every presenter that LoadAsync builds, which is how one tree hears of
        /// another's rename.
        /// </summary>
        private readonly MessageHandler<SharedApplicationPackageBasic> messages = new MessageHandler<SharedApplicationPackageBasic>();

        private async Task<(ServerContentPresenter Presenter, FakeServerContentView View)> LoadAsync()
        {
            var view = new FakeServerContentView();
            // The view is created first because the presenter binds its tree model and messages
            // into it during loading.
            var presenter = new ServerContentPresenter(view, this.server.Session, s => true, true, true, this.messages);
            await presenter.OnLoadAsync(TaskScheduler.Default);
            return (presenter, view);
        }

        [Fact]
        public async Task LoadingBindsTheServerContentOrTellsWhyThereIsNone()
        {
            // An empty server gives the "no content" message; going offline gives "offline"
            // instead.
            var empty = await this.LoadAsync();
            Assert.Equal("no content", empty.View.Message);

            this.server.Session.ServerBusState.Offline = true;
            Assert.Equal("offline", (await this.LoadAsync()).View.Message);

            // Offline is cleared before the workflow is added, or the third load would still
            // report offline.
            this.server.Session.ServerBusState.Offline = false;
            this.server.Workflow("wf");
            var loaded = await this.LoadAsync();
            Assert.Null(loaded.View.Message);
            Assert.Equal("wf", Assert.Single(loaded.View.BoundModel.NodeObjects).Text);
        }

        [Fact]
        public async Task RenamingAPackageFolderSavesItAndTellsTheOtherTrees()
        {
            var folder = this.server.Folder("Old");
            var packageId = Guid.NewGuid();
            // The package folder record points at the same folder identifier and at packageId, so
            // renaming the folder node also touches the package.
            this.server.Repository.ApplicationPackageFolders.Add(new SharedApplicationPackageFolder(folder.Identifier, "Old", Guid.Empty, false, packageId, string.Empty));
            this.server.Repository.ApplicationPackages.Add(new SharedApplicationPackageBasic { Identifier = packageId, FolderIdentifier = folder.Identifier, Name = "Old" });
            var editing = await this.LoadAsync();
            // A second presenter on the same server that never edits, only listens for the change.
            var other = await this.LoadAsync();
            var node = (ServerApplicationPackageFolderTreeNode)editing.View.BoundModel.NodeObjects.Single();
            var published = new TaskCompletionSource<SharedApplicationPackageBasic>();
            // Completes published with the first package sent as a Change.
            this.messages.Subscribe(new Listener(published));

            // The new name is set on the node before the call; RenamedNodeAsync saves the node's
            // current text.
            node.Text = "New";
            Assert.True(await editing.Presenter.RenamedNodeAsync(node));
            var message = await published.Task;

            Assert.Equal(packageId, message.Identifier);
            Assert.Equal("New", this.server.Repository.ServerFolders.Single().Name);
            Assert.Equal("New", this.server.Repository.ApplicationPackages.Single().Name);
            // The other tree is updated asynchronously, so it is polled up to 100 times 20 ms,
            // about two seconds, before the final assert.
            for (var i = 0; i < 100 && other.View.BoundModel.NodeObjects.Single().Text != "New"; i++)
            {
                await Task.Delay(20);
            }

            Assert.Equal("New", other.View.BoundModel.NodeObjects.Single().Text);
            Assert.True(other.View.Updates > 0);
        }

        [Fact]
        public async Task NewFolderIsCreatedInsideTheSelectedFolder()
        {
            var parent = this.server.Folder("Parent");
            var loaded = await this.LoadAsync();

            // Passing the Parent node as target makes it the new folder's parent; the returned
            // identifier finds the record.
            var identifier = await loaded.Presenter.NewFolderAsync(loaded.View.BoundModel.NodeObjects.Single());

            var created = this.server.Repository.ServerFolders.Single(f => f.Identifier == identifier);
            Assert.Equal("New Folder", created.Name);
            Assert.Equal(parent.Identifier, created.ParentIdentifierOrEmptyGuid);
        }

        [Fact]
        public async Task RemovedWorkflowIsKeptOnTheServerButLeavesTheTree()
        {
            var workflow = this.server.Workflow("wf");
            var loaded = await this.LoadAsync();
            var menusRefreshed = false;
            loaded.Presenter.RefreshMenus += (s, e) => menusRefreshed = true;

            // Reload after removing shows the tree as built from the server again, not as edited
            // in place.
            await loaded.Presenter.RemoveNodesAsync(loaded.View.BoundModel.NodeObjects.ToList());
            await loaded.Presenter.ReloadObjectsAsync();

            Assert.True(menusRefreshed);
            Assert.True(workflow.MetaData.Deleted);
            // The workflow stays in the repository, only flagged Deleted, yet no node shows it.
            Assert.Single(this.server.Repository.ServerObjects);
            Assert.Empty(loaded.View.BoundModel.NodeObjects);
            Assert.Equal("no content", loaded.View.Message);
        }

        [Fact]
        public async Task OpeningAWorkflowLoadsItsLatestVersionUnlessItsPackageIsLocked()
        {
            var workflow = this.server.Workflow("wf");
            // The first version is taken as the latest; its data is keyed by version identifier.
            var latest = workflow.Versions[0];
            this.server.Repository.VersionData[latest.VersionIdentifier] = "<workflow/>";
            var packageFolder = this.server.Folder("Package");
            var lockedWorkflow = this.server.Workflow("locked", packageFolder.Identifier);
            // The record's flag and key mark the Package folder, so the workflow inside it opens
            // as Locked.
            this.server.Repository.ApplicationPackageFolders.Add(new SharedApplicationPackageFolder(packageFolder.Identifier, "Package", Guid.Empty, true, Guid.NewGuid(), "key"));
            var loaded = await this.LoadAsync();
            var opened = new System.Collections.Concurrent.ConcurrentQueue<OpenObjectEventArgs>();
            // Open events are queued in order: the unlocked workflow first, then the locked one.
            loaded.Presenter.OpenObject += opened.Enqueue;
            var nodes = loaded.View.BoundModel.NodeObjects;

            Assert.True(await loaded.Presenter.TryOpenNodeAsync(nodes.Single(n => n.Text == "wf")));
            var folderNode = (ServerFolderTreeNode)nodes.Single(n => n.Text == "Package");
            Assert.True(await loaded.Presenter.TryOpenNodeAsync(folderNode.ChildNodes.Single()));
            // A folder node is not opened, returns false, and queues nothing, so exactly two
            // events follow.
            Assert.False(await loaded.Presenter.TryOpenNodeAsync(folderNode));

            Assert.True(opened.TryDequeue(out var open));
            Assert.Equal(latest.VersionIdentifier, open.VersionIdentifier);
            Assert.False(open.Locked);
            Assert.Equal("<workflow/>", await open.DataLoadAsyncTask);
            Assert.True(opened.TryDequeue(out var locked));
            Assert.Equal(lockedWorkflow.Identifier, locked.ObjectIdentifier);
            Assert.True(locked.Locked);
            // A locked open carries no data task, so nothing is loaded for it.
            Assert.Null(locked.DataLoadAsyncTask);
        }

        [Fact]
        public async Task NodesMoveIntoAFolderButNoFolderIntoItself()
        {
            var outer = this.server.Folder("Outer");
            this.server.Folder("Inner", outer.Identifier);
            this.server.Workflow("wf");
            var loaded = await this.LoadAsync();
            var nodes = loaded.View.BoundModel.NodeObjects;
            var outerNode = (ServerFolderTreeNode)nodes.Single(n => n.Text == "Outer");
            var innerNode = (ServerFolderTreeNode)outerNode.ChildNodes.Single();

            // Moving Outer into its own child Inner is refused, and the later assert shows Outer's
            // parent is still empty.
            Assert.False(await loaded.Presenter.MoveNodesAsync(new Node[] { outerNode }, innerNode));
            Assert.True(await loaded.Presenter.MoveNodesAsync(new[] { nodes.Single(n => n.Text == "wf") }, innerNode));

            Assert.Equal(innerNode.Identifier, this.server.Repository.ServerObjects.Single().MetaData.FolderIdentifier);
            // The refused move left Outer at the top level, with an empty parent identifier.
            Assert.Equal(Guid.Empty, this.server.Repository.ServerFolders.Single(f => f.Identifier == outer.Identifier).ParentIdentifierOrEmptyGuid);
        }

        /// <summary>
        /// Only Change messages count, and TrySetResult keeps the first one, so later messages
        /// cannot fault the task.
        /// </summary>
        private sealed class Listener : IMessageListener<SharedApplicationPackageBasic>
        {
            private readonly TaskCompletionSource<SharedApplicationPackageBasic> received;

            public Listener(TaskCompletionSource<SharedApplicationPackageBasic> received)
            {
                this.received = received;
            }

            public void MessageReceived(SharedApplicationPackageBasic messageObject, MessageChangeType messageChangeType)
            {
                if (messageChangeType == MessageChangeType.Change)
                {
                    this.received.TrySetResult(messageObject);
                }
            }
        }
    }
}
