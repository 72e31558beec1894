/*
 * Checks two behaviours of the designer's workflow document presenter against an in-memory test
 * server. The first test loads a workflow's version tree into a fake view through the version
 * presenter, shares that version through the document presenter, then checks the tree node's
 * shared flags and the stored comment. Both presenters get the same session and message handler.
 * The second test holds a save's target file exclusively open, schedules the save, and polls
 * Designer.log until the version identifier appears.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Aga.Controls.Tree;
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;
using ElbeRix.Flow.Communication.DC.WorkflowSubscription;
using ElbeRix.Flow.Designer.MessagePassing;
using ElbeRix.Flow.Designer.Model;
using ElbeRix.Flow.Designer.Model.Nodes;
using ElbeRix.Flow.Designer.Presenter;
using ElbeRix.Flow.Designer.Presenter.Interfaces;
using Xunit;

namespace ElbeRix.Flow.Designer.Tests
{
    public class SharedVersionTests
    {
        [Fact]
        public async Task SharingAVersionMarksItInTheOpenVersionList()
        {
            var server = new TestServer();
            var workflow = server.Workflow("wf");
            var version = workflow.Versions[0];
            // This one handler instance is passed to both presenters, just as they are given the
            // same session.
            var messages = new MessageHandler<SharedDistributedVersion>();
            var view = new FakeVersionView();
            var versions = new VersionPresenter(view, server.Session, messages);
            var document = new WorkflowDocumentPresenter(server.Session, Path.GetTempPath(), messages);
            // The fake view's Model stays null until the presenter calls BindTree, so the tree is
            // read only after both loads.
            await versions.OnLoadAsync();
            await versions.LoadVersionsAsync(workflow.Identifier);
            // Single() requires exactly one version node. The node is kept so the share's effect
            // is checked on this same object.
            var node = view.Model.GetChildren(TreePath.Empty).OfType<FlowVersionNode>().Single();
            Assert.False(node.IsShared);

            Assert.True(await document.ShareVersionAsync(workflow.Identifier, version.VersionIdentifier, "first", new byte[] { 1 }));

            Assert.True(node.IsShared);
            Assert.True(node.IsLatestShared);
            Assert.Equal("first", Assert.Single(await document.GetSharedVersionsAsync(workflow.Identifier)).Comment);
        }

        [Fact]
        public async Task ASaveThatCannotWriteItsLocalFileIsWrittenToTheDesignerLog()
        {
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var document = new WorkflowDocumentPresenter(new TestServer().Session, folder, new MessageHandler<SharedDistributedVersion>());
            var versionId = Guid.NewGuid();
            // Only a log created here is deleted in finally, so an existing log keeps its content.
            var createdLog = !File.Exists("Designer.log");
            if (createdLog)
                File.WriteAllText("Designer.log", "");
            try
            {
                // An overlapping save holds the local file, so this save cannot write it.
                using (File.Open(Path.Combine(folder, versionId.ToString("N")), FileMode.Create, FileAccess.ReadWrite, FileShare.None))
                {
                    document.ScheduleSave(versionId, () => new SharedFlowServerVersionData { VersionIdentifier = versionId }, 1, TaskScheduler.Default);
                    // Polls at most 50 times at 100 ms, about 5 seconds, and stops as soon as the
                    // identifier shows up. The file stays locked the whole time.
                    for (var i = 0; i < 50 && !ReadLog().Contains(versionId.ToString()); i++)
                        await Task.Delay(100);
                }

                // A poll that timed out without finding the identifier still fails here.
                Assert.Contains(versionId.ToString(), ReadLog());
            }
            finally
            {
                if (createdLog)
                    File.Delete("Designer.log");
                Directory.Delete(folder, true);
            }
        }

        /// <summary>Reads Designer.log while the designer's Logger may be appending to it.</summary>
        private static string ReadLog()
        {
            // FileMode.Open throws on a missing log, which is why the test makes sure the file
            // exists first.
            using (var reader = new StreamReader(new FileStream("Designer.log", FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                return reader.ReadToEnd();
        }

        /// <summary>
        /// Keeps only the model handed to BindTree. The message and redraw calls do nothing.
        /// </summary>
        private sealed class FakeVersionView : IVersionView
        {
            public FlowObjectVersionModel Model { get; private set; }

            public void BindTree(FlowObjectVersionModel model) => this.Model = model;

            public void ShowNoActiveMessage()
            {
            }

            public void ClearMessage()
            {
            }

            public void Redraw()
            {
            }
        }
    }
}
