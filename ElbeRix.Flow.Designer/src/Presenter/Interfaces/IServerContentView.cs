/*
 * Declares the contract that a tree view of server content offers its presenter. The presenter
 * binds a FlowEnvironmentViewModel, shows or clears offline and no-content messages, toggles
 * editing options, and triggers context-menu actions on tree nodes such as import, export,
 * publish, delete and create.
 */
using Aga.Controls.Tree;
using ElbeRix.Flow.Designer.Model;
using ElbeRix.Flow.Designer.Model.Nodes;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ElbeRix.Flow.Designer.Presenter.Interfaces
{
	public interface IServerContentView
	{
		void BindTree(FlowEnvironmentViewModel model);

		void ShowOfflineMessage();

		void ShowNoContentMessage();

		void ClearMessage();

		Task SetPackageLockStatus(ServerApplicationPackageFolderTreeNode node, bool lockStatus);

		Task RemapMenuItemOnClick(ServerObjectTreeNode node);

		Task RefreshMenuItemOnClick();

		Task ImportMenuItemOnClick(Node targetNodeOrNull);

		Task ExportMenuItemOnClick(List<Node> nodes);

		/// <summary>
		/// Both flags are read-write, so the presenter can switch drag-and-drop and renaming on or
		/// off while the view is running.
		/// </summary>
		bool AllowDragAndDrop { get; set; }

		bool AllowRename { get; set; }

		Task PublishMenuItemOnClick(IEnumerable<Node> nodes);

		Task ShowScheduleConfiguration(ServerObjectTreeNode node);

		Task ShowLinkGenerator(ServerObjectTreeNode node, bool isMobileClientLink, bool isMobileDeepLink);

		Task DeleteMenuItemOnClick(List<Node> nodes);

		Task DuplicateNodeMenuItemOnClick(Node selectedNode);

		/// <summary>
		/// Rename and new-workflow return void, unlike most other menu handlers here, which return
		/// Task.
		/// </summary>
		void RenameNodeMenuItemOnClick();

		void CloseNodeWindows(System.Guid id);

		void NewWorkflowOnClick(Node selectedNode);

		Task NewMenuOnClick(Node selectedNode);

		Task NewFolderOnClick(Node selectedNode);

		Task NewApplicationPackageFolderOnClick(Node selectedNode);

		Task SubscribeMenuItemOnClick(Node targetNodeOrNull);

		void UpdateView();
	}
}
