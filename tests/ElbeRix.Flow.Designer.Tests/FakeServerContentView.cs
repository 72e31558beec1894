/*
 * Stands in for the server content view so a test can drive its presenter and then read back what
 * was shown. BindTree, the three message methods and UpdateView only store state on the fake, and
 * a later call overwrites what an earlier one stored. Every menu-action member throws
 * NotSupportedException, so a presenter path that reaches one ends the test with that exception.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Aga.Controls.Tree;
using ElbeRix.Flow.Designer.Model;
using ElbeRix.Flow.Designer.Model.Nodes;
using ElbeRix.Flow.Designer.Presenter.Interfaces;

namespace ElbeRix.Flow.Designer.Tests
{
    /// <summary>
    /// Records what the presenter shows; the menu actions are not used by these tests.
    /// </summary>
    internal sealed class FakeServerContentView : IServerContentView
    {
        /// <summary>
        /// Holds only the model from the most recent BindTree call, and is null until the first
        /// one.
        /// </summary>
        public FlowEnvironmentViewModel BoundModel { get; private set; }

        /// <summary>
        /// "offline" or "no content" after the matching Show call, and null after ClearMessage or
        /// before any call; a test sees only the last of these.
        /// </summary>
        public string Message { get; private set; }

        /// <summary>
        /// Starts at 0 and rises by one for each UpdateView call, so a test can compare it before
        /// and after an action to see whether the view was refreshed.
        /// </summary>
        public int Updates { get; private set; }

        /// <summary>
        /// Plain settable flags; nothing in the fake reads them.
        /// </summary>
        public bool AllowDragAndDrop { get; set; }

        public bool AllowRename { get; set; }

        public void BindTree(FlowEnvironmentViewModel model) => this.BoundModel = model;

        public void ShowOfflineMessage() => this.Message = "offline";

        public void ShowNoContentMessage() => this.Message = "no content";

        public void ClearMessage() => this.Message = null;

        public void UpdateView() => this.Updates++;

        /// <summary>
        /// These expression-bodied members throw when they are called rather than returning a
        /// faulted Task.
        /// </summary>
        public Task SetPackageLockStatus(ServerApplicationPackageFolderTreeNode node, bool lockStatus) => throw new NotSupportedException();

        public Task RemapMenuItemOnClick(ServerObjectTreeNode node) => throw new NotSupportedException();

        public Task RefreshMenuItemOnClick() => throw new NotSupportedException();

        public Task ImportMenuItemOnClick(Node targetNodeOrNull) => throw new NotSupportedException();

        public Task ExportMenuItemOnClick(List<Node> nodes) => throw new NotSupportedException();

        public Task PublishMenuItemOnClick(IEnumerable<Node> nodes) => throw new NotSupportedException();

        public Task ShowScheduleConfiguration(ServerObjectTreeNode node) => throw new NotSupportedException();

        public Task ShowLinkGenerator(ServerObjectTreeNode node, bool isMobileClientLink, bool isMobileDeepLink) => throw new NotSupportedException();

        public Task DeleteMenuItemOnClick(List<Node> nodes) => throw new NotSupportedException();

        public Task DuplicateNodeMenuItemOnClick(Node selectedNode) => throw new NotSupportedException();

        public void RenameNodeMenuItemOnClick() => throw new NotSupportedException();

        public void CloseNodeWindows(Guid id) => throw new NotSupportedException();

        public void NewWorkflowOnClick(Node selectedNode) => throw new NotSupportedException();

        public Task NewMenuOnClick(Node selectedNode) => throw new NotSupportedException();

        public Task NewFolderOnClick(Node selectedNode) => throw new NotSupportedException();

        public Task NewApplicationPackageFolderOnClick(Node selectedNode) => throw new NotSupportedException();

        public Task SubscribeMenuItemOnClick(Node targetNodeOrNull) => throw new NotSupportedException();
    }
}
