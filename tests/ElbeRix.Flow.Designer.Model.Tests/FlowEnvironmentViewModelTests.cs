/*
 * Builds server content in a TestServer and checks how FlowEnvironmentViewModel turns it into tree
 * nodes. The tests cover the order of folders, objects and menus, the filter and switches of
 * ReloadServerContent, and package folders. They also check which tree events a repeated reload
 * raises, and the reloading flag after a failed reload. Each test constructs the model over the
 * server session and calls ReloadServerContent, which reads the server state at that moment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Aga.Controls.Tree;
using ElbeRix.Flow.Communication.DC.ApplicationPackageConfiguration;
using ElbeRix.Flow.Communication.DC.MenuConfiguration;
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;
using ElbeRix.Flow.Designer.Model.Nodes;
using Xunit;

namespace ElbeRix.Flow.Designer.Model.Tests
{
    public class FlowEnvironmentViewModelTests
    {
        [Fact]
        public void ServerContentIsShownAsFoldersThenObjectsByNameThenMenus()
        {
            var server = new TestServer();
            var folder = server.Folder("Folder");
            // Added as b then a, so the sorted order a, b below comes from the model, not from
            // insertion.
            server.Workflow("b", folder.Identifier);
            server.Workflow("a", folder.Identifier);
            server.Workflow("root");
            server.Repository.MenuConfigurations.Add(new SharedFlowMenuConfiguration { Identifier = Guid.NewGuid(), Name = "Menu" });
            var model = new FlowEnvironmentViewModel(server.Session);

            // The filter lets every object through; with the first switch true the menu is listed
            // too.
            model.ReloadServerContent(s => true, true, false, true);

            // The top level lists the folder first, then root-level objects, then menus; the
            // workflows inside the folder stay under it.
            Assert.Equal(new[] { "Folder", "root", "Menu" }, model.NodeObjects.Select(n => n.Text));
            var folderNode = Assert.IsType<ServerFolderTreeNode>(model.NodeObjects[0]);
            Assert.Equal(new[] { "a", "b" }, folderNode.ChildNodes.Select(n => n.Text));
            Assert.Same(folderNode, folderNode.ChildNodes[0].Parent);
            // GetChildren for a folder's path yields the same nodes as its ChildNodes.
            Assert.Equal(folderNode.ChildNodes, model.GetChildren(new TreePath(folderNode)).Cast<Node>());
            Assert.IsType<ServerMenuTreeNode>(model.NodeObjects[2]);
        }

        [Fact]
        public void FilterAndSwitchesHideObjectsAndMenus()
        {
            var server = new TestServer();
            server.Workflow("kept");
            server.Workflow("fragment", type: ServerObjectType.Fragment);
            server.Repository.MenuConfigurations.Add(new SharedFlowMenuConfiguration { Identifier = Guid.NewGuid(), Name = "Menu" });
            var model = new FlowEnvironmentViewModel(server.Session);

            // The filter drops the fragment, and with the first switch false the menu is not
            // listed either.
            model.ReloadServerContent(s => s.MetaData.Type != ServerObjectType.Fragment, false, false, true);

            Assert.Equal(new[] { "kept" }, model.NodeObjects.Select(n => n.Text));
        }

        [Fact]
        public void PackageFolderStandsInsteadOfItsWorkflowFolder()
        {
            var server = new TestServer();
            var folder = server.Folder("Package folder");
            server.Workflow("inside", folder.Identifier);
            var packageId = Guid.NewGuid();
            // The package folder record points at the workflow folder's identifier, so the model
            // shows a package node in its place.
            server.Repository.ApplicationPackageFolders.Add(new SharedApplicationPackageFolder(folder.Identifier, "Package", Guid.Empty, true, packageId, "key"));
            server.Repository.ApplicationPackages.Add(new SharedApplicationPackageBasic { Identifier = packageId, FolderIdentifier = folder.Identifier, Name = "Package" });
            var model = new FlowEnvironmentViewModel(server.Session);

            // The second switch is true here, the only test that sets it.
            model.ReloadServerContent(s => true, false, true, true);

            var packageNode = Assert.IsType<ServerApplicationPackageFolderTreeNode>(Assert.Single(model.NodeObjects));
            Assert.True(packageNode.Locked);
            Assert.Equal(packageId, packageNode.ApplicationPackageIdentifier);
            // The package node lists a settings entry named by PACKAGE_SETTING_NAME before the
            // folder's workflows.
            Assert.Equal(new[] { FlowEnvironmentViewModel.PACKAGE_SETTING_NAME, "inside" }, packageNode.ChildNodes.Select(n => n.Text));
        }

        [Fact]
        public void ReloadReportsOnlyWhatChanged()
        {
            var server = new TestServer();
            var workflow = server.Workflow("old name");
            server.Workflow("unchanged");
            var model = new FlowEnvironmentViewModel(server.Session);
            model.ReloadServerContent(s => true, false, false, true);
            var unchanged = model.NodeObjects.Single(n => n.Text == "unchanged");
            var events = new List<TreePathEventArgs>();
            model.StructureChanged += (s, e) => events.Add(e);

            // Nothing changed on the server, so the test expects no StructureChanged event.
            model.ReloadServerContent(s => true, false, false, true);
            Assert.Empty(events);

            workflow.MetaData.Name = "new name";
            model.ReloadServerContent(s => true, false, false, true);

            // A rename raises exactly two StructureChanged events, re-sorts the list and keeps the
            // existing node object for the untouched workflow.
            Assert.Equal(2, events.Count);
            Assert.Equal(new[] { "new name", "unchanged" }, model.NodeObjects.Select(n => n.Text));
            Assert.Same(unchanged, model.NodeObjects.Single(n => n.Text == "unchanged"));
        }

        [Fact]
        public void EditorLockIsReportedAsNodeChange()
        {
            var server = new TestServer();
            var workflow = server.Workflow("wf");
            var model = new FlowEnvironmentViewModel(server.Session);
            model.ReloadServerContent(s => true, false, false, true);
            var changed = new List<TreeModelEventArgs>();
            model.NodesChanged += (s, e) => changed.Add(e);

            // Only the editor changes, so the test expects a NodesChanged event for that one node
            // at index 0 instead of a structure change.
            workflow.CurrentEditor = "TESTER";
            model.ReloadServerContent(s => true, false, false, true);

            var node = Assert.IsType<ServerObjectTreeNode>(Assert.Single(Assert.Single(changed).Children));
            Assert.True(node.LockedByCurrentUser);
            Assert.Equal(new[] { 0 }, changed[0].Indices);
        }

        [Fact]
        public void AFailedReloadLeavesNoReloadRunning()
        {
            var server = new TestServer();
            server.Workflow("wf");
            var model = new FlowEnvironmentViewModel(server.Session);

            // The filter's exception comes out of ReloadServerContent as the same type.
            Assert.Throws<InvalidOperationException>(() => model.ReloadServerContent(s => throw new InvalidOperationException("server gone"), false, false, true));

            // The reloading flag must be clear afterwards; it is read on a thread-pool thread
            // through Task.Run and Result.
            Assert.False(System.Threading.Tasks.Task.Run(() => model.IsServerContentReloading()).Result);
        }
    }
}
