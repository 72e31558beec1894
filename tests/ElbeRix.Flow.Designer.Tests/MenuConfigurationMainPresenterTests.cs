/*
 * Drives MenuConfigurationMainPresenter against a TestServer and a fake view, with no UI.
 * LoadMenuAsync puts a menu into the server's repository, reloads the sessions, and opens the menu
 * in a presenter. FakeMenuView keeps the configuration and tree model the presenter binds, so the
 * tests can check the saved repository copy and the shown tree side by side. Its ShowYesNo always
 * answers false, the answer of a user who declines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Aga.Controls.Tree;
using ElbeRix.Flow.Communication.DC;
using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Flow.Communication.DC.MenuConfiguration;
using ElbeRix.Flow.Designer.Model;
using ElbeRix.Flow.Designer.Model.Nodes;
using ElbeRix.Flow.Designer.Presenter;
using ElbeRix.Flow.Designer.Presenter.Interfaces;
using Xunit;

namespace ElbeRix.Flow.Designer.Tests
{
    public class MenuConfigurationMainPresenterTests
    {
        [Fact]
        public async Task WorkflowIsAddedToTheSelectedCategoryUnlessTheUserDeclines()
        {
            var server = new TestServer();
            var internalWorkflow = server.Workflow("Orders");
            var externalWorkflow = server.Workflow("Elsewhere");
            // The menu's only category, so the root of the bound tree holds a single
            // MenuCategoryNode, which the Single() call below requires.
            var category = new SharedFlowMenuCategory { Identifier = Guid.NewGuid(), Title = new SharedMultilanguageString("en", "Sales") };
            var menu = new SharedFlowMenuConfiguration { Identifier = Guid.NewGuid(), Name = "Menu", Categories = { category } };
            var (view, presenter) = await LoadMenuAsync(server, menu);
            var categoryNode = view.Items.GetChildren(TreePath.Empty).OfType<MenuCategoryNode>().Single();
            // Same rather than Equal: the view must have been given the very instance stored in
            // the repository.
            Assert.Same(menu, view.Bound);

            // A category node with false as the last argument: the workflow is expected to land
            // under that category.
            Assert.True(await presenter.AddObjectToMenuAsync(internalWorkflow.Identifier, categoryNode, false));
            // A null target with true as the last argument: the call still returns true, yet the
            // assertions below expect no root item to be saved.
            Assert.True(await presenter.AddObjectToMenuAsync(externalWorkflow.Identifier, null, true));

            // Single() also checks that saving left exactly one menu in the repository instead of
            // adding another.
            var saved = server.Repository.MenuConfigurations.Single();
            Assert.Equal(internalWorkflow.Identifier, saved.Categories[0].Items.Single().WorkflowItemOrNull.ServerObjectIdentifier);
            Assert.Empty(saved.RootItems);
            // The tree model is checked as well as the saved copy: the category node must show
            // only the "Orders" node.
            Assert.Equal(new[] { "Orders" }, view.Items.GetChildren(new TreePath(categoryNode)).Cast<Node>().Select(n => n.Text));
        }

        [Fact]
        public async Task AnItemDroppedOntoItselfStaysInTheMenu()
        {
            var server = new TestServer();
            var workflow = server.Workflow("Orders");
            var menu = new SharedFlowMenuConfiguration { Identifier = Guid.NewGuid(), Name = "Menu" };
            var (view, presenter) = await LoadMenuAsync(server, menu);
            // Added at the root, so its node is among the root children read on the next line.
            Assert.True(await presenter.AddObjectToMenuAsync(workflow.Identifier, null, false));
            var itemNode = view.Items.GetChildren(TreePath.Empty).OfType<MenuWorkflowItemNode>().Single();

            // The item is both the one moved and the one it is placed next to; Single() below
            // checks that it is neither lost nor doubled.
            await presenter.MoveItemNextToItem(itemNode, itemNode, true);

            Assert.Equal(workflow.Identifier, server.Repository.MenuConfigurations.Single().RootItems.Single().WorkflowItemOrNull.ServerObjectIdentifier);
        }

        /// <summary>Stores the menu on the server and opens it in a presenter, as the menu dockable does.</summary>
        private static async Task<(FakeMenuView View, MenuConfigurationMainPresenter Presenter)> LoadMenuAsync(TestServer server, SharedFlowMenuConfiguration menu)
        {
            // The menu is stored first, and the reloads come after, so the sessions read a
            // repository that already holds it.
            server.Repository.MenuConfigurations.Add(menu);
            server.Session.WorkflowAdminSession.ReloadServerObjects(true);
            server.Session.MenuConfigurationSession.ReloadMenuConfigurations(true);
            var view = new FakeMenuView();
            var presenter = new MenuConfigurationMainPresenter(view, server.Session);
            // Loads by identifier with "en" as the language, the language of the category title
            // used in these tests.
            await presenter.OnLoadConfigurationAsync(menu.Identifier, "en");
            return (view, presenter);
        }

        /// <summary>
        /// Keeps what BindConfiguration and BindWorkflowItems receive; the other view calls do
        /// nothing.
        /// </summary>
        private sealed class FakeMenuView : IMenuConfigurationView
        {
            public SharedFlowMenuConfiguration Bound { get; private set; }

            public MenuContentModel Items { get; private set; }

            public void BindConfiguration(SharedFlowMenuConfiguration sharedFlowMenuConfiguration, IEnumerable<SharedLanguage> languages) => this.Bound = sharedFlowMenuConfiguration;

            public void UpdateView(SharedFlowMenuConfiguration sharedFlowMenuConfiguration, bool bindTitle)
            {
            }

            public void BindWorkflowItems(MenuContentModel model) => this.Items = model;

            public void DisableItemsControl()
            {
            }

            public void EnableItemsControl()
            {
            }

            /// <summary>
            /// Always false, so any confirmation the presenter asks for is declined.
            /// </summary>
            public bool ShowYesNo(string message, string caption) => false;
        }
    }
}
