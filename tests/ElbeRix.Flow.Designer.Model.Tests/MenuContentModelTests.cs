/*
 * Builds a menu configuration with two root workflow items and an empty category, plus a role
 * tree, in a TestServer. The tests check MenuContentModel's tree of menu entries, its warnings,
 * moving an entry from the root into a category, and a menu removed from the server. The
 * constructor reloads the admin and menu sessions so the model sees what was added to the
 * repository. xUnit runs the constructor anew for each test, so changes one test makes to the menu
 * do not carry over.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Aga.Controls.Tree;
using ElbeRix.Flow.Communication.DC;
using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Flow.Communication.DC.MenuConfiguration;
using ElbeRix.Flow.Designer.Model.Nodes;
using Xunit;

namespace ElbeRix.Flow.Designer.Model.Tests
{
    public class MenuContentModelTests
    {
        private readonly TestServer server = new TestServer();
        private readonly SharedFlowMenuConfiguration menu;
        private readonly SharedDesignerMenuItem unpublished;
        private readonly SharedDesignerMenuItem startable;
        private readonly SharedFlowMenuCategory category;

        public MenuContentModelTests()
        {
            var published = this.server.Workflow("Published");
            var draft = this.server.Workflow("Draft");
            // Both items use swimlanes and point at server objects by identifier; only the second
            // names a start role.
            this.unpublished = new SharedDesignerMenuItem { WorkflowItemOrNull = new SharedFlowMenuWorkflowItem { ItemIdentifier = Guid.NewGuid(), ServerObjectIdentifier = draft.Identifier, HasSwimlanes = true } };
            this.startable = new SharedDesignerMenuItem { WorkflowItemOrNull = new SharedFlowMenuWorkflowItem { ItemIdentifier = Guid.NewGuid(), ServerObjectIdentifier = published.Identifier, HasSwimlanes = true, RolesWhichCanStartWorkflow = new List<string> { "Staff" } } };
            this.category = new SharedFlowMenuCategory { Identifier = Guid.NewGuid(), Title = new SharedMultilanguageString("en", "Category") };
            // The menu is for Staff/Drivers, while the startable item can be started by Staff, its
            // parent in the role tree below.
            this.menu = new SharedFlowMenuConfiguration { Identifier = Guid.NewGuid(), Name = "Menu", RoleNames = new List<string> { "Staff/Drivers" } };
            this.menu.RootItems.Add(this.unpublished);
            this.menu.RootItems.Add(this.startable);
            this.menu.Categories.Add(this.category);
            this.server.Repository.MenuConfigurations.Add(this.menu);
            var tree = new SharedRoleTree { Name = "Roles" };
            tree.Roles.Add(new SharedRole { Path = "Staff", Children = { new SharedRole { Path = "Staff/Drivers" } } });
            this.server.Repository.ServerInfo.RoleTrees.Add(tree);
            // Reloaded after the repository is filled, so the sessions hold the workflows and the
            // menu.
            this.server.Session.WorkflowAdminSession.ReloadServerObjects(true);
            this.server.Session.MenuConfigurationSession.ReloadMenuConfigurations(true);
        }

        [Fact]
        public void MenuEntriesAreShownWithTheirWarnings()
        {
            var model = new MenuContentModel(this.server.Session);

            model.UpdateItems(this.menu.Identifier);

            var root = model.GetChildren(TreePath.Empty).Cast<Node>().ToList();
            // Root entries come in menu order, named after their workflows, followed by the
            // category.
            Assert.Equal(new[] { "Draft", "Published", "Category" }, root.Select(n => n.Text));
            // Only the Draft entry carries a warning; the test expects an empty tooltip, not null,
            // when there is none.
            Assert.Equal("Workflow has no published version", ((MenuWorkflowItemNode)root[0]).ToolTip);
            Assert.Equal(string.Empty, ((MenuWorkflowItemNode)root[1]).ToolTip);
            // The category has no items, so it is a leaf.
            Assert.True(model.IsLeaf(new TreePath(root[2])));
        }

        [Fact]
        public void StartRolesThatDoNotReachTheMenuRolesGiveASoftWarning()
        {
            // Night is a path under Staff/Drivers that the role tree does not contain; the test
            // expects only a soft warning.
            this.startable.WorkflowItemOrNull.RolesWhichCanStartWorkflow = new List<string> { "Staff/Drivers/Night" };
            this.menu.RoleNames.Add("Staff");
            var model = new MenuContentModel(this.server.Session);

            var warning = model.GetWarningTextOrNull(this.startable.ItemIdentifier, this.menu, this.server.Repository.ServerInfo);

            Assert.True(warning.SoftWarning);
            this.startable.WorkflowItemOrNull.RolesWhichCanStartWorkflow = new List<string>();
            // An empty start role list gives its own message; its SoftWarning value is not
            // checked.
            Assert.Equal("Workflow has no start roles.", model.GetWarningTextOrNull(this.startable.ItemIdentifier, this.menu, this.server.Repository.ServerInfo).Message);
        }

        [Fact]
        public void LastTopEntryMovesDownIntoTheFirstCategory()
        {
            var model = new MenuContentModel(this.server.Session);
            model.UpdateItems(this.menu.Identifier);
            var node = model.GetChildren(TreePath.Empty).OfType<MenuWorkflowItemNode>().Single(n => n.Text == "Published");
            // Published is the last root entry, yet it may still move down because a category
            // follows.
            Assert.True(model.WorkflowItemCanMoveDown(node));

            // Moving down past the last root entry puts the item into the first category and saves
            // the menu to the repository.
            model.MoveWorkflowItemDown(node, this.menu.Identifier);

            var saved = this.server.Repository.MenuConfigurations.Single();
            Assert.Equal(new[] { this.unpublished }, saved.RootItems);
            Assert.Equal(new[] { this.startable }, saved.Categories[0].Items);
            var categoryNode = model.GetChildren(TreePath.Empty).OfType<MenuCategoryNode>().Single();
            Assert.Equal(new[] { "Published" }, model.GetChildren(new TreePath(categoryNode)).Cast<Node>().Select(n => n.Text));
        }

        [Fact]
        public void AMenuGoneFromTheServerLeavesAnEmptyTree()
        {
            var model = new MenuContentModel(this.server.Session);
            model.UpdateItems(this.menu.Identifier);

            // Clearing the repository and reloading the menu session makes the menu identifier
            // unknown, and UpdateItems then yields an empty root.
            this.server.Repository.MenuConfigurations.Clear();
            this.server.Session.MenuConfigurationSession.ReloadMenuConfigurations(true);
            model.UpdateItems(this.menu.Identifier);

            Assert.Empty(model.GetChildren(TreePath.Empty));
        }
    }
}
