/*
 * Covers several designer model rules: a tree node that reads its children lazily, application
 * metadata loaded from and saved back through the workflow admin session, metadata cleared when
 * the object or version is missing, help request status conversion, and which role paths a
 * swimlane keeps. The session tests put content straight into a TestServer repository and then
 * call ReloadServerObjects(true) before a model reads it, so the session sees that content.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;
using ElbeRix.Flow.Client.Admin;
using Xunit;

namespace ElbeRix.Flow.Designer.Model.Tests
{
    public class ModelRulesTests
    {
        [Fact]
        public void TreeNodeReadsItsChildrenOnce()
        {
            // Counts how often the children callback runs. It stays 1 after two GetChildren calls,
            // so the children are read once and then reused.
            var calls = 0;
            // Trace for root model 3: the callback returns [2, 1], so there are two child nodes
            // with texts "2" and "1". Only the node whose model is 2 gets CheckState.Checked.
            var root = new TreeNode(3, n => n.Model.ToString(), n =>
            {
                calls++;
                var value = (int)n.Model;
                // Values of 1 or less return null rather than an empty array. The check at the end
                // expects such a node to enumerate no children.
                return value > 1 ? new[] { value - 1, value - 2 } : null;
            }, n => (int)n.Model == 2 ? CheckState.Checked : CheckState.Unchecked);

            var first = root.GetChildren().Cast<TreeNode>().ToList();
            var second = root.GetChildren().Cast<TreeNode>().ToList();

            Assert.Equal(1, calls);
            // The same node instances come back from both reads, not rebuilt ones.
            Assert.Equal(first, second);
            Assert.Equal(new[] { "2", "1" }, first.Select(n => n.Text));
            Assert.Equal(CheckState.Checked, first[0].CheckState);
            // A node's Siblings holds the other children of its parent and not the node itself.
            Assert.Equal(new[] { first[1] }, first[0].Siblings);
            Assert.Empty(first[1].GetChildren().Cast<object>());
        }

        [Fact]
        public void ApplicationMetaDataIsLoadedAndSavedThroughTheSession()
        {
            var server = new TestServer();
            var workflow = server.Workflow("wf");
            // Names are stored per language as "code=value;code=value". With languages en and fr
            // supplied, the loaded translations follow that list: en gets "Orders", fr is present,
            // and the de entry is not among them.
            workflow.MetaData.ApplicationMetaData["ApplicationName"] = "en=Orders;de=Bestellungen";
            workflow.MetaData.ApplicationMetaData["ParticipateInMonitoring"] = "True";
            var version = workflow.Versions[0];
            version.VersionMetaData["EstimatedDesignHours"] = "7";
            // Without this reload the session would not see the workflow and metadata just added
            // to the repository.
            server.Session.WorkflowAdminSession.ReloadServerObjects(true);
            var model = new ApplicationMetaDataModel(server.Session.WorkflowAdminSession, null, () => new List<string> { "en", "fr" });
            // The object and version identifiers must be set before LoadContent so it knows what
            // to read.
            model.SetObjectIdentifier(workflow.Identifier, version.VersionIdentifier);

            model.LoadContent();

            var designerModel = model.DesignerModel;
            Assert.Equal(new[] { "en", "fr" }, designerModel.ApplicationName.Translations.Select(t => t.LanguageCode));
            Assert.Equal("Orders", designerModel.ApplicationName.Translations[0].Value);
            Assert.True(designerModel.IsMonitored);
            // The stored string "7" is read as the number 7.
            Assert.Equal(7, designerModel.VersionEstimatedDesignHours);

            designerModel.ApplicationShortName = "ORD";
            designerModel.VersionEstimatedDesignHours = 9;
            var saved = model.GetCurrentServerObject();
            var savedVersion = model.GetCurrentVersionObject();
            // The edited designer values are written into the fetched objects first, and only then
            // sent by SaveMetaDataAsync.
            designerModel.SaveToObject(saved, savedVersion);
            Assert.True(model.SaveMetaDataAsync(saved, savedVersion));

            // Reloads so the next read reflects what the repository holds after the save.
            server.Session.WorkflowAdminSession.ReloadServerObjects(true);
            var reloaded = model.GetCurrentServerObject();
            Assert.Equal("ORD", reloaded.MetaData.ApplicationMetaData["ApplicationShortName"]);
            // A key that was not edited keeps its stored value through the save.
            Assert.Equal("True", reloaded.MetaData.ApplicationMetaData["ParticipateInMonitoring"]);
            // Version metadata is checked in the repository itself, where it is stored as the
            // string "9".
            Assert.Equal("9", server.Repository.ServerObjects.Single().Versions[0].VersionMetaData["EstimatedDesignHours"]);
        }

        [Fact]
        public void MissingObjectOrVersionClearsTheMetaData()
        {
            var server = new TestServer();
            var workflow = server.Workflow("wf");
            server.Session.WorkflowAdminSession.ReloadServerObjects(true);
            var model = new ApplicationMetaDataModel(server.Session.WorkflowAdminSession, null, () => new List<string> { "en" });
            // A freshly generated version identifier matches no version of the workflow.
            model.SetObjectIdentifier(workflow.Identifier, Guid.NewGuid());

            model.LoadContent();

            Assert.False(model.DesignerModel.EnablePreview);
            Assert.Null(model.GetCurrentServerObject());
        }

        [Fact]
        public void HelpRequestStatusSurvivesTheRoundTripAndUnknownNamesFail()
        {
            // The round trip maps CancelledByAdmin to the text "Cancelled by administrator" and
            // back.
            var shared = new SharedHelpRequest { Id = "1", Status = SharedHelpRequestStatus.CancelledByAdmin };

            var designer = DesignerHelpRequest.FromShared(shared);

            Assert.Equal("Cancelled by administrator", designer.Status);
            Assert.Equal(SharedHelpRequestStatus.CancelledByAdmin, designer.ToShared().Status);
            // A status text with no matching value makes ToShared throw. FINISHED has no designer
            // text, so FromShared throws for it.
            designer.Status = "Gone";
            Assert.Throws<ArgumentOutOfRangeException>(() => designer.ToShared());
            Assert.Throws<ArgumentOutOfRangeException>(() => DesignerHelpRequest.FromShared(new SharedHelpRequest { Status = SharedHelpRequestStatus.FINISHED }));
        }

        [Fact]
        public void SwimlaneRolesKeepOnlyTheExplicitPaths()
        {
            var tree = new SharedRoleTree { InheritChildren = true };
            // Staff has one child path, Staff/Drivers, in a tree with InheritChildren set.
            var staff = new SharedRole { Path = "Staff", Children = { new SharedRole { Path = "Staff/Drivers" } } };
            tree.Roles.Add(staff);
            tree.Roles.Add(new SharedRole { Path = "Guests" });
            var model = new SwimlaneConfigModel();
            model.ReloadServerRoles(new List<SharedRoleDomain> { new SharedRoleDomain { RoleTrees = { tree } } });

            // Staff, its child Staff/Drivers and Guests are all selected, yet only "Guests" and
            // "Staff" are expected as checked. Names are sorted because their order is not
            // asserted.
            model.SetSelectedRoles(new[] { staff, staff.Children[0], tree.Roles[1] });

            Assert.Equal(new[] { "Guests", "Staff" }, model.CheckedNames.OrderBy(n => n));
        }
    }
}
